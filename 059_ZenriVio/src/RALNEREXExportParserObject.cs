/*
 * Holds the metadata of one exported item, such as its URL, author, version, size, ACL text and
 * file set, with defaults for unset values. Copy makes an independent duplicate of it.
 */
using System;
using System.Collections.Generic;
using XmlManagedMsg;
using MileRelInterfaceNamespace;

namespace ZenriVio
{
    class RALNEREXExportParserObject
    {
        public CVSPObjectType type = CVSPObjectType.UNKNOWN;
        public String url;              //object path fully expanded with default server URL.
        public String author;           //created by
        public String version;          //file version
        public String title;            //file title
        public ulong size;              //physical size of the file
        public String aclInfo;          //acl permission for role
        public HashSet<String> files = new HashSet<String>();
        public DateTime timeCreated= DateTime.MinValue;
        public DateTime timeModified = DateTime.MinValue;
        public int modifiedById = 0;
        public int isAclInfoSet = 0;
        public String linkPath;
        public bool bLatestVersion;
        public bool bIsDeleted;
        /// <summary>
        /// Unlike the other flags, this starts true unless set otherwise.
        /// </summary>
        public bool bAltPath = true;
        public String failureMessage;

        public static RALNEREXExportParserObject Copy(RALNEREXExportParserObject rhs)
        {
            // MemberwiseClone copies every field shallowly, so the clone would still share the
            // files set with rhs.
            RALNEREXExportParserObject s = (RALNEREXExportParserObject)(rhs.MemberwiseClone());
            // A new set is built so that adding or removing files on one object leaves the other
            // unchanged; a null set stays null.
            if (rhs.files != null) s.files = new HashSet<String>(rhs.files);
            else s.files = null;
            return s;
        }
    }
}
