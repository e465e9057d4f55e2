using System.IO;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.PeldaVel
{
    // the site-actions menu control and the console download page, run by AgentHost as the server runs them
    public class PeldaVelTests
    {
        [Fact]
        public void MenuHasOneItemThatOpensThePageUnderTheCurrentWeb()
        {
            // Each test takes its own farm copy, so the config the third test writes reaches no
            // other test.
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "peldavel-menu", "http://intranet/hr"));
            // Both the page and the image hang off the web URL that was passed, under its _layouts
            // folder.
            Assert.Equal("2000/2000 PelveVel WebConsole (Download Protected Documents) -> http://intranet/hr/_layouts/PelveVel/GarvaRio.aspx"
                + " image http://intranet/hr/_layouts/images/PelveVel/ObtaLor_32x32.gif", output.Trim());
        }

        [Fact]
        public void PageGivesTheBrowserTheConsoleUrlFromItsOwnFolder()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "peldavel-page", "http://intranet/sites/projects"));
            Assert.Contains("var src = 'http://cs01.corp.example/webconsole';", output);
        }

        [Fact]
        public void PageWithoutTheSettingEmitsNoScriptAndUnknownWebsFail()
        {
            string farm = FarmProgram.NewFarm(), output;
            // This replaces the page's own config with one that lacks the console setting.
            File.WriteAllText(Path.Combine(farm, "layouts", "PelveVel", "app.config"), "<configuration><appSettings><add key=\"Other\" value=\"x\" /></appSettings></configuration>");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "peldavel-page", "http://intranet"));
            Assert.Contains("<form", output);
            Assert.DoesNotContain("var src", output);
            // A web the farm does not hold makes the run exit with 1.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "peldavel-menu", "http://nowhere"));
            Assert.Contains("could not be found", output);
        }
    }
}
