/*
 * Builds a small export package in a temp folder and runs RALNEREXExportParser over it through a
 * UNC path. The package holds a manifest with one library and two documents, a user map, the data
 * files and a log. ParseExport must succeed before GetNextObject is looped until it returns false,
 * each call filling the CVSPObjectInfo passed by ref. Owners come from the user map by Author id,
 * with deleted users left out. A stray data file that no object names makes verification fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRelInterfaceNamespace;
using Xunit;
using ZenriVio;

namespace Tests.ZenriVio
{
    // the export parser on a package in the agent's staging share: objects, their files and their owners from the user map
    public class ExportParserTests
    {
        /// <summary>
        /// Each document gives two manifest objects sharing one url, an SPFile and an SPListItem.
        /// FileValue pads the id, so id 1 names 00000001.dat, the file Package writes.
        /// </summary>
        static string Document(string name, int id, int author)
        {
            return string.Format("\n<SPObject ObjectType='SPFile' Url='/Docs/{0}' ParentWebUrl='/'><File Url='/Docs/{0}' Name='{0}' FileValue='0000000{1}.dat' Version='1.0' Author='{2}' ListItemIntId='{1}' /></SPObject>"
                + "\n<SPObject ObjectType='SPListItem' Url='/Docs/{0}' ParentWebUrl='/'><ListItem IntId='{1}' DocType='File' Name='{0}' Author='{2}' Version='1.0' /></SPObject>", name, id, author);
        }

        static string Package(params string[] strayFiles)
        {
            // A folder named export- plus a dashless GUID under the temp path keeps each call's
            // package apart from the others.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "Manifest.xml"), "<SPObjects xmlns='urn:deployment-manifest-schema'>"
                + "<SPObject ObjectType='SPDocumentLibrary' Url='/Docs' ParentWebUrl='/'><List Title='Docs' /></SPObject>\n"
                + Document("a.txt", 1, 2) + Document("b.txt", 2, 3) + "</SPObjects>");
            // User 2 is CORP\bob. User 3 is marked deleted, so b.txt, whose Author is 3, must end
            // up with no owner.
            File.WriteAllText(Path.Combine(dir, "UserGroup.xml"), "<UserGroupMap xmlns='urn:deployment-usergroupmap-schema'><Users>"
                + "<User Id='2' Login='CORP\\bob' SystemId='AQQAAAAAAAUVAAAAJGgeyqgWFyy1F9UWM27j3g==' IsDeleted='false' />"
                + "<User Id='3' Login='CORP\\gone' SystemId='AQQAAAAAAAUVAAAA78x6f0GoXQS3VUWBWcR9cQ==' IsDeleted='true' /></Users></UserGroupMap>");
            // The two data files the manifest names and export.log are always written; any stray
            // names the caller passes are written beside them.
            foreach (string file in new[] { "00000001.dat", "00000002.dat", "export.log" }.Concat(strayFiles))
                File.WriteAllText(Path.Combine(dir, file), "text");
            // the share of this machine that the agent hands over (see example/AgentHost/MileRelCommands.cs)
            return "\\\\" + Environment.MachineName + "\\.." + dir.Replace('/', '\\');
        }

        [Fact]
        public void ObjectsComeWithTheirOwnersFromTheUserMapButNotDeletedUsers()
        {
            RALNEREXExportParser parser = new RALNEREXExportParser();
            Assert.True(parser.ParseExport("/", Package()), parser.LastError);
            Dictionary<string, CVSPObjectInfo> objects = new Dictionary<string, CVSPObjectInfo>();
            string name;
            CVSPObjectInfo info = new CVSPObjectInfo();
            // A fresh CVSPObjectInfo is made after each object is stored, so the dictionary
            // entries do not all share one instance filled by ref.
            while (parser.GetNextObject(out name, ref info))
            {
                objects[name] = info;
                info = new CVSPObjectInfo();
            }
            Assert.Equal(CVSPObjectType.DocumentLibrary, objects["/Docs"].type);
            // a.txt's Author 2 resolves to bob's login together with the SID string expected for
            // his SystemId.
            Assert.Equal(("CORP\\bob", "S-1-5-21-3390990372-739710632-383063989-3739446835"), (objects["/Docs/a.txt"].owner, objects["/Docs/a.txt"].ownerSid));
            Assert.Null(objects["/Docs/b.txt"].owner);
        }

        // objects written one after another with nothing between them, as an export may write them
        [Fact]
        public void ObjectsWithoutWhitespaceBetweenThemAreAllRead()
        {
            // The local manifest path is recovered from the UNC path by taking what follows \..
            // and turning backslashes into slashes.
            string package = Package(), manifest = package.Substring(package.IndexOf("\\..") + 3).Replace('\\', '/') + "/Manifest.xml";
            // Removing every newline puts the SPObject elements back to back.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("\n", ""));
            RALNEREXExportParser parser = new RALNEREXExportParser();
            Assert.True(parser.ParseExport("/", package), parser.LastError);
            List<string> names = new List<string>();
            string name;
            CVSPObjectInfo info = new CVSPObjectInfo();
            while (parser.GetNextObject(out name, ref info))
                names.Add(name);
            Assert.Contains("/Docs/a.txt", names);
            Assert.Contains("/Docs/b.txt", names);
        }

        [Fact]
        public void ADataFileNoObjectNamesFailsTheVerification()
        {
            RALNEREXExportParser parser = new RALNEREXExportParser();
            // 00000003.dat is named by no object in the manifest, so ParseExport returns false and
            // LastError reads Verification failed.
            Assert.False(parser.ParseExport("/", Package("00000003.dat")));
            Assert.Equal("Verification failed", parser.LastError);
        }
    }
}
