using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using EVGuiMsg;
using SPDocInterface;
using XmlManagedMsg;
using Xunit;

namespace Tests.CVSPBackwardCompatibilityTests
{
    public class CVSPBackwardCompatibilityTests
    {
        // Records the call the layer makes on the version module.
        private class RestoreModule : RealProxy
        {
            public IMethodCallMessage Call;

            public RestoreModule() : base(typeof(ISPRestore)) { }

            public override IMessage Invoke(IMessage msg)
            {
                Call = (IMethodCallMessage)msg;
                return new ReturnMessage(0, Call.Args, Call.ArgCount, Call.LogicalCallContext, Call);
            }
        }

        private static string Staged(string xml)
        {
            string path = Path.GetTempFileName();
            byte[] body = Encoding.Unicode.GetBytes(xml);
            using (FileStream f = File.Create(path))
            {
                f.Write(BitConverter.GetBytes((uint)body.Length), 0, 4);
                f.Write(body, 0, body.Length);
            }
            return path;
        }

        [Fact]
        public void StagedHeaderRootGivesTheItemType()
        {
            CVSPBackwardCompatibility.CVSPBackwardCompatibility layer = new CVSPBackwardCompatibility.CVSPBackwardCompatibility();
            int type;
            Assert.True(layer.ParseXMLFile(Staged("<FolderMetaData><Type>List</Type></FolderMetaData>"), out type));
            Assert.Equal(0, type);
            layer.ParseXMLFile(Staged("<filemetadata/>"), out type);
            Assert.Equal(1, type);
            Assert.True(layer.ParseXMLFile(Staged("<other/>"), out type));
            Assert.Equal(-1, type);
        }

        [Fact]
        public void InitializeFailsWithoutTheVersionModule()
        {
            Assert.False(new CVSPBackwardCompatibility.CVSPBackwardCompatibility().Initialize(14, true, false));
            Assert.False(new CVSPBackwardCompatibility.CVSPBackwardCompatibility().Initialize(11, true, false));
        }

        [Fact]
        public void FolderRestoresToTheDestinationItemOrFailsOnItsXml()
        {
            CVSPBackwardCompatibility.CVSPBackwardCompatibility layer = new CVSPBackwardCompatibility.CVSPBackwardCompatibility();
            RestoreModule module = new RestoreModule();
            typeof(CVSPBackwardCompatibility.CVSPBackwardCompatibility).GetField("m_pRestoreObject", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(layer, module.GetTransparentProxy());
            SharePointItem dest = new SharePointItem { webAppPath = "http://portal:84", siteCollectionPath = "/sites/hr", webPath = "/sites/hr/team",
                contentPath = "\\MB\\portal\\hr\\team\\Lists\\Tasks\\Q1\\" };
            string stage = Staged("<foldermetadata/>");
            string err;

            Assert.Equal(0, layer.Restore("Teamroom\\Old\\Wiki", stage, false, XMLEncoder.encode(dest), out err));
            Assert.Equal("RestoreFolder", module.Call.MethodName);
            Assert.Equal(new object[] { "", stage, "http://portal:84", "/sites/hr", "/sites/hr/team", "Tasks/Q1", 0 }, module.Call.Args);

            Assert.Equal(-1, layer.Restore("Teamroom\\Old\\Wiki", stage, false, "<EVGui_SharePointItem webAppPath=", out err));
        }
    }
}
