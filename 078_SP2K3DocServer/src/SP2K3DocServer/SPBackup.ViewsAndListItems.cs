/*
 * Serializes a SharePoint list view or a list item into two byte buffers plus a delimited
 * attribute string, reading the object to back up from instance fields (m_spView, m_otherList,
 * m_otherListItem) that must be set before the call. Each backup method builds XML-like metadata
 * in a StringBuilder, encodes it as UTF-16 and puts a 4-byte byte count in front of it to form
 * fileMetaData. It then fills fileData with length-prefixed content sections, attachment bytes or
 * the item's file bytes. The methods return 0 on success and -1 with errExceptionMsg filled on
 * failure. Item backup also resets and fills the shared large-attachment fields, which hold their
 * values after the call returns.
 */
using SPDocInterface;
using System;
using System.DirectoryServices;
using System.Web;
using System.Data;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

using ManagedLogging;


namespace SP2K3DocServer 
{
	public partial class SPBackup : SPDocInterface.ISPBackup, IDisposable
	{
		/// <summary>
		/// Backs up m_spView. fileData holds nine sections in a fixed order: Aggregations,
		/// RowLimitExceeded, Formats, Query, ViewBody, ViewHeader, ViewFooter, ViewEmpty and
		/// Toolbar. Each section is a 4-byte UTF-16 byte count followed by those bytes. Any
		/// exception becomes -1, with the exception text in errExceptionMsg.
		/// </summary>
		int BackupView( ref string errExceptionMsg,
										ref string itemAttributes,
										ref byte[] fileMetaData,
										ref byte[] fileData )
		{
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				
				string tempStr1 = "";
				string tempFileId = "";
				string tempFileTitle = "";

                // ParentListType, FileType and SPVersion open the metadata; the template value is
                // HTML-encoded, as are the other free-text values written inside tags below.
                tempStr1 = "<FileMetaData><ParentListType>" + SPEncode.HtmlEncode(m_spView.ParentList.BaseTemplate.ToString()) + "</ParentListType>";
				sb.Append(tempStr1);
				sb.Append("<FileType>View</FileType>");
				sb.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");

				// The quick-launch element is written only when the parent list reports true; a
				// false result leaves the element out rather than writing False.
				if ( GetQuickLaunchProperty(this.m_spView.ParentList) )
				{
					sb.Append("<ParentList_OnQuickLaunch>" + true.ToString() + "</ParentList_OnQuickLaunch>");
				}
									
				/* Title */
				tempStr1 = m_spView.Title;
				// A null title ends the backup with -1 before either output buffer is assigned,
				// since the title is also needed for itemAttributes.
				if ( tempStr1 != null )
				{
                    sb.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(tempStr1));
					tempFileTitle = tempStr1;
				}
				else
				{
					errExceptionMsg = "Null 'Title' property";
					return -1;
				}

				// A case-insensitive title match together with m_bAllowRssFeeds decides whether
				// RSS view settings are appended. They go into the same builder, so they land
				// between Title and ID in the metadata.
				if ( (m_spView.Title.ToLower() == "rssview") && m_bAllowRssFeeds )
				{
					BackupRssViewProperties( ref errExceptionMsg, ref sb );
				}

				/* ID */
				Guid tempGuid1;
				// The view GUID string becomes both the ID element and the first field of
				// itemAttributes.
				tempGuid1 = m_spView.ID;
				tempStr1 = tempGuid1.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<ID>{0}</ID>", tempStr1);
					tempFileId = tempStr1;
				}
				
