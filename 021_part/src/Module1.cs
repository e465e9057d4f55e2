using System;
using System.IO;
using System.Reflection;

internal partial class Module1
{
    /// <summary>
    /// Formats the assembly version of dllName, found beside this module, into format's {0}.
    /// </summary>
    internal static void GetDllFormattedString(string dllName, string format, ref string formatted)
    {
        string dllPath = Path.Combine(Path.GetDirectoryName(typeof(Module1).Assembly.Location), dllName);
        formatted = string.Format(format, AssemblyName.GetAssemblyName(dllPath).Version);
    }
}
