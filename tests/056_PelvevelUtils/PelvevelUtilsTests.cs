/*
 * Tests the conversion of older content-indexing XML into the newer schema. Each result is read
 * back with XMLDecoder into the message classes, so the checks work on typed fields. Further tests
 * cover the owner field picked from a sender, link or mail path, and the encoding of characters
 * XML cannot hold. They also cover the process-wide ObjectMap singleton, the Unix time and path
 * helpers, and text escaping.
 */
using System;
using DM2ContentIndexingMsg;
using Xunit;

namespace Tests.PelvevelUtils
{
    using Pelvevel.Utils;

    public class UserDefinedFunctionsTests
    {
        /// <summary>
        /// {0} takes each case's tags markup; ciJobId is 0 while contentIndexingJobId is 7.
        /// </summary>
        private const string OldItem = "<DM2ContentIndexing_ResultItem80 fileName=\"a.doc\" ciJobId=\"0\" contentIndexingJobId=\"7\" sizeKB=\"12\">"
            + "<appSpecific><eMail subject=\"hi\" /></appSpecific>{0}</DM2ContentIndexing_ResultItem80>";

        [Fact]
        public void ResultItemConvertsToTheNewSchema()
        {
            string xml = UserDefinedFunctions.ConvertResultItemXMLTo900XML("R1", string.Format(OldItem, "<tags id=\"1\" /><tags id=\"2\" />"));
            GResultItem item = (GResultItem)XmlManagedMsg.XMLDecoder.ReadXml(xml, new GResultItem());
            Assert.Equal("R1", item.ResultItemID);
            // The new ciJobId is 7, so it comes from contentIndexingJobId, not from the old
            // ciJobId attribute.
            Assert.Equal(7, item.ciJobId);
            Assert.Equal("a.doc", item.fileName);
            Assert.Equal("hi", item.appSpecific.eMail.subject);
            // Two tags elements become two entries in the tag list.
            Assert.Equal(2, item.tags.tag.Count);

            // a single tag is kept too; empty input gives "", bad XML null
            item = (GResultItem)XmlManagedMsg.XMLDecoder.ReadXml(UserDefinedFunctions.ConvertResultItemXMLTo900XML("R1", string.Format(OldItem, "<tags id=\"1\" />")), new GResultItem());
            Assert.Single(item.tags.tag);
            Assert.Equal("", UserDefinedFunctions.ConvertResultItemXMLTo900XML("R1", ""));
            // A malformed document gives null rather than an exception.
            Assert.Null(UserDefinedFunctions.ConvertResultItemXMLTo900XML("R1", "<x"));
        }

        [Fact]
        public void LegalHoldConvertsToTheNewSchema()
        {
            string old = "<DM2ContentIndexing_LegalHoldItems><ContainerInfo ContainerID=\"G1\" ContainerName=\"Hold\" UserGUID=\"U1\" userName=\"owner\" />"
                + "<ContainerItems><ContainerItem ResultSetId=\"R9\"><AssignedUser AssignedUserName=\"rev\" AssignID=\"3\" StateID=\"5\">"
                + "<Tags TagID=\"T1\" TagValue=\"hot\" /></AssignedUser><UserComments comments=\"seen\" /></ContainerItem></ContainerItems>"
                + "</DM2ContentIndexing_LegalHoldItems>";
            LegalHoldItemMetaData lh = (LegalHoldItemMetaData)XmlManagedMsg.XMLDecoder.ReadXml(
                UserDefinedFunctions.ConvertLegalHoldMetaDataXMLTo900XML(old), new LegalHoldItemMetaData());
            // The old document has no version; the converted one says 9.
            Assert.Equal(9, lh.version);
            Assert.Equal(9501, (int)lh.containerInfo.containerType);
            Assert.Equal("G1", lh.containerInfo.containerGuid);
            LHContainerItem item = lh.containerItems.contItem[0];
            Assert.Equal("R9", item.resultItem.ResultItemID);
            AssignedUser user = item.assignedUserInfo.assignedUser[0];
            // The assigned user's name comes from the container's userName, owner, not from
            // AssignedUserName.
            Assert.Equal("owner", user.userInformation.userName);
            Assert.Equal("T1", user.ReviewSetTags[0].id);
            Assert.Equal("5", user.docState.stateID);
            // The reviewer name rev turns up instead as the author of the comment.
            Assert.Equal("rev", item.userCommentInformation.userCommentInfo[0].userInfo.userName);
            Assert.Equal("seen", item.userCommentInformation.userCommentInfo[0].userComment.comments);
        }

