using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DalreDex;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.DalreDex
{
    // 006's jobs, run by AgentHost on a copy of the sample farm whose web front end is this machine (SPServer.Local)
    // and whose databases, the configuration database too, sit on the sample's SQL server, which is not here
    public class RbsInstallerTests
    {
        internal static string NewFarm(Action<XElement> edit)
        {
            string farm = FarmProgram.NewFarm(), file = Path.Combine(farm, "farm.xml");
            XElement root = XElement.Load(file);
            root.Element("server").SetAttributeValue("name", Environment.MachineName);
            edit(root);
            root.Save(file);
            return farm;
        }

        [Fact]
        public void ConfigureEndsInTheErrorPathWithoutSqlServer()
        {
            string farm = NewFarm(r => { }), output;
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-configure", "-database", "WSS_Content_Intranet", "-databaseserver", "SPSQL01\\SHAREPOINT", "-webapp", "http://intranet", "-cachelocation", farm));
            Assert.Contains("InstallRBSfromGui: False", output);
            Assert.Equal(2, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-configure", "-database", "WSS_Content_Intranet", "-webapp", "http://intranet"));
        }

        [Fact]
        public void ListTellsThisProviderFromOthersAndShowsTheSizeInKB()
        {
            string farm = NewFarm(r =>
            {
                foreach (XElement db in r.Descendants("database").Where(d => ((string)d.Attribute("name")).StartsWith("WSS_Content_")))
                {
                    db.SetAttributeValue("rbsenabled", "true");
                    db.SetAttributeValue("rbsminsize", "102400");
                    db.SetAttributeValue("rbsprovider", (string)db.Attribute("name") == "WSS_Content_My" ? "OtherProvider" : BririVio.CVRBSPRoviderName.ToLower());
                }
            }), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-list", "http://intranet"));
            Assert.Contains("WSS_Content_Intranet on SPSQL01\\SHAREPOINT: Pelvevel, minimum 100 KB", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-list", "http://my.intranet"));
            Assert.Contains("WSS_Content_My on SPSQL01\\SHAREPOINT: Others", output);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-list", "http://spsrv01:2010"));
            Assert.Contains("SharePoint_AdminContent on SPSQL01\\SHAREPOINT: Invalid, minimum 0 KB, cache Error", output);
        }

        [Fact]
        public void StatusTextFollowsTheInstallSteps()
        {
            Assert.Equal("Not Configured.", CVSPRBSQuerries.GetStatusString((int)Status.None));
            Assert.Equal("Preparing Database.", CVSPRBSQuerries.GetStatusString((int)Status.Initialize));
            Assert.Equal("Msi Exec Successful.", CVSPRBSQuerries.GetStatusString((int)Status.Msi));
            Assert.Equal("RBS Installation Completed.", CVSPRBSQuerries.GetStatusString((int)Status.RBSEnabled));
            Assert.Equal("", CVSPRBSQuerries.GetStatusString((int)Status.Started));
        }
    }
}
