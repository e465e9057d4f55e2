/*
 * Checks the archiving job's stub-list command through AgentHost and the rule classes that pick
 * which blobs to stub. Blob builds a FileInformation by reflection from a pipe-separated metadata
 * string. The rules are evaluated against that object alone, or combined under the logical AND and
 * OR rules.
 */
using System;
using LorleVo;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.LorleVo
{
    // 050: the archiving job, run by AgentHost, and the rules it picks the blobs to stub by
    public class RbsArchiveRulesTests
    {
        // a blob's item metadata as the content database gives it: id|version|url|created|modified|size|author|editor
        static IFileInformation Blob(string metaInfo)
        {
            // FileInformation is looked up by full name in IRule's assembly and constructed with a
            // file name and the metadata string. If the type is renamed, GetType returns null; if
            // no matching constructor exists, CreateInstance throws.
            return (IFileInformation)Activator.CreateInstance(typeof(IRule).Assembly.GetType("LorleVo.FileInformation"), "a.rbsblob", metaInfo);
        }

        [Fact]
        public void StubListEndsInTheErrorPathWithoutSqlServer()
        {
            string farm = FarmProgram.NewFarm(), output;
            // No SQL Server answers at SPSQL01\SHAREPOINT, so opening the connection fails and the
            // command exits 1; the output must show the False result of OpenSqlConnection.
            Assert.Equal(1, FarmProgram.Run("AgentHost.exe", farm, out output, "rbs-stublist", "SPSQL01\\SHAREPOINT", "WSS_Content_Intranet", "sa", "pwd", "30", "0f8fad5b-d9cb-469f-a165-70867728950e.rbsblob"));
            Assert.Contains("OpenSqlConnection: False", output);
        }

        [Fact]
        public void RulesJudgeTheItemMetadata()
        {
            // Created 40 days ago, modified 2 days ago, version 3.0, author CORP\alice, editor
            // CORP\bob. AgeRule(30) holds since 40 exceeds 30, ModifiedRule(30) fails since 2 does
            // not, and VersionRule(2) holds for 3.0.
            IFileInformation old = Blob("1|3.0|Shared Documents/Plan.DOCX|" + DateTime.Now.AddDays(-40) + "|" + DateTime.Now.AddDays(-2) + "|20480|CORP\\alice|CORP\\bob");
            Assert.True(new AgeRule(30).Evaluate(old));
            Assert.False(new ModifiedRule(30).Evaluate(old));
            Assert.True(new SizeRule(10).Evaluate(old));
            // SizeRule(10) passes with its default operator and fails once the operator is
            // switched to LessThan.
            SizeRule smaller = new SizeRule(10);
            smaller.SetOperator(RuleOperator.LessThan);
            Assert.False(smaller.Evaluate(old));
            Assert.True(new VersionRule(2).Evaluate(old));
            // The owner matches despite different letter case. EditorRule compares against the
            // editor, bob, so alice fails there.
            Assert.True(new OwnerRule("corp\\ALICE").Evaluate(old));
            Assert.False(new EditorRule("CORP\\alice").Evaluate(old));
            // The type docx matches the .DOCX extension, and the lower-case url pattern matches
            // the capitalised Shared Documents, so both comparisons ignore case.
            Assert.True(new DocumentTypeRule("docx").Evaluate(old));
            Assert.True(new UrlPatternRule("^shared documents/").Evaluate(old));
        }

        [Fact]
        public void AndNeedsEveryRuleOrAnyAndEmptyOnesPass()
        {
            IFileInformation blob = Blob("1|1.0|a.txt|" + DateTime.Now + "|" + DateTime.Now + "|10|x|y");
            LogicalANDRule and = new LogicalANDRule();
            LogicalORRule or = new LogicalORRule();
            // AND and OR rules with no rules inside both pass.
            Assert.True(and.Evaluate(blob));
            Assert.True(or.Evaluate(blob));
            and.AddRule(new OwnerRule("x"));
            and.AddRule(new OwnerRule("z"));
            or.AddRule(new OwnerRule("z"));
            // Owner z fails, so AND fails despite owner x passing, and OR, holding only z, fails
            // too.
            Assert.False(and.Evaluate(blob));
            Assert.False(or.Evaluate(blob));
            or.AddRule(new OwnerRule("x"));
            Assert.True(or.Evaluate(blob));
            // Empty metadata gives no owner to match, so even the OR that now holds x fails.
            Assert.False(or.Evaluate(Blob("")));
        }
    }
}