        [Fact]
        public void LegalHoldUserWithoutTagsKeepsTheCommentAuthor()
        {
            // This AssignedUser has no child Tags, only attributes, and carries its own GUID.
            string old = "<DM2ContentIndexing_LegalHoldItems><ContainerInfo ContainerID=\"G1\" UserGUID=\"U1\" userName=\"owner\" />"
                + "<ContainerItems><ContainerItem ResultSetId=\"R9\"><AssignedUser AssignedUserGUID=\"U2\" AssignedUserName=\"rev\" StateID=\"5\" />"
                + "<UserComments comments=\"seen\" /></ContainerItem></ContainerItems></DM2ContentIndexing_LegalHoldItems>";
            LHContainerItem item = ((LegalHoldItemMetaData)XmlManagedMsg.XMLDecoder.ReadXml(
                UserDefinedFunctions.ConvertLegalHoldMetaDataXMLTo900XML(old), new LegalHoldItemMetaData())).containerItems.contItem[0];
            Assert.Equal("rev", item.userCommentInformation.userCommentInfo[0].userInfo.userName);
            // The comment author's GUID comes from AssignedUserGUID.
            Assert.Equal("U2", item.userCommentInformation.userCommentInfo[0].userInfo.userGuid);
            Assert.Equal("5", item.assignedUserInfo.assignedUser[0].docState.stateID);
        }

        /// <summary>
        /// Parameters are from, lnks, path, mail and the expected owner. A from value yields the CN
        /// of the entry before ||, lower-cased, so john doe wins even when a second sender follows.
        /// A lnks or path value yields a lower-cased name, and lnks of other gives an empty owner.
        /// </summary>
        [Theory]
        [InlineData("CN=John Doe/O=Org||x", null, null, "false", "john doe")]
        [InlineData("CN=John Doe/O=Org||CN=Ann Lee/O=Org", null, null, "false", "john doe")]
        [InlineData(null, "\\MB\\JDoe|1", null, "true", "jdoe")]
        [InlineData(null, null, "`cmail~Sa~SOwner~Sx", "true", "owner")]
        [InlineData(null, "\\MailBox\\BobCVX12rest", null, "true", "bob")]
        [InlineData(null, "other", null, "TRUE", "")]
        public void OwnerFieldComesFromSenderOrMailPath(string from, string lnks, string path, string mail, string owner)
        {
            Assert.Equal(owner, UserDefinedFunctions.GetOwnerField(from, lnks, path, mail));
        }

        [Fact]
        public void InvalidXmlCharsAreEncodedAndDecoded()
        {
            string encoded = UserDefinedFunctions.EncodeInvalidXMLCharsHelper("a\u0001b");
            // The control character U+0001 becomes the hex reference &#x1;.
            Assert.Equal("a&#x1;b", encoded);
            Assert.Equal("a\u0001b", UserDefinedFunctions.DecodeInvalidXMLCharsHelper(encoded));
            // Whitespace-only input decodes to an empty string.
            Assert.Equal("", UserDefinedFunctions.DecodeInvalidXMLCharsHelper("  "));
        }
    }

    public class UtilsTests
    {
        [Fact]
        public void ObjectMapKeepsItemsUntilRemoved()
        {
            // The map is one instance per process, so the test uses its own key and removes it at
            // the end.
            ObjectMap map = ObjectMap.Instance();
            map.InsertItem("pelvevel-test", "v");
            Assert.Same(map, ObjectMap.Instance());
            Assert.Equal("v", map.GetItem("pelvevel-test"));
            map.RemoveItem("pelvevel-test");
            // A removed key reads back as null rather than throwing.
            Assert.Null(map.GetItem("pelvevel-test"));
        }

        [Fact]
        public void UnixTimeAndPaths()
        {
            // 86400 seconds is exactly one day past the Unix epoch, and the conversion works in
            // both directions.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), Helpers.UnixTimeToDateTime("86400"));
            Assert.Equal(86400, Helpers.DateTimeToUnixTime(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc)));
            // getFolderPath drops the last segment, whichever separator is used.
            Assert.Equal("C:\\dir", Helpers.getFolderPath("C:\\dir\\f.txt"));
            Assert.Equal("/usr", Helpers.getFolderPath("/usr/f"));
            string file = "x HTTP://srv/a", folder = null;
            Helpers.getPaths(ref file, ref folder);
            Assert.Equal("HTTP://srv/a", file);
            Assert.Equal("", folder);
        }

        [Fact]
        public void TextIsEscapedAndCleaned()
        {
            Assert.Equal("a\\\"b", TextUtils.EscapeCharsInString("a\"b", null, null));
            // With the special character pattern removed, "a # * b" comes out as "a b".
            Assert.Equal("a b", TextUtils.ProcessSpecialCharacters("a # * b", Constants.SPECIALCHARSREGEX, ""));
        }
    }
}
