/*
 * Tests the 041 staging writer and the database-level staged files reader together. Buffers are
 * written into a staging root, listed by extension, opened and read in pieces. The test then
 * checks that writes to the same name concatenate, that buffer types are mapped on read, and that
 * a path leading out of the root is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DalriNia;
using MileRelInterfaceNamespace;
using RenteRo;
using Xunit;

namespace Tests.DalriNia
{
    // 041's staging writer and reader as the database-level server uses them for Write and Read
    public class StagingTests
    {
        [Fact]
        public void StagedBuffersReadBackAsWrittenAndNoneLeavesTheRoot()
        {
            string staging = Path.Combine(Path.GetTempPath(), "staging-" + Guid.NewGuid().ToString("N"));
            RALNEREXStageFilesWriter writer = new RALNEREXStageFilesWriter(staging);
            byte[] part = Encoding.UTF8.GetBytes("data");
            // The second Write to the same name appends, so that file holds "datadata".
            Assert.True(writer.Open("spbr0000\\db.bak"));
            Assert.True(writer.Write(CVSPBufferType.CVSP_FARM_BACKUP_ITEM, "spbr0000\\db.bak", part.Length, part));
            Assert.True(writer.Write(CVSPBufferType.CVSP_FARM_BACKUP_ITEM, "spbr0000\\db.bak", part.Length, part));
            Assert.True(writer.Open("spbrtoc.xml"));
            Assert.True(writer.Write(CVSPBufferType.CVSP_BACKUP_METADATA, "spbrtoc.xml", part.Length, part));
            // A name that climbs out of the staging root is refused and no file is created outside
            // it.
            Assert.False(writer.Open("..\\outside.txt"));
            writer.Close();

            CVSPDBStagedFilesHandler reader = new CVSPDBStagedFilesHandler();
            List<string> files;
            Assert.True(reader.GetFileList(staging, FileExtension.DATA_FILE_EXTENSION, out files));
            Assert.True(reader.Open(files));
            Dictionary<string, string> read = new Dictionary<string, string>();
            // The buffer is smaller than a 4-byte part, so each part comes back in more than one
            // piece and the loop joins the pieces per key.
            byte[] buffer = new byte[3];
            int type, size;
            string name;
            // Reading ends when Read fails or returns a size of zero.
            while (reader.Read(out type, out name, out size, ref buffer) && size > 0)
            {
                // Separators are normalised so the key does not depend on how the reader spells
                // the path.
                string key = type + " " + name.Replace('\\', '/');
                read[key] = (read.ContainsKey(key) ? read[key] : "") + Encoding.UTF8.GetString(buffer, 0, size);
            }
            // Farm backup items come back as Data, and backup metadata comes back as
            // SpBackupRestHistoryXml.
            Assert.Equal("datadata", read[(int)CVSPBufferType.Data + " spbr0000/db.bak"]);
            Assert.Equal("data", read[(int)CVSPBufferType.SpBackupRestHistoryXml + " spbrtoc.xml"]);
            Assert.Equal(2, read.Count);
            Assert.False(File.Exists(Path.Combine(staging, "..", "outside.txt")));
        }
    }
}
