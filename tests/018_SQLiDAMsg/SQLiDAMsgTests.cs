using System.Collections.Generic;
using SQLiDAMsg;
using XmlManagedMsg;
using Xunit;

namespace Tests.SQLiDAMsgTests
{
    public class SQLiDAMsgTests
    {
        [Fact]
        public void BackupMetadataComesBackEqualThroughItsXml()
        {
            SQLDBBackupMetadata meta = new SQLDBBackupMetadata();
            meta.dbInfo = new SQLDBBackupInfo();
            // The name holds a control character, text that looks like an entity, markup
            // characters and a newline; the round trip must give back this exact string, so the
            // entity text must not come back decoded.
            meta.dbInfo.databaseName = "Sales\u0001 &#x41; <\"db\">\n";
            // This value is above the 32-bit range, so the size has to travel as a 64-bit value.
            meta.dbInfo.backup_size = 5000000000L;
            meta.dbInfo.backupmethod = CvBackupRestoreMethodType.CV_VSS;
            meta.fileInfo = new List<SQLFileBackupInfo>();
            meta.fileInfo.Add(new SQLFileBackupInfo { logicalFileName = "data", pageCount = 7 });
            meta.fileInfo.Add(new SQLFileBackupInfo { physicalFileName = "C:\\db\u001f.ldf" });

            string xml = XMLEncoder.encode(meta);
            SQLDBBackupMetadata back = (SQLDBBackupMetadata)XMLDecoder.ReadXml(xml, new SQLDBBackupMetadata());

            Assert.StartsWith("<SQLiDA_SQLDBBackupMetadata>", xml);
            Assert.Equal(meta.dbInfo.databaseName, back.dbInfo.databaseName);
            Assert.Equal(5000000000L, back.dbInfo.backup_size);
            Assert.Equal(CvBackupRestoreMethodType.CV_VSS, back.dbInfo.backupmethod);
            // A member that was never set must stay unspecified after decoding.
            Assert.False(back.dbInfo.backup_set_idFieldSpecified);
            Assert.Equal(2, back.fileInfo.Count);
            Assert.Equal(7, back.fileInfo[0].pageCount);
            Assert.Equal("C:\\db\u001f.ldf", back.fileInfo[1].physicalFileName);
            Assert.False(back.fileInfo[1].pageCountFieldSpecified);
            // Encoding the decoded object must give the same text, so the encoding of this message
            // is deterministic.
            Assert.Equal(xml, XMLEncoder.encode(back));
        }

        [Fact]
        public void UnreadableDocumentsGiveNull()
        {
            // Malformed, another message's root, and a value that does not fit its member.
            Assert.Null(XMLDecoder.ReadXml("<SQLiDA_DBTableList><tableNames>a</tableNames>", new DBTableList()));
            Assert.Null(XMLDecoder.ReadXml("<SQLiDA_DatabaseList/>", new DBTableList()));
            Assert.Null(XMLDecoder.ReadXml("<SQLiDA_SQLFileBackupInfo pageCount=\"many\"/>", new SQLFileBackupInfo()));
        }
    }
}
