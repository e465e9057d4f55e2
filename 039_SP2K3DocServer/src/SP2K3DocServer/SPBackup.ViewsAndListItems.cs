/*
 * Serializes SharePoint views and non-document list items into byte buffers for backup, and
 * answers requests for a list's virtual "~Views" folder. Each backup method builds an XML-like
 * metadata string, encodes it as UTF-16 and prefixes a 4-byte length. The content buffer is built
 * from length-prefixed blocks. Each method also returns an attribute string whose fields are
 * joined by the character with code 18. BackupView serializes the shared m_spView member, which
 * CheckAndGetViews sets when a single view is requested. BackupOtherListItem reads m_otherList and
 * m_otherListItem and resets the large-attachment members on each call. Success is 0 and failure
 * -1 with text in errExceptionMsg, and CheckAndGetViews also returns 1 for paths it does not
 * handle.
 */
using System;
using System.Collections;
using System.Collections.Specialized;  // For StringCollection
using System.ComponentModel;
using System.Data;
using System.Diagnostics;    // For EventLog
using System.Globalization;  // For CultureInfo
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;     // For Assembly
using Microsoft.Win32;
using System.Net;            // Dns
using System.Threading;      // Monitor, Interlocked, Thread
using Microsoft.SharePoint;  // SPFolder, SPListCollection
using Microsoft.SharePoint.Administration;  // SPSiteCollection
using Microsoft.SharePoint.Utilities;       // SPEncode
using System.Net.NetworkInformation;

using SPDocInterface;
using ManagedLogging;        // EvEventLogger

namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup, IDisposable
    {

    // Back up view properties and fields
    int BackupView( ref string errExceptionMsg, ref string itemAttributes,
        ref Byte[] fileMetaData, ref Byte[] fileData )
    {
        // Any exception in the body becomes -1 with the full exception text, so ref outputs
        // already assigned before the failure, such as fileMetaData, may remain set.
        try
        {
            // sb accumulates the metadata markup. Strings that can hold markup characters go
            // through SPEncode.HtmlEncode, while booleans, numbers, enums and the GUID are written
            // raw.
            StringBuilder sb = new StringBuilder();
            // View properties
            string str = "";                // General purpose string
            // Becomes the view GUID string, which is the first field of itemAttributes.
            string sFileNameAndExtension = "";
            string sItemName = "";
            byte[] Metadata;
            byte[] MetadataLength;

            // -------- File meta data
            // sb will be converted to a byte array and stored in fileMetaData
            // Write object type information and extra metadata
            str = "<FileMetaData><ParentListType>" +
                SPEncode.HtmlEncode(m_spView.ParentList.BaseTemplate.ToString()) + "</ParentListType>";
            sb.Append(str);

            sb.Append("<FileType>View</FileType>");

            // Added flag for Quick Launch property
            sb.Append("<SPVersion>" + GetSPVersion() + "</SPVersion>");
            // The tag is written only when the parent list is on Quick Launch, so a missing tag is
            // the only encoding of false.
            if (GetQuickLaunchProperty(m_spView.ParentList))  // Added on SP2010
                sb.Append("<ParentList_OnQuickLaunch>" + (true).ToString() + "</ParentList_OnQuickLaunch>");

            // -------- View Properties
            str = m_spView.Title;
            // A null Title aborts the view backup before any output is produced, because the title
            // is both a metadata tag and the display-name field of itemAttributes.
            if (str != null)
            {
                sb.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(str));
                sItemName = str;
            }
            else
            {
                errExceptionMsg = "Null 'Title' property";
                return -1;
            }

            // Case-insensitive match through ToLower. For a view titled "rssview", RSS-specific
            // tags are appended here, ahead of ID and the generic view tags, but only when
            // m_bAllowRssFeeds is set.
            if( m_spView.Title.ToLower() == "rssview" )
            {
                if( m_bAllowRssFeeds )
                {
                    // Back up RSS view specific properties
                    BackupRssViewProperties( ref errExceptionMsg, ref sb );

                    // We want the RSS properties to be backed up. Then,
                    // we want the generic View properties to be backed up
                    // as well.
                }
            }

            Guid spForGuid = m_spView.ID;
            str = spForGuid.ToString();
            // Guid.ToString never yields null, so this branch always runs and
            // sFileNameAndExtension always holds the GUID in lowercase hyphenated form.
            if (str != null)
            {
                sb.AppendFormat("<ID>{0}</ID>", str);
                sFileNameAndExtension = str;
            }

            // These value-type ToString results are never null, so Paged, RowLimit, DefaultView,
            // PersonalView, RecurrenceRowset, Hidden and ViewScope are always written.
            str = m_spView.Paged.ToString();
            if (str != null)
            {
                sb.AppendFormat("<Paged>{0}</Paged>", str);
            }

            str = m_spView.RowLimit.ToString();
            if (str != null)
            {
                sb.AppendFormat("<RowLimit>{0}</RowLimit>", str);
            }

            str = m_spView.DefaultView.ToString();
            if (str != null)
            {
                sb.AppendFormat("<DefaultView>{0}</DefaultView>", str);
            }

            str = m_spView.PersonalView.ToString();
            if (str != null)
            {
                sb.AppendFormat("<PersonalView>{0}</PersonalView>", str);
            }

            str = m_spView.RecurrenceRowset.ToString();
            if (str != null)
            {
                sb.AppendFormat("<RecurrenceRowset>{0}</RecurrenceRowset>", str);
            }

            // Type and AggregationsStatus are reference strings; when one is null its tag is
            // omitted rather than written empty.
            str = m_spView.Type;
            if (str != null)
            {
                sb.AppendFormat("<Type>{0}</Type>",
                    SPEncode.HtmlEncode(str));
            }

            str = m_spView.AggregationsStatus;
            if (str != null)
            {
                sb.AppendFormat("<AggregationsStatus>{0}</AggregationsStatus>",
                    SPEncode.HtmlEncode(str));
            }

            str = m_spView.Hidden.ToString();
            if (str != null)
            {
                sb.AppendFormat("<Hidden>{0}</Hidden>", str);
            }

            // "Scope" indicates the VIEW/VISIBILITYOF attribute for a view
            str = m_spView.Scope.ToString();
            if (str != null)
            {
                sb.AppendFormat("<ViewScope>{0}</ViewScope>", str);
            }

            // -------- View Fields information
            // Back up all the fields in this View
            // With the SharePoint API, we get the name of the view fields as string (not an object)
            StringCollection sViewFields = m_spView.ViewFields.ToStringCollection();
            int i;
            // Fields are numbered from 0 in the order ViewFields returns them. For example, two
            // fields give ViewField_0, ViewField_1 and TotalViewFields 2.
            for (i = 0; i < sViewFields.Count; i++)
            {
                sb.AppendFormat("<ViewField_{0}>{1}</ViewField_{2}>", i, 
                    SPEncode.HtmlEncode(sViewFields[i]), i);
            }
            // The post-increment yields i before incrementing, so the written total equals the
            // number of view fields; the increment has no later effect.
            sb.AppendFormat("<TotalViewFields>{0}</TotalViewFields>", i++);
            sViewFields.Clear();

            // Close Metadata information
            sb.Append("</FileMetaData>");

            // -------- File
            // fileData will contain the actual data of the list item

            ulong fileDataSize = 0;
            // Nine view text properties each get an encoded array and a 4-byte length, both left
            // null when the property is null or empty. They are sized in the order Aggregations,
            // RowLimitExceeded, Formats, Query, ViewBody, ViewHeader, ViewFooter, ViewEmpty,
            // Toolbar, and the write pass below must keep that exact order, so adding a property
            // means changing both passes.
            Byte[] byteArrAggregations          = null;
            Byte[] byteArrAggregationsLength    = null;
            Byte[] byteArrRowLimitExceeded      = null;
            Byte[] byteArrRowLimitExceededLength= null;
            Byte[] byteArrFormats               = null;
            Byte[] byteArrFormatsLength         = null;
            Byte[] byteArrQuery                 = null;
            Byte[] byteArrQueryLength           = null;
            Byte[] byteArrViewBody              = null;
            Byte[] byteArrViewBodyLength        = null;
            Byte[] byteArrViewHeader            = null;
            Byte[] byteArrViewHeaderLength      = null;
            Byte[] byteArrViewFooter            = null;
            Byte[] byteArrViewFooterLength      = null;
            Byte[] byteArrViewEmpty             = null;
            Byte[] byteArrViewEmptyLength       = null;
            Byte[] byteArrToolbar               = null;
            Byte[] byteArrToolbarLength         = null;

            // Get length of each item and increment the length of file
            if( m_spView.Aggregations != null &&
                m_spView.Aggregations.Length > 0 )
            {
                // UnicodeEncoding.GetBytes writes UTF-16 with no byte order mark, so n characters
                // take 2n bytes. For example, a 10-character Aggregations string adds 20 + 4 = 24
                // to fileDataSize.
                byteArrAggregations         = (new UnicodeEncoding()).GetBytes(m_spView.Aggregations);
                byteArrAggregationsLength   = BitConverter.GetBytes( (uint)byteArrAggregations.Length );
                fileDataSize                += (ulong)( byteArrAggregations.Length + 4 );
            }
            else
            {
                // A null or empty property still reserves 4 bytes for a zero length, so every
                // property keeps its slot in the fixed sequence.
                fileDataSize                += 4;
            }

            if( m_spView.RowLimitExceeded != null &&
                m_spView.RowLimitExceeded.Length > 0 )
            {
                byteArrRowLimitExceeded         = (new UnicodeEncoding()).GetBytes(m_spView.RowLimitExceeded);
                byteArrRowLimitExceededLength   = BitConverter.GetBytes( (uint)byteArrRowLimitExceeded.Length );
                fileDataSize                    += (ulong)( byteArrRowLimitExceeded.Length + 4 );
            }
            else
            {
                fileDataSize                    += 4;
            }

            if( m_spView.Formats != null &&
                m_spView.Formats.Length > 0 )
            {
                byteArrFormats          = (new UnicodeEncoding()).GetBytes(m_spView.Formats);
                byteArrFormatsLength    = BitConverter.GetBytes( (uint)byteArrFormats.Length );
                fileDataSize            += (ulong)( byteArrFormats.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.Query != null &&
                m_spView.Query.Length > 0 )
            {
                byteArrQuery        = (new UnicodeEncoding()).GetBytes(m_spView.Query);
                byteArrQueryLength  = BitConverter.GetBytes( (uint)byteArrQuery.Length );
                fileDataSize        += (ulong)( byteArrQuery.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.ViewBody != null &&
                m_spView.ViewBody.Length > 0 )
            {
                byteArrViewBody         = (new UnicodeEncoding()).GetBytes(m_spView.ViewBody);
                byteArrViewBodyLength   = BitConverter.GetBytes( (uint)byteArrViewBody.Length );
                fileDataSize            += (ulong)( byteArrViewBody.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.ViewHeader != null &&
                m_spView.ViewHeader.Length > 0 )
            {
                byteArrViewHeader           = (new UnicodeEncoding()).GetBytes(m_spView.ViewHeader);
                byteArrViewHeaderLength     = BitConverter.GetBytes( (uint)byteArrViewHeader.Length );
                fileDataSize                += (ulong)( byteArrViewHeader.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.ViewFooter != null &&
                m_spView.ViewFooter.Length > 0 )
            {
                byteArrViewFooter           = (new UnicodeEncoding()).GetBytes(m_spView.ViewFooter);
                byteArrViewFooterLength     = BitConverter.GetBytes( (uint)byteArrViewFooter.Length );
                fileDataSize                += (ulong)( byteArrViewFooter.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.ViewEmpty != null &&
                m_spView.ViewEmpty.Length > 0 )
            {
                byteArrViewEmpty        = (new UnicodeEncoding()).GetBytes(m_spView.ViewEmpty);
                byteArrViewEmptyLength  = BitConverter.GetBytes( (uint)byteArrViewEmpty.Length );
                fileDataSize            += (ulong)( byteArrViewEmpty.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            if( m_spView.Toolbar != null &&
                m_spView.Toolbar.Length > 0 )
            {
                byteArrToolbar          = (new UnicodeEncoding()).GetBytes(m_spView.Toolbar);
                byteArrToolbarLength    = BitConverter.GetBytes( (uint)byteArrToolbar.Length );
                fileDataSize            += (ulong)( byteArrToolbar.Length + 4 );
            }
            else
            {
                fileDataSize            += 4;
            }

            // Encoded only after the closing tag is appended. The 4-byte prefix counts bytes, not
            // characters.
            Metadata = (new System.Text.UnicodeEncoding()).GetBytes(sb.ToString());
            MetadataLength = BitConverter.GetBytes((uint)Metadata.Length);

            // ------ Convert our attributes to byte arrays
            fileMetaData = new Byte[MetadataLength.Length + Metadata.Length];
            // fileMetaData is the 4-byte byte count followed by the UTF-16 markup. For example,
            // 300 characters of markup give a prefix value of 600 and a 604-byte array.
            MetadataLength.CopyTo(fileMetaData, 0);
            Metadata.CopyTo(fileMetaData, MetadataLength.Length);

            // Allocated once at the size summed above. The writes below must follow the same order
            // and sizes, or CopyTo would run past the end or leave trailing zero bytes.
            fileData = new Byte[fileDataSize];

            // BitConverter.GetBytes(0) takes an int and yields four zero bytes, the same width as
            // the uint length prefixes. This is what a missing property is written as.
            Byte[] ZeroByteArrEqulalsNull = BitConverter.GetBytes( 0 );
            // Running write offset into fileData; after the last block it equals fileData.Length.
            uint fileDataSizeLength   = 0;

            // Because the file stream (fileData) will be long and can be sliced into several pieces,
            // it's easier to write (copy) each content of fileData separately
            if( byteArrAggregations != null )
            {
                // The first block starts at the literal offset 0, which equals the running offset
                // at this point.
                byteArrAggregationsLength.CopyTo( fileData, 0 );
                fileDataSizeLength += (uint)byteArrAggregationsLength.Length;
                byteArrAggregations.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrAggregations.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, 0 );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            // Trace: an Aggregations string of 3 characters puts its prefix at bytes 0 to 3 and
            // its 6 bytes at 4 to 9, leaving the offset at 10, where RowLimitExceeded's prefix or
            // zero length goes.
            if( byteArrRowLimitExceeded != null )
            {
                byteArrRowLimitExceededLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrRowLimitExceededLength.Length;
                byteArrRowLimitExceeded.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrRowLimitExceeded.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrFormats != null )
            {
                byteArrFormatsLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrFormatsLength.Length;
                byteArrFormats.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrFormats.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrQuery != null )
            {
                byteArrQueryLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrQueryLength.Length;
                byteArrQuery.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrQuery.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrViewBody != null )
            {
                byteArrViewBodyLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewBodyLength.Length;
                byteArrViewBody.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewBody.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrViewHeader != null )
            {
                byteArrViewHeaderLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewHeaderLength.Length;
                byteArrViewHeader.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewHeader.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrViewFooter != null )
            {
                byteArrViewFooterLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewFooterLength.Length;
                byteArrViewFooter.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewFooter.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrViewEmpty != null )
            {
                byteArrViewEmptyLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewEmptyLength.Length;
                byteArrViewEmpty.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrViewEmpty.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            if( byteArrToolbar != null )
            {
                byteArrToolbarLength.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrToolbarLength.Length;
                byteArrToolbar.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)byteArrToolbar.Length;
            }
            else
            {
                ZeroByteArrEqulalsNull.CopyTo( fileData, (int)fileDataSizeLength );
                fileDataSizeLength += (uint)ZeroByteArrEqulalsNull.Length;
            }

            // ------ Release the byte arrays
            byteArrAggregations          = null;
            byteArrAggregationsLength    = null;
            byteArrRowLimitExceeded      = null;
            byteArrRowLimitExceededLength= null;
            byteArrFormats               = null;
            byteArrFormatsLength         = null;
            byteArrQuery                 = null;
            byteArrQueryLength           = null;
            byteArrViewBody              = null;
            byteArrViewBodyLength        = null;
            byteArrViewHeader            = null;
            byteArrViewHeaderLength      = null;
            byteArrViewFooter            = null;
            byteArrViewFooterLength      = null;
            byteArrViewEmpty             = null;
            byteArrViewEmptyLength       = null;
            byteArrToolbar               = null;
            byteArrToolbarLength         = null;

            // --------
            byte[] Record = new byte[] { 18 };
            // The single byte 18 is turned through ASCII into a one-character string, used as the
            // field separator in itemAttributes.
            Char[] RecordChar = Encoding.ASCII.GetChars( Record );
            string RecordString = new String( RecordChar );

            // Layout is the GUID, a literal "!", separator, "N/A", separator, title, separator,
            // and the combined byte count of both buffers. For example, 604 metadata bytes and 40
            // content bytes end the string in 644. The "!" follows the GUID directly with no
            // separator.
            itemAttributes = String.Format("{0}!{1}{2}{3}{4}{5}{6}",
                sFileNameAndExtension, RecordString,
                "N/A", RecordString,
                sItemName, RecordString,
                fileData.Length + fileMetaData.Length );

            // Release the unused byte arrays
            Record      = null;
            RecordChar  = null;
            RecordString= null;
            Metadata    = null;
            MetadataLength = null;
            sb          = null;
        }
        catch (Exception e)
        {
            // ToString includes the exception type and stack trace, not just the message.
            errExceptionMsg = e.ToString();
            return -1;
        }
        return 0;
    } // int BackupView(...)


    // Handles only Text fields 
    protected virtual int GetMultiLineTextFieldProperties( ref string xmlDataString, ref string errExceptionMsg,
        SPField spF, int numFieldsAccessed )
    {
        // Appends two indexed tags to xmlDataString. numFieldsAccessed should be the same index
        // used for the field's other Field_N tags so the values pair up.
        try
        {
            // The explicit cast throws InvalidCastException for any field that is not multi-line
            // text, which reaches the catch and returns -1 before any tag is appended.
            SPFieldMultiLineText spMultiText = (SPFieldMultiLineText)spF;
            xmlDataString += String.Format("<Field_{0}_IsRichText>{1}</Field_{2}_IsRichText>",
                numFieldsAccessed, spMultiText.RichText, numFieldsAccessed);
            // If reading NumberOfLines threw, the IsRichText tag would already be in
            // xmlDataString, since the string is not rolled back.
            xmlDataString += String.Format("<Field_{0}_NumberOfLines>{1}</Field_{2}_NumberOfLines>",
                numFieldsAccessed, spMultiText.NumberOfLines, numFieldsAccessed);
        }
        catch (Exception x)
        {
            String errorMsg = String.Format("Error accessing properties of MultiLineText field.\n\n");
            errExceptionMsg = errorMsg + x.ToString();
            // Besides returning the message, the error is logged at debug level 1 under the
            // class-qualified method name, resolved through reflection.
            EvEventLogger.Instance.DebugLvl( 1, EvEventLogger.Instance.GetMethodName( System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg );
            return -1;
        }
        return 0;
    } // GetMultiLineTextFieldProperties(...)

    /// <summary>
    /// Content is one of three things: the item's attachments, the bytes of its own file for
    /// catalog lists, or a placeholder. Metadata describes every field of m_otherListItem.
    /// </summary>
    protected virtual int BackupOtherListItem( ref string errExceptionMsg, ref string itemAttributes,
        ref Byte[] fileMetaData, ref Byte[] fileData )
    {
        StringBuilder sb = new StringBuilder();
        // Index for the next Field_N tag group; incremented only after a field's tags are written.
        int numFieldsAccessed = 0;
        int numberOfAttachments = 0;
        // sAuthor, sItemUrl and sItemID feed itemAttributes. They keep "N/A" or empty when the
        // item has no such field or its value is null.
        string sAuthor = "N/A";
        string str = "";
        string sItemUrl = "N/A";
        string sNameOrUrlToReturnAndClear = "";
        string sInternalNamePropertyVal = "";
        string sItemID = "";
        bool bCatalogItem = false;
        // Holds the total content size first (each attachment's length plus a 4-byte prefix), then
        // is reused as the write offset.
        UInt64 zTotalAttachmentLength = 0;

        // ======== Build the meta data section
        try
        {
            // build SPContent aka Metadata
            str = "<FileMetaData><ParentListType>" +
                (m_otherList.BaseTemplate).ToString() + "</ParentListType>";
            // Unlike BackupView, the list template is written here without HTML encoding.
            sb.Append( str );
            sb.Append("<BaseType>" + (m_otherList.BaseType).ToString() + "</BaseType>");

            // Added flag for Quick Launch property
            sb.Append("<SPVersion>" + GetSPVersion() + "</SPVersion>");

            // Add Meta data Output
            sb.Append("<FileType>Item</FileType>");

            // Do its own exception handling
            string sErrAccessingField;
            try
            {
                // The internal name resolves the field's display title, and the item is then
                // indexed by that title.
                SPField tField = m_otherList.Fields.GetFieldByInternalName("Author");
                string tempStrWithUserID = m_otherListItem[tField.Title].ToString();
                // this code will remove the userid

                int useridIndex = tempStrWithUserID.IndexOf( ';' );
                // The value begins with the numeric user ID before ';'. For example, "12;#user"
                // gives IndexOf 2, Substring "12" and ID 12, which is looked up in the web's
                // AllUsers for its login name. A value with no ';' makes Substring(0, -1) throw
                // and sends control to the catch.
                int actualUserIDInInt = int.Parse(tempStrWithUserID.Substring(0, useridIndex));
                SPUser currUser = m_otherList.ParentWeb.AllUsers.GetByID(actualUserIDInInt);
                str = currUser.LoginName;

                tField = m_otherList.Fields.GetFieldByInternalName("Editor");
                tempStrWithUserID = m_otherListItem[tField.Title].ToString();
                // this code will remove the userid
                useridIndex = tempStrWithUserID.IndexOf( ';' );
                actualUserIDInInt = int.Parse(tempStrWithUserID.Substring(0, useridIndex));
                currUser = m_otherList.ParentWeb.AllUsers.GetByID(actualUserIDInInt);
                // tempStrWithUserID is reused to hold the editor's login name.
                tempStrWithUserID = currUser.LoginName;

                // Added to address the list item date time (TIMESTAMP) issue
                tField = m_otherList.Fields.GetFieldByInternalName("Created");
                // Nothing is appended until both user lookups succeed, so a failure there omits
                // all four tags. A failure reading Modified leaves only TimeCreated written.
                sb.Append("<TimeCreated>" + m_otherListItem[tField.Title].ToString() + "</TimeCreated>");
                tField = m_otherList.Fields.GetFieldByInternalName("Modified");
                sb.Append("<TimeLastModified>" + m_otherListItem[tField.Title].ToString() + "</TimeLastModified>");
                // Login names are written without HTML encoding.
                sb.Append("<Author>" + str + "</Author>");
                sb.Append("<ModifiedBy>" + tempStrWithUserID + "</ModifiedBy>");
            }
            catch (Exception x)
            {
                // Don't care to do the time stamps on the Site List
                sErrAccessingField = x.ToString();
            }


            // -------- Get list item properties
            // This would be at least one field

            foreach (SPField spField in m_otherListItem.Fields)
            {
                sNameOrUrlToReturnAndClear = "";
                try
                {
                    // Title, InternalName and TypeAsString are mandatory. A null value or any
                    // exception aborts the whole item with -1, so every written field has all
                    // three tags.
                    str = spField.Title.ToString();
                    if (str != null)
                    {
                        sNameOrUrlToReturnAndClear = str;
                        sb.AppendFormat("<Field_{0}_Title>{1}</Field_{2}_Title>",
                            numFieldsAccessed, SPEncode.HtmlEncode(str), numFieldsAccessed);
                    }
                    else
                    {
                        errExceptionMsg = "Null 'Title' property";
                        return -1;
                    }
                }
                catch (Exception x)
                {
                    errExceptionMsg = (string.Format("Error accessing the 'Title' property.\n\n")) + x.ToString();
                    return -1;
                }

                try
                {
                    str = spField.InternalName.ToString();
                    if (str != null)
                    {
                        // The internal name is kept for the value lookup below and for that
                        // lookup's error message.
                        sInternalNamePropertyVal = str;
                        sb.AppendFormat("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>",
                            numFieldsAccessed, SPEncode.HtmlEncode(str), numFieldsAccessed);
                    }
                    else
                    {
                        errExceptionMsg = "Null 'InternalName' property";
                        return -1;
                    }
                }
                catch (Exception x)
                {
                    errExceptionMsg = (string.Format("Error accessing the 'InternalName' property.\n\n")) + x.ToString();
                    return -1;
                }

                try
                {
                    str = spField.TypeAsString.ToString();
                    if (str != null)
                    {
                        // TypeAsString is written raw, without HTML encoding.
                        sb.AppendFormat("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                    else
                    {
                        errExceptionMsg = "Null 'TypeAsString' property";
                        return -1;
                    }
                }
                catch (Exception x)
                {
                    errExceptionMsg = (string.Format("Error accessing the 'TypeAsString' property.\n\n")) + x.ToString();
                    return -1;
                }

                try
                {
                    // The item is indexed by internal name here, whereas the Author/Editor block
                    // above indexed it by display title.
                    if (m_otherListItem[sInternalNamePropertyVal] != null)
                    {
                        // sAuthor takes the raw value of the Author field, such as "12;#user", not
                        // the login name written in the Author tag. The Title field's value
                        // becomes sItemUrl and the ID field's value becomes sItemID.
                        if (sInternalNamePropertyVal == "Author")
                            sAuthor = m_otherListItem[sInternalNamePropertyVal.ToString()].ToString();
                        else if (sInternalNamePropertyVal == "Title")
                            sItemUrl = m_otherListItem[sInternalNamePropertyVal].ToString();
                        else if (sInternalNamePropertyVal == "ID")
                            sItemID = m_otherListItem[sInternalNamePropertyVal].ToString();

                        sb.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>",
                            numFieldsAccessed, SPEncode.HtmlEncode(m_otherListItem[sInternalNamePropertyVal].ToString()), numFieldsAccessed);
                    }
                    else
                    {
                        // A null value is written as the literal N/A, so a null value and a text
                        // value of N/A produce the same tag.
                        sb.AppendFormat("<Field_{0}_Value>N/A</Field_{1}_Value>",
                            numFieldsAccessed, numFieldsAccessed);
                    }
                }
                catch (Exception x)
                {
                    errExceptionMsg = (string.Format("Error accessing the value of the field '{0}'.\n\n", sInternalNamePropertyVal)) + x.ToString();
                    return -1;
                }

                try
                {
                    // From here on each property is optional: an exception omits just that tag,
                    // and the field keeps its index.
                    str = spField.Description;
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_Description>{1}</Field_{2}_Description>",
                            numFieldsAccessed, SPEncode.HtmlEncode(str), numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.DefaultValue;
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>",
                            numFieldsAccessed, SPEncode.HtmlEncode(str), numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.Direction.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_Direction>{1}</Field_{2}_Direction>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.DisplaySize.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_DisplaySize>{1}</Field_{2}_DisplaySize>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }


                try
                {
                    str = spField.Hidden.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_Hidden>{1}</Field_{2}_Hidden>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.ReadOnlyField.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_ReadOnlyField>{1}</Field_{2}_ReadOnlyField>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.Reorderable.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_Reorderable>{1}</Field_{2}_Reorderable>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    str = spField.Required.ToString();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_Required>{1}</Field_{2}_Required>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                try
                {
                    // A null IMEMode makes ToLower throw, which omits the tag; otherwise the mode
                    // is stored lowercased.
                    str = spField.IMEMode.ToLower();
                    if (str != null)
                    {
                        sb.AppendFormat("<Field_{0}_IMEMode>{1}</Field_{2}_IMEMode>",
                            numFieldsAccessed, str, numFieldsAccessed);
                    }
                }
                catch (Exception)
                {
                    // it's ok
                }

                // Mandatory-field failures return early, so indices run 0 to N-1 with no gaps and
                // TotalFields equals the item's field count.
                numFieldsAccessed++;
            }

            sb.AppendFormat("<TotalFields>{0}</TotalFields>", numFieldsAccessed.ToString());

            // Write moderation status information
            BackupListItemModerationInfo(ref sb, ref m_otherListItem);

            try
            {
                // If reading Attachments throws, the count stays 0 and the item is handled as
                // having no attachments.
                numberOfAttachments = m_otherListItem.Attachments.Count;
            }
            catch
            {
                // Probably only a Picture Library can't have attachments (it's ok)
            }
            // Supported galleries and document libraries are catalog items whose content is the
            // item's own file, read further down. Any attachment on them is rejected as an error.
            if (IsSupportedGallery(m_otherList.BaseTemplate) || m_otherList.BaseType == SPBaseType.DocumentLibrary)
            {
                // listitem is a picture in PL, image in PG or theme item in Themes
                // It has one and only one attachment, which is this picture/image/theme
                // We will treat it as a document.
                bCatalogItem = true;
                if( 0 < numberOfAttachments )
                {
                    errExceptionMsg = String.Format("Error: Attachment found. Catalog List type '{0}' cannot have attachments.",
                        (m_otherList.BaseTemplate).ToString());
                    return -1;
                }
            }


            // -------- Get attachment info
            m_bHasLargeAttachments = false;
            // Reset on each call so large-attachment URLs and sizes from a previous item never
            // carry over.
            m_alistLargeAttachmentFileUrls.Clear();
            m_alistLargeAttachmentSize.Clear();
            if ( 0 < numberOfAttachments)
            {
                // This listitem has attachments
                str = m_otherListItem.Attachments.UrlPrefix;
                // The first pass writes name and size tags and sums length + 4 per attachment. For
                // example, attachments of 100 and 50 bytes give 158.
                for (int i = 0; i < numberOfAttachments; i++)
                {
                    SPFile attachmentFile = m_otherListItem.ParentList.ParentWeb.GetFile(str + (m_otherListItem.Attachments[i]));
                    // Attachment names are written without HTML encoding.
                    sb.AppendFormat("<Attachment_{0}_Name>{1}</Attachment_{2}_Name>", i, attachmentFile.Name.ToString(), i);
                    sb.AppendFormat("<Attachment_{0}_Size>{1}</Attachment_{2}_Size>", i, attachmentFile.Length, i);
                    zTotalAttachmentLength += (UInt64)(attachmentFile.Length + 4);
                }

                // When m_bIsDM is false and the total, including the 4-byte prefixes, is at or
                // above m_nLargeFileSizeThresholdVal, URLs and sizes go into the member lists
                // instead of loading the bytes. In the example above, a threshold of 150 would
                // take this path.
                if (!m_bIsDM && zTotalAttachmentLength >= (UInt64)m_nLargeFileSizeThresholdVal )
                {
                    // We need to back up bigger files differently
                    m_bHasLargeAttachments = true;
                    for (int i = 0; i < numberOfAttachments; i++)
                    {
                        m_alistLargeAttachmentFileUrls.Add( (str + (m_otherListItem.Attachments[i])) );
                        SPFile attachmentFile = m_otherListItem.ParentList.ParentWeb.GetFile(str + (m_otherListItem.Attachments[i]));
                        m_alistLargeAttachmentSize.Add( (long)attachmentFile.Length);
                    }

                    // On this path fileData is empty, so the size in itemAttributes covers only
                    // the metadata.
                    fileData = new Byte[0];     // Empty
                }
                else
                {
                    // -------- Build file data section
                    fileData = new Byte[zTotalAttachmentLength];
                    // Reset so the same variable serves as the write offset; after the loop it
                    // again equals the total computed above.
                    zTotalAttachmentLength = 0;

                    for (int i = 0; i < numberOfAttachments; i++)
                    {
                        SPFile attachmentFile = m_otherListItem.ParentList.ParentWeb.GetFile(str + (m_otherListItem.Attachments[i]));
                        // Each block is a 4-byte length taken from SPFile.Length, followed by the
                        // bytes returned by OpenBinary.
                        Byte[] fileInfoSizeUint = BitConverter.GetBytes((uint)attachmentFile.Length);

                        // The i == 0 branch writes at offset 0, which equals the running offset at
                        // that point, so both branches produce the same layout.
                        if (i == 0)
                        {
                            fileInfoSizeUint.CopyTo(fileData, 0);
                            zTotalAttachmentLength += (UInt64)fileInfoSizeUint.Length;
                            Byte[] fileBin = attachmentFile.OpenBinary();
                            fileBin.CopyTo(fileData, fileInfoSizeUint.Length);
                            zTotalAttachmentLength += (UInt64)fileBin.Length;

                            fileInfoSizeUint = null;
                            fileBin = null;
                        }
                        else
                        {
                            fileInfoSizeUint.CopyTo(fileData, (int)zTotalAttachmentLength);
                            zTotalAttachmentLength += (UInt64)fileInfoSizeUint.Length;
                            Byte[] fileBin = attachmentFile.OpenBinary();
                            fileBin.CopyTo(fileData, (int)zTotalAttachmentLength);
                            zTotalAttachmentLength += (UInt64)fileBin.Length;

                            fileInfoSizeUint = null;
                            fileBin = null;
                        }
                    }
                }
                
            }
            else
            {
                // There are no attachments for this list item
                // Thus, append this string N/A because it's required
				Byte[] temp = new System.Text.UnicodeEncoding().GetBytes("N/A");
				// "N/A" in UTF-16 is 6 bytes, so the placeholder fileData is 10 bytes: a length
				// prefix of 6 followed by the text.
				Byte[] ByteLength = BitConverter.GetBytes((uint)temp.Length);
				fileData = new Byte[ByteLength.Length + temp.Length];
				ByteLength.CopyTo(fileData, 0);
				temp.CopyTo(fileData, ByteLength.Length);
                temp = null;
                ByteLength = null;
            }

            // The count is reported even on the large-attachment path, and it is 0 when
            // Attachments could not be read.
            sb.AppendFormat("<TotalAttachments>{0}</TotalAttachments>", numberOfAttachments);

            // Close up the metadata header
            sb.Append("</FileMetaData>");


            // Same layout as the view metadata: a 4-byte byte count followed by the UTF-16 markup.
            Byte[] Metadata = new System.Text.UnicodeEncoding().GetBytes(sb.ToString() );
            Byte[] MetadataLength = BitConverter.GetBytes((uint)Metadata.Length);

            // ------- Convert our attributes to byte arrays
            fileMetaData = new Byte[MetadataLength.Length + Metadata.Length];
            MetadataLength.CopyTo(fileMetaData, 0);
            Metadata.CopyTo(fileMetaData, MetadataLength.Length);

            // For catalog items the placeholder built above is replaced by the item's file bytes,
            // with no length prefix.
            if (bCatalogItem)
            {
                try
                {
                    // OpenBinary is called twice, once for the size and once for the bytes.
                    fileData = new Byte[m_otherListItem.File.OpenBinary().Length];
                    m_otherListItem.File.OpenBinary().CopyTo(fileData, 0);
                }
                catch (System.IO.FileNotFoundException x)
                {
                    // A missing file is not treated as an error. The method returns 0 with empty
                    // content and a message in errExceptionMsg, and itemAttributes is not assigned
                    // on this path.
                    sErrAccessingField = x.ToString();
                    fileData = new Byte[0];
                    Metadata = null;
                    MetadataLength = null;
                    sb = null;
                    errExceptionMsg = "file is not found in the Database";
                    return 0;
                }
            }
            

            // Build our attributes string that OnetDoc requires
            byte[] Record = new byte[] { 18 };
            Char[] RecordChar = Encoding.ASCII.GetChars(Record);
            string RecordString = new String(RecordChar);

            // format filename and url for display
            sItemUrl = sItemUrl.Replace( '\\', ' ' );

            // Backslashes in the title were replaced with spaces above. With versioning enabled
            // the ID is followed directly by the separator; otherwise a "!" is inserted after it,
            // as BackupView always does. For example, ID 7 without versioning gives "7!",
            // separator, author, separator, title, separator, total.
            if( m_otherListItem.ParentList.EnableVersioning )
            {
                itemAttributes = String.Format("{0}{1}{2}{3}{4}{5}{6}",
                    sItemID, RecordString, sAuthor, RecordString, sItemUrl, RecordString, fileData.Length + fileMetaData.Length );
            }
            else
            {
                itemAttributes = String.Format("{0}!{1}{2}{3}{4}{5}{6}",
                    sItemID, RecordString, sAuthor, RecordString, sItemUrl, RecordString, fileData.Length + fileMetaData.Length );
            }

            // Release the unused byte arrays
            Record = null;
            RecordChar = null;
            RecordString = null;
            Metadata = null;
            MetadataLength = null;
            sb = null;
        }
        catch (Exception x)
        {
            errExceptionMsg = x.ToString();
            return -1;
        }
        return 0;
    } // int BackupOtherListItem(...)

    // Calls a method that returns the version number or Guid string for a file
    protected virtual string GetVersionString(SPFile file)
    {
        // The live file's version is its UIVersion number as text.
        return file.UIVersion.ToString();
    }

    /// <summary>
    /// For a stored version the string is its ID. Both overloads are virtual, so derived classes
    /// can change either form.
    /// </summary>
    protected virtual string GetVersionString(SPFileVersion file)
    {
        return file.ID.ToString();
    }

    /// <summary>
    /// Returns 1 when the path is not a request for a list's ~Views folder or such a folder really
    /// exists. Returns 0 when handled: m_spView was chosen, the view listing was written to
    /// filename, or there was nothing to do. Returns -1 on error.
    /// </summary>
    protected int CheckAndGetViews( ref string errExceptionMsg, string filename, string sWebUrl,
        string sFolderPathCombo, string sFileName, ref DateTime modifyTime )
    {
        // Listname may have some extra folders attached in front of listname
        // So, we will extract the name of the list out of folderpath 
        string sListNameOnly = "";
        string sParentFolderNamePlusListName = ""; // Used for sFileName is "No-Title"
        string sFolderNameOnly = "";

        // A path with no backslash cannot name a list folder plus ~Views.
        if (sFolderPathCombo.IndexOf('\\') == -1)
            return (1);

        string sFolderTitlePath = GetFolderNameOrTitleFromPath( sFolderPathCombo, PDBStruct.URLFolderType.eSPFolderTitle );
        // The same path resolved as folder names rather than titles, used for the real-folder
        // check and as a fallback list name.
        sFolderNameOnly = GetFolderNameOrTitleFromPath( sFolderPathCombo, PDBStruct.URLFolderType.eSPFolder );    // Eg. "d1/Views"

        // Split at the last backslash. For example, "Shared Documents\~Views" gives the parent
        // "Shared Documents", used as the list name, and the last segment "~Views". With no
        // backslash, sListNameOnly stays empty and the check below returns 1.
        int iLastFolderSeparator = sFolderTitlePath.LastIndexOf("\\");
        if (iLastFolderSeparator > -1)
		{
            try
            {
                sParentFolderNamePlusListName = sFolderTitlePath.Substring(0, iLastFolderSeparator);

                iLastFolderSeparator++;
                sListNameOnly = sFolderTitlePath.Substring(iLastFolderSeparator);
            }
            catch (Exception)
            {
                errExceptionMsg = "Error parsing '" + sFolderTitlePath + "'";
                return (-1);
            }
        }

        try
        {
            // Exact, case-sensitive comparison.
            if (sListNameOnly != "~Views")
            {
                return (1);
            }
        }
        catch (Exception)
        {
            return (1);
        }

        SPFileCollection spFileCollection = null;
        try
        {
            // A folder that exists at this path makes the method return 1, so only a missing
            // folder proceeds to the view handling.
            SPFolder spFolder = m_spWeb.GetFolder( GetFolderNameOrTitleFromPath( sFolderPathCombo, PDBStruct.URLFolderType.eSPFolder ) );

            spFileCollection = spFolder.Files;
            int iViewCountTmp = spFileCollection.Count;
            // Files and Count are read before Exists. An exception from any of them is swallowed,
            // and execution continues to the view handling.
            if (spFolder.Exists == true) return (1);
        }
        catch (Exception x)
        {
            // Views folder may not exist
            // It is caught below, here for debugging convenience
            string errorMsg = x.ToString();
        }

        try
        {
            SPList spList = null;
            try
            {
                // Looked up by the parent title path first. If that throws, the first
                // backslash-separated segment of the folder path is tried, e.g. "d1\Views" gives
                // "d1". An exception from the fallback reaches the outer catch and returns -1.
                spList = m_spWeb.Lists[sParentFolderNamePlusListName];
            }
            catch
            {
                int iIndex = sFolderNameOnly.IndexOf('\\');
                if( iIndex >0 )
                {
                    sFolderNameOnly = sFolderNameOnly.Substring(0, iIndex);
                }
                spList = m_spWeb.Lists[sFolderNameOnly];
            }

            SPViewCollection spViewCollOrg = spList.Views;
            // An empty filename means a single view was requested rather than a listing; if
            // sFileName is empty too, nothing is done.
            if (null == filename || 0 == filename.Length)
            {
                if (null == sFileName || 0 == sFileName.Length)
                {
                    return(0);
                }

                // This happens when a view in the Default View certain (All Items) is requested
                // And the user is selecting a specific view in the URL path, and it is saved in sFileName
                // In this case, we transform the view that the user requested
                // And create a temporary view listing in a file stored in filename
                modifyTime = System.DateTime.Now;
                // The current UTC time is reported as the modification time, and it is set before
                // the lookup, so it is set even when the view is not found.
                modifyTime = modifyTime.ToUniversalTime( );
                bool bFoundCorrectView = false;

                // viewname is not a display name. We have to extract the right one
                // from the filename.
                // LiveSite = "Default.aspx:{023D1C89-7873-4DB8-88FA-956007D0772B}"
                // LiveSite = "Default.aspx:{GUID}"
                int iIndexColon = sFileName.LastIndexOf(":");
                // The text after the last colon must equal SPView.ID.ToString(), the default GUID
                // form with lowercase hex, hyphens and no braces. If sFileName has no colon,
                // control falls through to the listing step with an empty filename, where the
                // StreamWriter constructor throws and -1 is returned.
                if (iIndexColon > -1)
                {
                    iIndexColon++;
                    string sViewGuid = sFileName.Substring(iIndexColon);

                    foreach (SPView spViewTmp in spViewCollOrg)
                    {
                        Guid spViewGuidTmp = spViewTmp.ID;
                        if (spViewGuidTmp.ToString() == sViewGuid)
                        {
                            bFoundCorrectView = true;
                            // Sets the shared m_spView, so a later BackupView call serializes this
                            // view.
                            m_spView = spViewTmp;
                            break;
                        }
                    }

                    if (false == bFoundCorrectView)
                    {
                        errExceptionMsg = String.Format("Cannot find view '{0}' in list '{1}'.", sFileName, sParentFolderNamePlusListName);
                        return (-1);
                    }
                    // m_spView will be examined later.
                    return (0);
                }
            }

            // sort it bofore saving
            // otherwise, it doesn't look nice for doclib
            ArrayList alUnsordedStr = new ArrayList();
            // Each line is "Title:GUID"; views whose Title is empty are left out.
            foreach (SPView spView in spViewCollOrg)
            {
                // check empty Title, it fails to export ExQueryMonitor, a built-in view of EXTSRCH List
                if (spView.Title.Length > 0)
                    alUnsordedStr.Add(String.Format("{0}:{1}", spView.Title, spView.ID));
            }
            // ArrayList.Sort uses the default culture-sensitive string comparison on the whole
            // "Title:GUID" text, so views with equal titles end up ordered by GUID.
            alUnsordedStr.Sort();

            // Overwrites any existing file. With Encoding.UTF8, StreamWriter writes a byte order
            // mark at the start.
            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
            foreach (Object spViewStr in alUnsordedStr)
            {
                sw.WriteLine(spViewStr.ToString());
            }

            // modifyTime is left unchanged on the listing path.
            sw.Flush();
            sw.Close();
            alUnsordedStr.Clear();
        }
        catch (Exception x)
        {
            errExceptionMsg = x.ToString();
            return -1;
        }

        return (0);
    }
    }
}
