/*
 * Tests XmlManagedMsg's encoder and decoder in three ways: escaping characters that XML cannot
 * hold, reading a message into the class chosen by its root element name, and reading attributes
 * and a nested element into a caller-given object.
 */
using System.Text;
using SQLiDAMsg;
using TMMsgMsg;
using XmlManagedMsg;
using Xunit;

namespace Tests.XmlManagedMsgTests
{
    public class XmlManagedMsgTests
    {
        [Fact]
        public void InvalidCharactersAreEscapedAndRestored()
        {
            string raw = "a\u0001b &#x41; &amp; \uD800";
            string encoded = XMLEncoder.EncodeInvalidXMLChar(raw);
            // U+0001 and the lone surrogate U+D800 become numeric references. The ampersand of the
            // existing &#x41; is escaped as &#x26; so that decoding restores it, while &amp; is
            // left as it is.
            Assert.Equal("a&#x1;b &#x26;#x41; &amp; &#xD800;", encoded);
            Assert.Equal(raw, XMLDecoder.decodeInvalidXMLChars(encoded));
        }

        [Fact]
        public void RootNamesTheMessageAndItsTag()
        {
            object list = XMLDecoder.ReadXml("<SQLiDA_DBTableList><tableNames>a</tableNames><tableNames>b</tableNames></SQLiDA_DBTableList>",
                null, "SQLiDAMsg", "SQLiDAMsg");
            Assert.Equal(new[] { "a", "b" }, ((DBTableList)list).tableNames);
            Assert.Equal(SQLiDAMsg.TagType.Tag_DBTableList.GetHashCode(), XMLDecoder.getTagType("<SQLiDA_DBTableList/>").GetHashCode());
            Assert.Null(XMLDecoder.getTagType("<Unknown_Msg/>"));
        }

        [Fact]
        public void RestoreOptionReadsNestedAccountAndKind()
        {
            SharePointMetaData md = new SharePointMetaData();
            XMLDecoder.ReadXml("<TMMsg_SharePointMetaData sourceItem=\"\\Farm\\db\" sharePointMetaDataType=\"DATABASE\" newDatabaseName=\"WSS_New\">"
                + "<credentials userName=\"dom\\svc\" password=\"c2VjcmV0\"/></TMMsg_SharePointMetaData>", md);
            Assert.Equal(SharePointMetaDataType.DATABASE, md.sharePointMetaDataType);
            Assert.Equal("WSS_New", md.newDatabaseName);
            Assert.Null(md.newName);
            Assert.Equal("dom\\svc", md.credentials.userName);
            // The password attribute is read into bytes, which the test expects to spell secret.
            Assert.Equal("secret", Encoding.UTF8.GetString(md.credentials.password));
        }
    }
}