				/* Paged */
				bool tempBool;
				// The booleans and RowLimit below are written with ToString, so the metadata holds
				// True/False and decimal numbers; for example, a 30-row limit gives
				// <RowLimit>30</RowLimit>.
				tempBool = m_spView.Paged;
				tempStr1 = tempBool.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<Paged>{0}</Paged>", tempStr1);
				}

				/* RowLimit */
				UInt32 tempUint32;
				tempUint32 = m_spView.RowLimit;
				tempStr1 = tempUint32.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<RowLimit>{0}</RowLimit>", tempStr1);
				}

				/* DefaultView */
				tempBool = m_spView.DefaultView;
				tempStr1 = tempBool.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<DefaultView>{0}</DefaultView>", tempStr1);
				}

				/* PersonalView */
				tempBool = m_spView.PersonalView;
				tempStr1 = tempBool.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<PersonalView>{0}</PersonalView>", tempStr1);
				}

				/* RecurrenceRowset */
				tempBool = m_spView.RecurrenceRowset;
				tempStr1 = tempBool.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<RecurrenceRowset>{0}</RecurrenceRowset>", tempStr1);
				}

				/*  Type */
				tempStr1 = m_spView.Type; 
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<Type>{0}</Type>", SPEncode.HtmlEncode(tempStr1));
				}

				/* AggregationsStatus */
				tempStr1 = m_spView.AggregationsStatus;
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<AggregationsStatus>{0}</AggregationsStatus>", SPEncode.HtmlEncode(tempStr1));
				}
				
				/* Hidden */
				tempBool = m_spView.Hidden;
				tempStr1 = tempBool.ToString();
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<Hidden>{0}</Hidden>", tempStr1);
				}

				/* Scope */
				tempStr1 = m_spView.Scope.ToString();
				// Scope is written as its enum name under the tag ViewScope, not Scope.
				if ( tempStr1 != null )
				{
					sb.AppendFormat("<ViewScope>{0}</ViewScope>", tempStr1);
				}

				/* ViewFields */
				StringCollection vfCol;
				int i;
				// Each view field name becomes a numbered element ViewField_0, ViewField_1 and so
				// on, followed by the count. With three fields, i ends at 3 and TotalViewFields is
				// 3, so the indices run from 0 to TotalViewFields-1.
				vfCol = m_spView.ViewFields.ToStringCollection();
				for ( i=0; i<vfCol.Count; i++)
				{
					sb.AppendFormat("<ViewField_{0}>{1}</ViewField_{2}>", i, SPEncode.HtmlEncode(vfCol[i]), i);
				}
				sb.AppendFormat("<TotalViewFields>{0}</TotalViewFields>", i++);
				vfCol.Clear();

				/* Finish MetaData */
				sb.Append("</FileMetaData>");



				// sizeOfFile totals the fileData length before any copying: 4 bytes per section
				// for the length prefix, plus the UTF-16 byte count of each non-empty property.
				// The odd-numbered arrays hold the encoded text and the even-numbered ones its
				// 4-byte length.
				UInt64 sizeOfFile = 0;
				byte[] tempByteArray1 = null;
				byte[] tempByteArray2 = null;
				byte[] tempByteArray3 = null;
				byte[] tempByteArray4 = null;
				byte[] tempByteArray5 = null;
				byte[] tempByteArray6 = null;
				byte[] tempByteArray7 = null;
				byte[] tempByteArray8 = null;
				byte[] tempByteArray9 = null;
				byte[] tempByteArray10 = null;
				byte[] tempByteArray11 = null;
				byte[] tempByteArray12 = null;
				byte[] tempByteArray13 = null;
				byte[] tempByteArray14 = null;
				byte[] tempByteArray15 = null;
				byte[] tempByteArray16 = null;
				byte[] tempByteArray17 = null;
				byte[] tempByteArray18 = null;

				/* Check if Aggregations property has data */
				if ( ( m_spView.Aggregations != null ) && (m_spView.Aggregations.Length > 0) )
				{
					// Example: an Aggregations string of 5 characters encodes to 10 bytes, so the
					// prefix holds 10 and sizeOfFile grows by 14. A null or empty string adds only
					// the 4 bytes of a zero prefix.
					tempByteArray1 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.Aggregations );
					tempByteArray2 = BitConverter.GetBytes((UInt32)tempByteArray1.Length );
					sizeOfFile += ((UInt32)tempByteArray1.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}
				
				/* Check if RowLimitExceeded property has data */
				if ( ( m_spView.RowLimitExceeded != null ) && (m_spView.RowLimitExceeded.Length > 0) )
				{
					tempByteArray3 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.RowLimitExceeded );
					tempByteArray4 = BitConverter.GetBytes((UInt32)tempByteArray3.Length );
					sizeOfFile += ((UInt32)tempByteArray3.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if Formats property has data */
				if ( ( m_spView.Formats != null ) && (m_spView.Formats.Length > 0) )
				{
					tempByteArray5 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.Formats );
					tempByteArray6 = BitConverter.GetBytes((UInt32)tempByteArray5.Length );
					sizeOfFile += ((UInt32)tempByteArray5.Length + 4);
				}
				else
				{
					sizeOfFile += 4;					
				} 

				/* Check if Query property has data */
				if ( ( m_spView.Query != null ) && (m_spView.Query.Length > 0) )
				{
					tempByteArray7 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.Query );
					tempByteArray8 = BitConverter.GetBytes((UInt32)tempByteArray7.Length );
					sizeOfFile += ((UInt32)tempByteArray7.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if ViewBody property has data */
				if ( ( m_spView.ViewBody != null ) && (m_spView.ViewBody.Length > 0) )
				{
					tempByteArray9 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.ViewBody );
					tempByteArray10 = BitConverter.GetBytes((UInt32)tempByteArray9.Length );
					sizeOfFile += ((UInt32)tempByteArray9.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if ViewHeader property has data */
				if ( ( m_spView.ViewHeader != null ) && (m_spView.ViewHeader.Length > 0) )
				{
					tempByteArray11 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.ViewHeader );
					tempByteArray12 = BitConverter.GetBytes((UInt32)tempByteArray11.Length );
					sizeOfFile += ((UInt32)tempByteArray11.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if ViewFooter property has data */
				if ( ( m_spView.ViewFooter != null ) && (m_spView.ViewFooter.Length > 0) )
				{
					tempByteArray13 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.ViewFooter );
					tempByteArray14 = BitConverter.GetBytes((UInt32)tempByteArray13.Length );
					sizeOfFile += ((UInt32)tempByteArray13.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if ViewEmpty property has data */
				if ( ( m_spView.ViewEmpty != null ) && (m_spView.ViewEmpty.Length > 0) )
				{
					tempByteArray15 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.ViewEmpty );
					tempByteArray16 = BitConverter.GetBytes((UInt32)tempByteArray15.Length );
					sizeOfFile += ((UInt32)tempByteArray15.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				/* Check if Toolbar property has data */
				if ( ( m_spView.Toolbar != null ) && (m_spView.Toolbar.Length > 0) )
				{
					tempByteArray17 = (new System.Text.UnicodeEncoding()).GetBytes( m_spView.Toolbar );
					tempByteArray18 = BitConverter.GetBytes((UInt32)tempByteArray17.Length );
					sizeOfFile += ((UInt32)tempByteArray17.Length + 4);
				}
				else
				{
					sizeOfFile += 4;
				}

				byte[] tempByteArray19 = null;
				byte[] tempByteArray20 = null;

				// The byte length of the closed metadata, not its character count, goes into the
				// 4-byte prefix; a 100-character string gives a prefix of 200 followed by 200
				// bytes.
				tempByteArray19 = (new System.Text.UnicodeEncoding()).GetBytes( sb.ToString() );
				tempByteArray20 = BitConverter.GetBytes((uint)tempByteArray19.Length);


				fileMetaData = new byte[tempByteArray20.Length + tempByteArray19.Length];
				tempByteArray20.CopyTo(fileMetaData, 0);
				tempByteArray19.CopyTo(fileMetaData, tempByteArray20.Length);

				// fileData is allocated at exactly the precomputed size. The copy steps below must
				// add up to sizeOfFile, or CopyTo throws and the outer catch reports -1.
				fileData = new byte[sizeOfFile];

				byte[] null4Bytes;
				// A 4-byte zero taken from Int32 0 is written as the length of any null or empty
				// section, so all nine sections are always present in fileData.
				null4Bytes=BitConverter.GetBytes(0);
				// offSetVar is the write position, and the sections must be copied in the same
				// order their sizes were summed. Example: with Aggregations empty and
				// RowLimitExceeded of 8 bytes, the zero goes at 0..3, the value 8 at 4..7 and the
				// text at 8..15.
				UInt32 offSetVar = 0;
				if(tempByteArray1 != null)
				{
					tempByteArray2.CopyTo(fileData, 0);
					offSetVar += (uint)tempByteArray2.Length;
					tempByteArray1.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray1.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, 0);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray3 != null)
				{
					tempByteArray4.CopyTo(fileData,(int)offSetVar);
					offSetVar += (uint)tempByteArray4.Length;
					tempByteArray3.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray3.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData,(int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray5 != null)
				{
					tempByteArray6.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray6.Length;
					tempByteArray5.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray5.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray7 != null)
				{
					tempByteArray8.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray8.Length;
					tempByteArray7.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray7.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray9 != null)
				{
					tempByteArray10.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray10.Length;
					tempByteArray9.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray9.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray11 != null)
				{
					tempByteArray12.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray12.Length;
					tempByteArray11.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray11.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray13 != null)
				{
					tempByteArray14.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray14.Length;
					tempByteArray13.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray13.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}

				if(tempByteArray15 != null)
				{
					tempByteArray16.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray16.Length;
					tempByteArray15.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray15.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}


                if (tempByteArray17 != null)
				{
					tempByteArray18.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray18.Length;
					tempByteArray17.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)tempByteArray17.Length;
				}
				else
				{
					null4Bytes.CopyTo(fileData, (int)offSetVar);
					offSetVar += (uint)null4Bytes.Length;
				}


				// Clearing these locals only drops references; the bytes already copied into
				// fileData are unaffected.
				tempByteArray1 = null;
				tempByteArray2 = null;
				tempByteArray3 = null;
				tempByteArray4 = null;
				tempByteArray5 = null;
				tempByteArray6 = null;
				tempByteArray7 = null;
				tempByteArray8 = null;
				tempByteArray9 = null;
				tempByteArray10 = null;
				tempByteArray11 = null;
				tempByteArray12 = null;
				tempByteArray13 = null;
				tempByteArray14 = null;
				tempByteArray15 = null;
				tempByteArray16 = null;
				tempByteArray17 = null;
				tempByteArray18 = null;

                // The separator used in itemAttributes is the one character obtained by
                // ASCII-decoding the single byte 0x12.
                byte[] ascii_byteArray = new byte[1];
				ascii_byteArray[0] = 0x12;
				System.Text.Encoding myEncoder = System.Text.Encoding.ASCII;
				char[] ascii_charArray = new char[myEncoder.GetCharCount(ascii_byteArray, 0, ascii_byteArray.Length)];
				myEncoder.GetChars( ascii_byteArray, 0, ascii_byteArray.Length, ascii_charArray, 0 );
				string ascii_String = new string(ascii_charArray);

				// For a view, itemAttributes is the ID, a literal '!', the separator, the fixed
				// author text N/A, the separator, the title, the separator and the total byte
				// count of both buffers. For example, a 36-byte fileData and a 204-byte
				// fileMetaData end the string with 240.
				itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
					tempFileId,
					ascii_String,
					"N/A",
					ascii_String,
					tempFileTitle,
					ascii_String,
					fileData.Length + fileMetaData.Length
					);


				ascii_byteArray = null;
				ascii_charArray = null;
				ascii_String = null;
				tempByteArray19 = null;
				tempByteArray20 = null;
			}
			catch (Exception e)
			{
				// Any exception, including a failed copy, gives -1 with the full exception text;
				// buffers assigned before the failure keep their values.
				errExceptionMsg = e.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Appends the rich-text flag and line count of a multi-line text field to xmlDataString,
		/// tagged with numFieldsAccessed so they pair with that field's other Field_N elements. If
		/// spF is not an SPFieldMultiLineText, the cast throws; the error is logged at alert level
		/// through EvEventLogger and -1 is returned. An element appended before a later failure
		/// stays in xmlDataString.
		/// </summary>
		protected virtual int GetMultiLineTextFieldProperties( ref string xmlDataString,
														ref string errExceptionMsg,
                                                        SPField spF,
														int numFieldsAccessed )
		{
			try
			{
                SPFieldMultiLineText multiLineTextField = (SPFieldMultiLineText)spF;
                xmlDataString += string.Format("<Field_{0}_IsRichText>{1}</Field_{2}_IsRichText>", numFieldsAccessed, multiLineTextField.RichText.ToString(), numFieldsAccessed);
                xmlDataString += string.Format("<Field_{0}_NumberOfLines>{1}</Field_{2}_NumberOfLines>", numFieldsAccessed, multiLineTextField.NumberOfLines.ToString(), numFieldsAccessed);
			}
			catch (Exception e)
			{
				string tempErrExceptionMsg = string.Format("Error accessing properties of MultiLineText field.\n\n");
				errExceptionMsg = tempErrExceptionMsg + e.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(ManagedLogging.DBG.DBG_ALERT, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Backs up m_otherListItem from m_otherList. The metadata holds the list type, creation
		/// and modification details, each field's properties numbered Field_N, moderation info, and
		/// attachment names and sizes. fileData holds length-prefixed attachment bytes, a
		/// length-prefixed N/A when there are no attachments, nothing when the attachments reach
		/// the large-file threshold, or the item's own file bytes for galleries and document
		/// libraries.
		/// </summary>
		protected virtual int BackupOtherListItem( ref string errExceptionMsg,
											ref string itemAttributes,
											ref byte[] fileMetaData,
											ref byte[] fileData )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			int totalFields = 0;
			int attachmentCount = 0;
			// Author and title stay N/A if the item has no such field or its value is null;
			// tempFileId stays empty without an ID value.
			string tempFileAuthor = "N/A";
			string tempFileTitle = "N/A";			
			string internalName = "";
			string tempFileId = "";
			string tempStr1 = "";
			bool isGalleryType = false;

			try
			{
				tempStr1 = "<FileMetaData><ParentListType>" + m_otherList.BaseTemplate.ToString() + "</ParentListType>";
				sb.Append(tempStr1);
				sb.Append("<BaseType>" + m_otherList.BaseType.ToString() + "</BaseType>");				
				sb.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
				sb.Append("<FileType>Item</FileType>");

				// These lookups are best effort: any failure is swallowed, and only elements
				// appended before it remain. A failed user lookup or Created read writes none of
				// the four elements; a failed Modified read keeps only TimeCreated.
				try
				{
					SPField spF;
					string tempString;
					string tempModifiedBy;

					spF = m_otherList.Fields.GetFieldByInternalName("Author");
					// The user field is read by its display title, and the digits before the first
					// ';' are parsed as a user ID. For example, a value starting '7;' looks up
					// user 7 in the web's AllUsers and yields its login name. A value without ';'
					// makes Substring throw, which the catch absorbs.
					tempString = ((SPItem)m_otherListItem)[spF.Title].ToString();
					int dlmtr1Pos = tempString.IndexOf(';');
					int tempVal = Int32.Parse(tempString.Substring(0,dlmtr1Pos));
					SPUser tempUser = m_otherList.ParentWeb.AllUsers.GetByID(tempVal);
					tempString = tempUser.LoginName;
					
					spF = m_otherList.Fields.GetFieldByInternalName("Editor");
					tempModifiedBy = ((SPItem)m_otherListItem)[spF.Title].ToString();
					
					dlmtr1Pos = tempModifiedBy.IndexOf(';');
					tempVal = Int32.Parse(tempModifiedBy.Substring(0,dlmtr1Pos));
					tempUser = m_otherList.ParentWeb.AllUsers.GetByID(tempVal);
					tempModifiedBy = tempUser.LoginName;
					
					spF = m_otherList.Fields.GetFieldByInternalName("Created");
					sb.Append("<TimeCreated>" + ((SPItem)m_otherListItem)[spF.Title].ToString() + "</TimeCreated>");
					spF = m_otherList.Fields.GetFieldByInternalName("Modified");
					sb.Append("<TimeLastModified>" + ((SPItem)m_otherListItem)[spF.Title].ToString() + "</TimeLastModified>");
					sb.Append("<Author>" + tempString + "</Author>");

					sb.Append("<ModifiedBy>" + tempModifiedBy + "</ModifiedBy>");
				}
				catch(Exception e)
				{
					e.ToString();
				}

				// For each field, Title, InternalName, TypeAsString and the value are required: a
				// null or an exception returns -1 and abandons the item. The later properties are
				// optional; exceptions there are ignored and the element is left out.
				foreach (SPField fld in ((SPItem)this.m_otherListItem).Fields)
				{
					try
					{
						tempStr1 = fld.Title.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Title>{1}</Field_{2}_Title>", totalFields, SPEncode.HtmlEncode(tempStr1), totalFields);							
						}
						else
						{
							errExceptionMsg = "Null 'Title' property";
							return -1;
						}
					}
					catch (Exception e)
					{
						string tempErrExceptionMsg = string.Format("Error accessing the 'Title' property.\n\n");
						errExceptionMsg = tempErrExceptionMsg + e.ToString();
						return -1;
					}

					try
					{
						// internalName carries over to the value step below, which indexes the
						// item by internal name rather than by title.
						tempStr1 = fld.InternalName.ToString();
						if ( tempStr1 != null )
						{
							internalName = tempStr1;
							sb.AppendFormat("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", totalFields, SPEncode.HtmlEncode(tempStr1), totalFields);
						}
						else
						{
							errExceptionMsg = "Null 'InternalName' property";
							return -1;
						}
					}
					catch (Exception e)
					{
						string tempErrExceptionMsg = string.Format("Error accessing the 'InternalName' property.\n\n");
						errExceptionMsg = tempErrExceptionMsg + e.ToString();
						return -1;
					}

					try
					{
						tempStr1 = fld.TypeAsString.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", totalFields, tempStr1, totalFields);
						}
						else
						{
							errExceptionMsg = "Null 'TypeAsString' property";
							return -1;
						}
					}
					catch (Exception e)
					{
						string tempErrExceptionMsg = string.Format("Error accessing the 'TypeAsString' property.\n\n");
						errExceptionMsg = tempErrExceptionMsg + e.ToString();
						return -1;
					}

					try
					{
						// A null value is written as N/A. The Author, Title and ID values are also
						// kept for itemAttributes; tempFileAuthor gets the raw field value, not
						// the login name written to the Author element.
						if ( ((SPItem)m_otherListItem)[internalName] != null )
						{
							if( internalName == "Author" )
							{
								tempFileAuthor = ((SPItem)m_otherListItem)[internalName.ToString()].ToString();
							}
							else if( internalName == "Title" )
							{
								tempFileTitle = ((SPItem)m_otherListItem)[internalName].ToString();								
							}
							else if( internalName == "ID" )
							{
								tempFileId = ((SPItem)m_otherListItem)[internalName].ToString();
							}
							sb.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", totalFields, SPEncode.HtmlEncode(((SPItem)m_otherListItem)[internalName].ToString()), totalFields);
						}
						else
						{
							sb.AppendFormat("<Field_{0}_Value>N/A</Field_{1}_Value>", totalFields, totalFields);
						}
					}
					catch (Exception e)
					{
						string tempErrExceptionMsg = string.Format("Error accessing the value of the field '{0}'.\n\n", internalName);
						errExceptionMsg = tempErrExceptionMsg + e.ToString();
						return -1;
					}

					try
					{
						// From here each property is optional. A null property makes ToString
						// throw, the empty handler catches it, and the element is omitted.
						tempStr1 = fld.Description.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Description>{1}</Field_{2}_Description>", totalFields, SPEncode.HtmlEncode(tempStr1), totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.DefaultValue.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", totalFields, SPEncode.HtmlEncode(tempStr1), totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.Direction.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Direction>{1}</Field_{2}_Direction>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.DisplaySize.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_DisplaySize>{1}</Field_{2}_DisplaySize>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.Hidden.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Hidden>{1}</Field_{2}_Hidden>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.ReadOnlyField.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_ReadOnlyField>{1}</Field_{2}_ReadOnlyField>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					try
					{
						tempStr1 = fld.Reorderable.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Reorderable>{1}</Field_{2}_Reorderable>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}
					
					try
					{
						tempStr1 = fld.Required.ToString();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_Required>{1}</Field_{2}_Required>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}
					
					
					try
					{
						// IMEMode is lowercased before it is written; a null IMEMode throws in
						// ToLower and the element is left out.
						tempStr1 = fld.IMEMode.ToLower();
						if ( tempStr1 != null )
						{
							sb.AppendFormat("<Field_{0}_IMEMode>{1}</Field_{2}_IMEMode>", totalFields, tempStr1, totalFields);
						}
						else
						{
							continue;
						}
					}
					catch (Exception)
					{
					}

					// totalFields is the index used in every Field_N tag of this field and, after
					// the loop, the count written to TotalFields.
					totalFields++;
				}

				sb.AppendFormat("<TotalFields>{0}</TotalFields>", totalFields.ToString());

				// Moderation details are appended after the field list and before the attachment
				// elements.
				BackupListItemModerationInfo( ref sb, ref m_otherListItem );

				try
				{
					// If reading the attachment collection fails, attachmentCount stays 0 and the
					// item is treated as having no attachments.
					attachmentCount = m_otherListItem.Attachments.Count;
				}
				catch (Exception)
				{
				}

				// Gallery templates and document libraries are backed up through the item's file,
				// so an attachment there fails the item with -1; isGalleryType later switches
				// fileData to the file's bytes.
				if( IsSupportedGallery(m_otherList.BaseTemplate) ||
						m_otherList.BaseType == SPBaseType.DocumentLibrary )
				{
					isGalleryType = true;
					if ( attachmentCount > 0 )
					{
						errExceptionMsg = string.Format("Error: Attachment found. Catalog List type '{0}' cannot have attachments.", m_otherList.BaseTemplate.ToString());
						return -1;
					}
				}

				// The large-attachment flag and lists are instance state reset for every item, so
				// they describe only the most recent call.
				m_bHasLargeAttachments = false;
				m_alistLargeAttachmentFileUrls.Clear();
				m_alistLargeAttachmentSize.Clear();

				if ( attachmentCount > 0 )
				{
					UInt64 sizeOfFile = 0;
					string tempUrlPrefix = m_otherListItem.Attachments.UrlPrefix;

					// The first pass records names and sizes and totals sizeOfFile as each length
					// plus 4 for its prefix; for example, attachments of 10 and 20 bytes give 38.
					for ( int i=0; i<attachmentCount; i++)
					{
						SPFile tempSPFile = m_otherListItem.ParentList.ParentWeb.GetFile(tempUrlPrefix + m_otherListItem.Attachments[i]);
						sb.AppendFormat("<Attachment_{0}_Name>{1}</Attachment_{2}_Name>", i, tempSPFile.Name.ToString(), i);
						sb.AppendFormat("<Attachment_{0}_Size>{1}</Attachment_{2}_Size>", i, tempSPFile.Length, i);
						sizeOfFile += ((UInt64)tempSPFile.Length + 4);
					}

					// When m_bIsDM is false and the total is at or above
					// m_nLargeFileSizeThresholdVal, the attachment URLs and sizes go into the
					// instance lists and fileData is left empty, so no content is read here. When
					// m_bIsDM is true, the inline path is always taken.
					if ( !(this.m_bIsDM) && (sizeOfFile >= (UInt64) m_nLargeFileSizeThresholdVal) )
					{
						m_bHasLargeAttachments = true;

						for ( int i=0; i<attachmentCount; i++)
						{
							m_alistLargeAttachmentFileUrls.Add(tempUrlPrefix + m_otherListItem.Attachments[i]);
							SPFile tempSPFile1 = m_otherListItem.ParentList.ParentWeb.GetFile(tempUrlPrefix + m_otherListItem.Attachments[i]);
							m_alistLargeAttachmentSize.Add( tempSPFile1.Length );
						}
						fileData = new byte[0];
					}
					else
					{
						// On the inline path, fileData is sized from the first pass and each
						// attachment is written as a 4-byte length followed by its bytes, with
						// sizeOfFile reused as the write offset. The i == 0 branch writes at
						// offset 0, which equals sizeOfFile at that point, so both branches
						// produce the same layout.
						fileData = new byte[sizeOfFile];
						sizeOfFile = 0;

						for ( int i=0; i<attachmentCount; i++)
						{
							SPFile tempSPFile = m_otherListItem.ParentList.ParentWeb.GetFile(tempUrlPrefix + m_otherListItem.Attachments[i]);
							byte[] tempByteArray4;
							byte[] tempByteArray3;
							tempByteArray4 = BitConverter.GetBytes((UInt32)tempSPFile.Length);
						
							if ( i == 0 )
							{
								tempByteArray4.CopyTo(fileData, 0);
								sizeOfFile += (UInt32)tempByteArray4.Length;
								tempByteArray3 = tempSPFile.OpenBinary();
								tempByteArray3.CopyTo(fileData, tempByteArray4.Length);
								sizeOfFile += (UInt32)tempByteArray3.Length;
								tempByteArray4 = null;
								tempByteArray3 = null;
							}
							else
							{
								tempByteArray4.CopyTo(fileData, (int)sizeOfFile);
								sizeOfFile += (UInt32)tempByteArray4.Length;
								tempByteArray3 = tempSPFile.OpenBinary();
								tempByteArray3.CopyTo(fileData, (int)sizeOfFile);
								sizeOfFile += (UInt32)tempByteArray3.Length;
								tempByteArray4 = null;
								tempByteArray3 = null;
							}
						}
					}
				}
				else
				{					
					// With no attachments, fileData holds a 4-byte prefix of 6 followed by N/A in
					// UTF-16, 10 bytes in total.
					byte[] tempByteArray5 = (new System.Text.UnicodeEncoding()).GetBytes("N/A");
					byte[] tempByteArray6 = BitConverter.GetBytes((UInt32)tempByteArray5.Length);

					fileData = new byte[tempByteArray6.Length  + tempByteArray5.Length];
					tempByteArray6.CopyTo(fileData, 0);
					tempByteArray5.CopyTo(fileData, tempByteArray6.Length);
					tempByteArray5 = null;
					tempByteArray6 = null;
				}

				sb.AppendFormat("<TotalAttachments>{0}</TotalAttachments>", attachmentCount);

				sb.Append("</FileMetaData>");

				
				byte[] tempByteArray1;
				byte[] tempByteArray2;
				// The metadata is encoded the same way as for views: a 4-byte UTF-16 byte count,
				// then the bytes.
				tempByteArray1 = (new System.Text.UnicodeEncoding()).GetBytes(sb.ToString());
				tempByteArray2 = BitConverter.GetBytes((UInt32)tempByteArray1.Length);

				fileMetaData = new byte[tempByteArray2.Length + tempByteArray1.Length];

				tempByteArray2.CopyTo(fileMetaData, 0);
				tempByteArray1.CopyTo(fileMetaData, tempByteArray2.Length);

				// For galleries and document libraries, fileData is replaced by the item's file
				// contents, discarding the buffer built above. A missing file returns 0, not -1,
				// with fileData empty and the message set; itemAttributes is not assigned, while
				// fileMetaData has already been filled.
				if ( isGalleryType == true )
				{
					try
					{
						fileData = new byte[m_otherListItem.File.OpenBinary().Length];
						(m_otherListItem.File.OpenBinary()).CopyTo(fileData, 0);
					}
                    catch (System.IO.FileNotFoundException fe)
                    {
                        fe.ToString();
					    fileData = new byte[0];
					    tempByteArray1 = null;
					    tempByteArray2 = null;
					    sb = null;
					    errExceptionMsg = "file is not found in the Database";					    
					    return 0;
                    }

				}

				// This builds the same one-character separator as in BackupView.
				byte[] ascii_byteArray = new byte[1];
				ascii_byteArray[0] = 0x12;
				System.Text.Encoding myEncoder = System.Text.Encoding.ASCII;
				char[] ascii_charArray = new char[myEncoder.GetCharCount(ascii_byteArray, 0, ascii_byteArray.Length)];
				myEncoder.GetChars( ascii_byteArray, 0, ascii_byteArray.Length, ascii_charArray, 0 );
				string ascii_String = new string(ascii_charArray);

				// Backslashes in the title become spaces before the title goes into
				// itemAttributes.
				tempFileTitle=tempFileTitle.Replace('\\', ' ');

				// The two formats differ only in the '!' after the ID, which is written only when
				// the parent list has versioning off. For example, ID 4 gives '4!' without
				// versioning and '4' with it.
				if( (m_otherListItem.ParentList.EnableVersioning) == true )
				{
					itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
						tempFileId,
						ascii_String,
						tempFileAuthor,
						ascii_String,
						tempFileTitle,
						ascii_String,
						fileData.Length + fileMetaData.Length
						);
				}
				else
				{
					itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
						tempFileId,
						ascii_String,
						tempFileAuthor,
						ascii_String,
						tempFileTitle,
						ascii_String,
						fileData.Length + fileMetaData.Length
						);
				}

				ascii_byteArray = null;
				ascii_charArray = null;
				ascii_String = null;
				tempByteArray1 = null;
				tempByteArray2 = null;
				sb = null;
			}
			catch (Exception e)
			{
				// Exceptions outside the per-field handlers, such as attachment, encoding or
				// file-read failures other than a missing file, give -1 with the exception text.
				errExceptionMsg = e.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// The version label of a current file is its UIVersion value as text.
		/// </summary>
		protected virtual string GetVersionString( SPFile file )
		{
			return file.UIVersion.ToString();
		}

		/// <summary>
		/// For an SPFileVersion, the label comes from its ID rather than a UI version; both
		/// overloads are virtual, so a subclass can change either.
		/// </summary>
		protected virtual string GetVersionString( SPFileVersion file )
		{
			return file.ID.ToString();
		}
	}
}
