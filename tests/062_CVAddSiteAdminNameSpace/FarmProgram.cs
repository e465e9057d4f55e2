using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests.CVAddSiteAdmin
{
    // runs one of the programs (copied next to the tests) on a fresh copy of example/farm
    internal static class FarmProgram
    {
        // the folder of the tests and of the programs copied next to them (the runner's own domain has another base)
        public static readonly string Bin = Path.GetDirectoryName(typeof(FarmProgram).Assembly.Location) + Path.DirectorySeparatorChar;

        public static string NewFarm()
        {
            string source = Path.Combine(Bin, "..", "..", "..", "example", "farm");
            string farm = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(farm, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // the agent's log folder, as the sample instance's registry names it (the bridges' loggers write there)
            Directory.CreateDirectory(Path.Combine(farm, "C:", "Galaxy", "Log Files"));
            return farm;
        }

        public static int Run(string exe, string farm, out string output, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a.Replace("\\", "\\\\") + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.WorkingDirectory = farm;
            start.EnvironmentVariables["SHAREPOINT_FARM"] = farm;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(farm, "registry");
            using (Process p = Process.Start(start))
            {
                output = p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
