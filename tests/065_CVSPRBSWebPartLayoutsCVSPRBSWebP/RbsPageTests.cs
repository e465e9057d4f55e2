/*
 * Drives the RBS page through AgentHost.exe commands and reads its rendered HTML from standard
 * output and its changes from farm.xml. rbs-page renders a row for each content database of a web
 * application, and rbs-page-apply submits one row's size and location. rbs-feature-activate runs
 * first, and the apply asserts then expect exactly one timerjob element in farm.xml. Each test
 * starts from its own farm copy, and the third edits farm.xml before rendering.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.CVSPRBSWebPart
{
    // the RBS layouts page of Central Administration, requested by AgentHost as a browser requests it, on a copy of
    // example/farm whose SQL server is not here
    public class RbsPageTests
    {
        [Fact]
        public void PickingAWebApplicationListsItsDatabaseAsAnEditableRow()
        {
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-page", "http://intranet"));
            Assert.Contains("<td>WSS_Content_Intranet</td><td><input id=\"cb1\" type=\"checkbox\" name=\"cb1\" onclick=\"javascript:oncall(", output);
        }

        [Fact]
        public void ButtonQueuesTheTimerJobOnlyForARowWithSizeAndLocation()
        {
            string farm = FarmProgram.NewFarm(), output;
            Directory.CreateDirectory(Path.Combine(farm, "c:", "bririvio.log")); // the page's log folder on the server's C: drive
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-feature-activate"));
            // The location is empty, so the page must leave the timer job without a runnow
            // attribute; a row needs both a size and a location before it queues the job.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-page-apply", "http://intranet", "WSS_Content_Intranet", "100", ""));
            Assert.Null(XElement.Load(Path.Combine(farm, "farm.xml")).Descendants("timerjob").Single().Attribute("runnow"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-page-apply", "http://intranet", "WSS_Content_Intranet", "100", @"\\fs01\rbscache"));
            // Once both values are filled, the page answers with a redirect back to itself instead
            // of HTML.
            Assert.Equal("redirect: http://spsrv01:2010/_layouts/CVSPRBSWebPart/CVSPRBSWebPart.aspx", output.Trim());
            Assert.Equal("true", (string)XElement.Load(Path.Combine(farm, "farm.xml")).Descendants("timerjob").Single().Attribute("runnow"));
        }

        [Fact]
        public void ThisProvidersDatabaseIsReadOnlyAndAnotherProvidersAnErrorRow()
        {
            string farm = FarmProgram.NewFarm(), output, file = Path.Combine(farm, "farm.xml");
            // Two copies of the intranet database element are inserted after it, one naming this
            // product's provider constant and one naming another provider, so that the page has
            // one row of each kind to render.
            XElement root = XElement.Load(file), db = root.Descendants("database").Single(d => (string)d.Attribute("name") == "WSS_Content_Intranet");
            foreach (string name in new[] { "WSS_Content_Other", "WSS_Content_Rbs" })
                db.AddAfterSelf(new XElement(db.Name, new XAttribute("name", name), new XAttribute("connection", "Data Source=SPSQL01\\SHAREPOINT;Initial Catalog=" + name),
                    new XAttribute("rbsenabled", "true"), new XAttribute("rbsminsize", "102400"),
                    new XAttribute("rbsprovider", name == "WSS_Content_Rbs" ? global::DalreDex.BririVio.CVRBSPRoviderName : "OtherProvider")));
            root.Save(file);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-page", "http://intranet"));
            // The row that uses this provider is shown checked and disabled, with rbsminsize
            // 102400 shown as 100 in the size box (102400 / 1024).
            Assert.Contains("<td>WSS_Content_Rbs</td><td><span class=\"aspNetDisabled\"><input id=\"cb2\" type=\"checkbox\" name=\"cb2\" disabled=\"disabled\" checked=\"checked\" /></span></td><td><input type=\"text\" value=\"100\" name=\"tb2\" disabled=\"disabled\"", output);
            Assert.Contains("<td>WSS_Content_Other</td><td colspan=\"3\" style=\"font-style:italic;\">Error Text for Thirdparty Rbs provider</td>", output);
            Assert.Contains("Please Restart the Timer Services", output);
        }
    }
}
