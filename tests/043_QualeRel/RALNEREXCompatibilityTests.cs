/*
 * Runs the compatibility tool through FarmProgram on a fresh copy of the sample farm, then checks
 * its exit code, its console report and farm.xml. The tool needs both -vm with an instance name
 * and an action. With -check it only reports. With -assign it changes the farm's administrator
 * groups, which the farm.xml helper reads back to confirm.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.QualeRel
{
    public class RALNEREXCompatibilityTests
    {
        [Fact]
        public void AsksForTheInstanceAndForAnActionBeforeCheckingAnything()
        {
            string farm = FarmProgram.NewFarm(), output;
            // With no -vm the tool stops at the prompt before any permission check runs.
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-check");
            Assert.Contains("Please enter vm instance", output);
            Assert.DoesNotContain("Permission Check", output);
            // An instance alone is not enough; an action is still required.
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001");
            Assert.Contains("Please enter parameter", output);
            Assert.DoesNotContain("Permission Check", output);
        }

        [Fact]
        public void AnOptionGivenTwiceStillRunsTheCheck()
        {
            string farm = FarmProgram.NewFarm(), output;
            // A repeated option is not treated as an error: the exit code is 0 and the report
            // still prints.
            Assert.Equal(0, FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001", "-check", "-check"));
            Assert.Matches(new Regex(@"Farm Admin\s+No"), output);
        }

        // Without the agent's machine key the job results folder is unknown, which fails the folder checks.
        [Fact]
        public void CheckWithoutTheMachineKeyReportsTheFolderChecksFailed()
        {
            string farm = FarmProgram.NewFarm(), output;
            // Removing the machine's key folder from the farm copy's registry folder leaves the
            // job results folder unknown.
            Directory.Delete(Path.Combine(farm, "registry", "LocalMachine", "software", "pelvevel systems", "galaxy", "instance001", "machines", "spsrv01"), true);
            Assert.Equal(0, FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001", "-check"));
            Assert.Matches(new Regex(@"Simpana Services Account\s+No"), output);
        }

        /// <summary>
        /// Single throws unless exactly one group carries that name, so a missing or duplicated
        /// group fails the caller.
        /// </summary>
        static XElement FarmAdministrators(string farm)
        {
            return XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("group").Single(g => (string)g.Attribute("name") == "Farm Administrators");
        }

        // The agent service GxCVD(Instance001) logs on as CORP\cvbackup, who is not a farm administrator.
        [Fact]
        public void CheckFindsTheAgentAccountMissingFromTheFarmAdministrators()
        {
            string farm = FarmProgram.NewFarm(), output;
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001", "-check");
            Assert.Matches(new Regex(@"Farm Admin\s+No"), output);
            Assert.DoesNotContain("failed to get login username", output);
            Assert.DoesNotContain("Permission Assign", output);
            // The check must leave group membership untouched, so the account is still absent.
            Assert.DoesNotContain(FarmAdministrators(farm).Elements("member"), m => (string)m.Attribute("login") == @"CORP\cvbackup");
        }

        [Fact]
        public void AssignMakesTheAgentAccountFarmAdminAndTheUserSiteAdmin()
        {
            string farm = FarmProgram.NewFarm(), output;
            FarmProgram.Run("RALNEREXCompatibility.exe", farm, out output, "-vm", "Instance001", "-assign");
            Assert.Matches(new Regex(@"Assign Result[\s\S]*Farm Admin\s+Yes[\s\S]*Site Admin\s+Yes"), output);
            Assert.Contains(FarmAdministrators(farm).Elements("member"), m => (string)m.Attribute("login") == @"CORP\cvbackup");
            // Only sites whose parent element is not marked admin are checked; each must list the
            // current user as site admin.
            Assert.All(XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("site").Where(s => (string)s.Parent.Attribute("admin") != "true"),
                s => Assert.Contains(s.Elements("user"), u => (string)u.Attribute("login") == Environment.UserName && (string)u.Attribute("siteadmin") == "true"));
        }
    }
}
