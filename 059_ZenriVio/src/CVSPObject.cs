/*
 * Holds the paths and type of one object and converts it to and from the XML form of an
 * EVGuiMsg.SharePointItem. GetSPObjectFromXml decodes the XML, substitutes defaults for empty
 * fields and builds the object through the full constructor. SerialzeToXml copies the non-empty
 * fields back into a SharePointItem and encodes it. GetObjType turns a numeric string into a
 * CVSPObjectType.
 */
using System;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;

// xml generation..
using XmlManagedMsg;

namespace ZenriVio
{
    public class CVSPObject
    {
        // content path => CVSP path..
        public CVSPPath sContentPath = null;
        public String sFullPath = "";
        public String sRelativePath = "";
        public String sWebAppUrl = "";
        public String sSiteCollectionUrl = "";
        public String sWebUrl = "";
        public CVSPObjectType ObjType = CVSPObjectType.CVSP_OBJECT_LIBRARY;

        // constructor..
        public CVSPObject()
        {
        }

        public CVSPObject(String inFullPath, String inRelPath, String inWebAppUrl, String inSiteCollUrl, String inWebUrl, String inContentPath, CVSPObjectType inObjType)
        {
            sFullPath = inFullPath;
            sRelativePath = inRelPath;
            sWebAppUrl = inWebAppUrl;
            sSiteCollectionUrl = inSiteCollUrl;
            sWebUrl = inWebUrl;
            // The content path string is wrapped in a new CVSPPath here, while the parameterless
            // constructor leaves sContentPath null, which is why SerialzeToXml checks it for null.
            sContentPath = new CVSPPath(inContentPath);
            ObjType = inObjType;
        }
        /// <summary>
        /// Parses the string as a decimal integer and casts it to the enum. Any parse failure, such
        /// as null, non-numeric text or overflow, falls back to CVSP_OBJECT_LIBRARY. The cast does
        /// not check membership, so "99" yields the value 99 even if no member has it.
        /// </summary>
        public static CVSPObjectType GetObjType(String objTypeStr)
        {
            CVSPObjectType ret = CVSPObjectType.CVSP_OBJECT_LIBRARY;
            try
            {
                ret = (CVSPObjectType)(Int32.Parse(objTypeStr));
            }
            catch
            {
                ret = CVSPObjectType.CVSP_OBJECT_LIBRARY;
            }
            return ret;
        }

        public static CVSPObject GetSPObjectFromXml(String xml)
        {
            // MB 특수케이스..
            if (xml == "\\MB")
            {
                // The literal "\MB" skips XML decoding entirely. Only the type, relative path and
                // content path are set, and the URL strings stay empty.
                return new CVSPObject()
                {
                    ObjType = CVSPObjectType.CVSP_MY_BASE,
                    sRelativePath = "\\MB",
                    sContentPath = new CVSPPath("\\MB")
                };
            }
            // normal case..
            EVGuiMsg.SharePointItem sp_item = new EVGuiMsg.SharePointItem();
            sp_item = (EVGuiMsg.SharePointItem)XmlManagedMsg.XMLDecoder.ReadXml(xml, sp_item);
            String fullPath = "";
            // When the decoded item leaves them null or empty, the relative and content paths
            // default to "\MB" while the URL fields default to empty strings.
            String relativePath = "\\MB";
            String webAppPath = "";
            String siteCollectionPath = "";
            String webPath = "";
            String contentPath = "\\MB";
            CVSPObjectType objectType = CVSPObjectType.CVSP_OBJECT_LIBRARY;

            if (!String.IsNullOrEmpty(sp_item.fullPath))
            {
                fullPath = sp_item.fullPath;
            }
            if (!String.IsNullOrEmpty(sp_item.relativePath))
            {
                relativePath = sp_item.relativePath;
            }
            if (!String.IsNullOrEmpty(sp_item.webAppPath))
            {
                webAppPath = sp_item.webAppPath;
            }
            if (!String.IsNullOrEmpty(sp_item.siteCollectionPath))
            {
                siteCollectionPath = sp_item.siteCollectionPath;
            }
            if (!String.IsNullOrEmpty(sp_item.webPath))
            {
                webPath = sp_item.webPath;
            }
            if (!String.IsNullOrEmpty(sp_item.contentPath))
            {
                contentPath = sp_item.contentPath;
            }
            // The numeric type is cast directly, without the fallback that GetObjType applies.
            objectType = (CVSPObjectType)sp_item.objectType;

            return new CVSPObject(fullPath, relativePath, webAppPath, siteCollectionPath, webPath, contentPath, objectType);
        }

        public String SerialzeToXml()
        {
            // Without a relative path nothing is encoded and an empty string is returned.
            if (String.IsNullOrEmpty(sRelativePath)) return "";
            EVGuiMsg.SharePointItem sp_item = new EVGuiMsg.SharePointItem();
            if (!String.IsNullOrEmpty(sFullPath))
                sp_item.fullPath = sFullPath;
            if (!String.IsNullOrEmpty(sRelativePath))
                sp_item.relativePath = sRelativePath;
            if (!String.IsNullOrEmpty(sWebAppUrl))
                sp_item.webAppPath = sWebAppUrl;
            if (!String.IsNullOrEmpty(sSiteCollectionUrl))
                sp_item.siteCollectionPath = sSiteCollectionUrl;
            if (!String.IsNullOrEmpty(sWebUrl))
                sp_item.webPath = sWebUrl;
            // The content path is written only when the CVSPPath exists and GetSPPath returns
            // non-empty text. Fields left unset keep the SharePointItem's own defaults.
            if (sContentPath!=null)
                if (!String.IsNullOrEmpty(sContentPath.GetSPPath()))
                    sp_item.contentPath = sContentPath.GetSPPath();
            sp_item.objectType = (int)ObjType;
            // Newlines, tabs and spaces are trimmed from both ends of the encoded XML.
            return XmlManagedMsg.XMLEncoder.encode(sp_item).Trim(new char[] { '\n', '\t', ' ' });
        }
    }
}
