/*
 * Restores a saved list view from a backup file into a SharePoint list, and applies cached
 * regional and anonymous-access settings to a web or list. RestoreView reads the file as a run of
 * length-prefixed UTF-16 blocks. The first block is XML metadata, parsed into a hashtable. Four
 * more blocks are read before the view is created and up to five after, always in that fixed
 * order. The target list and its views are kept in the shared fields m_viewList and m_views. The
 * regional and anonymous helpers read keys from a cached metadata hashtable and set only the
 * properties whose keys are present.
 */
using System;
using SPDocInterface;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.DirectoryServices;
using System.Collections;
using System.Globalization;
using FPSEHandler;
using System.Web.Services;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using System.Collections.Specialized;
using System.Xml.Xsl;
using SPSQLConnection;

using ManagedLogging;

namespace SP2K3DocServer
{
	// Note: Only Public methods exposed by ISPRestore are called by Bridge

	public partial class SPRestore : ISPRestore
	{
		#region Restore View experimental
		/// <summary>
		/// Returns -1 on error with the message in errExceptionMsg, 2 when the file is not a view,
		/// and 1 when an existing view is updated in place or the list's views can't be read. It
		/// returns 0 when a view is created or deliberately skipped. sListName must contain a
		/// backslash; the text before the first one is used to find the list.
		/// </summary>
		int RestoreView(ref string errExceptionMsg, string filepath, SPWeb spWeb, string sWebName, string sListName, string sViewName)
		{
			Stream fs													= null;
			// The open is guarded on its own so a missing or locked file returns -1 before the
			// main try, whose finally would call Close on a null stream.
			try
			{
				fs														= new FileStream(filepath, FileMode.Open, FileAccess.Read);
			}
			catch (Exception)
			{
				errExceptionMsg											= String.Format("Cannot find/open file '{0}'.", filepath);
				return -1;
			}

			// Each block has a 4-byte length buffer and a content buffer. A content buffer stays
			// null when its block length is zero, and that null later decides whether the matching
			// view property is set at all.
			byte[] lenArr												= new byte[4];
			byte[] strArr												= null;	
			byte[] lenArrForViewRowLimitExceeded						= new byte[4];
			byte[] strArrForViewRowLimitExceeded						= null; // RowLimitExceeded
			byte[] lenArrForViewAggregations							= new byte[4];
			byte[] strArrForViewAggregations							= null; // Aggregations
			byte[] lenArrForViewFormats									= new byte[4];
			byte[] strArrForViewFormats									= null; // Formats
			byte[] lenArrForViewWhere									= new byte[4];
			byte[] strArrForViewWhere									= null; // Where clause
			byte[] lenArrForViewBody									= new byte[4];
			byte[] strArrForViewBody									= null; // ViewBody
			byte[] lenArrForViewHeader									= new byte[4];
			byte[] strArrForViewHeader									= null; // ViewHeader
			byte[] lenArrForViewFooter									= new byte[4];
			byte[] strArrForViewFooter									= null; // Footer
			byte[] lenArrForViewEmpty									= new byte[4];
			byte[] strArrForViewEmpty									= null; // Empty			
			byte[] lenArrForViewToolbar									= new byte[4];
			byte[] strArrForViewToolbar									= null; // Toolbar			

			StringCollection scViewFields								= new StringCollection();
			Hashtable htMetaData										= new Hashtable();
			int iRetVal													= 0;
			SPSite RemoteSite											= null;

			try
			{
				// Validate filetype
				uint uiLenForXMLData									= 0;
				// The length is decoded by BitConverter in the machine's byte order. For example,
				// the bytes 10 00 00 00 give 16, which is 16 bytes or 8 UTF-16 characters of XML.
				fs.Read(lenArr, 0, 4);	// First 4 bytes must contain the length of XmlData that has been read in this structure..
				uiLenForXMLData											= BitConverter.ToUInt32(lenArr, 0);
				strArr													= new byte[uiLenForXMLData];
				fs.Read(strArr, 0, (int) uiLenForXMLData); // From the 5th byte..

				Encoding encoding										= System.Text.Encoding.Unicode;
				string sXmlData											= encoding.GetString(strArr, 0, strArr.Length);		

				// GetXmlData fills htMetaData from the XML. On failure its message is kept and
				// prefixed with the web, list and view names.
				if(GetXmlData(ref errExceptionMsg, sXmlData, ref htMetaData) < 0)
				{
					string sErrMsg										= "";
					sErrMsg												+= string.Format("Error restoring View {0} to List {1} in Web {2}\n\n", sViewName, sListName, sWebName);
					errExceptionMsg										= sErrMsg + errExceptionMsg;	
					iRetVal												= -1;
					return iRetVal;
				}

				string sTempString										= "";
				string sFileType										= (string)htMetaData["FileType"];
				// A file of another kind returns 2 without touching SharePoint; the finally below
				// still closes the stream.
				if(sFileType != "View")
				{
					iRetVal												= 2;	//file-type is not a DoclibView
					return iRetVal;
				}			
				// For "a\b\c" the index is 1 and folderName is "a". Without a backslash the index
				// is -1 and the list name is rejected.
				int substringLength = sListName.IndexOf("\\");
				string folderName;
				if(substringLength >  -1)
				{
					folderName = sListName.Substring(0, substringLength);
					sTempString = GetFolderNameOrTitleFromPath(folderName, (int)enumSPE25Constants.enumSPDocFolderName); // to restore all the Views at the root folder level			
				}
				else
				{
					errExceptionMsg =  String.Format("Incorrect List format '{0}'  " , sListName);
					iRetVal												= -1;
					return iRetVal;
				}
				try
				{
					bool bIsStdTGal										= false;
					SPWeb spTemplateWeb									= null;
					// For the standard template gallery, the list is looked up through a newly
					// opened root web of the same site. That web and its site are released when the restore ends.
					if(IsStandardTemplateGallery(sTempString))
					{
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
							spWeb.Site.Url.ToString());
						RemoteSite										= new SPSite(@spWeb.Site.Url);
						spTemplateWeb									= RemoteSite.OpenWeb();
						bIsStdTGal										= true;						
					}
					else
					{
						spTemplateWeb									= spWeb;
					}

					/////////////SITE VIEWS
					try
					{
						m_viewList										= spTemplateWeb.Lists[GetFolderNameOrTitleFromPath(folderName, (int) enumSPE25Constants.enumSPSitePath)];
					}
					catch
					{
						 m_viewList								        = spTemplateWeb.Lists[GetFolderNameOrTitleFromPath(folderName, (int)enumSPE25Constants.enumSPDocFolderName)];
					}
				}
				catch(Exception exSP)
				{
					errExceptionMsg										= exSP.Message;
					iRetVal												= -1;
					return iRetVal;
				}

				// Survey lists get no view restored, and the call counts as a success.
				if(SPListTemplateType.Survey.ToString() == m_viewList.BaseTemplate.ToString())
				{
					iRetVal		= 0;
					return iRetVal;
				}
				
				try
				{
					// m_views is shared with checkAndDeleteViewIfNeeded and the creation steps
					// below, so it must be set before either runs.
					m_views											= m_viewList.Views;
				}
				catch(Exception exSP)
				{
					errExceptionMsg									    = exSP.Message;
					iRetVal												= 1;
					return iRetVal;
				}

				// Ensure list type of src & dst is same

				string												sParentListType = (string)htMetaData["ParentListType"];
				// A negative result from getListTemplateType leaves that method's own message in
				// errExceptionMsg.
				if(getListTemplateType(ref errExceptionMsg, sParentListType) < 0)
				{
					iRetVal											= -1;
					return iRetVal;
				}
				// The saved parent list type must match the destination list's template and base
				// type, or the view is refused.
				if(AreSrcAndDstListsOfSameType(sParentListType, m_viewList.BaseTemplate.ToString(), m_viewList.BaseType.ToString())==false)
				{
					errExceptionMsg										= String.Format("Cannot restore View from List type '{0}' to '{1}'.", sParentListType, m_viewList.BaseTemplate.ToString());
					iRetVal												= -1;
					return iRetVal;
				}

				string													sViewTitle = (string)htMetaData["Title"];
				if(sViewTitle == null)
				{
					errExceptionMsg								        = string.Format("Error getting the 'Title' property for the view '{0}'.", sViewName);
	                iRetVal												= -1; 
	                return iRetVal;
				}			
				// The title is HTML-decoded before any comparison, so an encoded "RssView" still
				// matches below.
				sViewTitle											    = SPEncode.HtmlDecode(sViewTitle);			
				// RSS views and ordinary lists go through checkAndDeleteViewIfNeeded, with true
				// marking the RSS case. On template 432 "All Items" is skipped, an existing "KPI
				// List" is deleted so it can be recreated, and any other title keeps iRetVal 0 and
				// is created.
				if(sViewTitle.ToLower() == "rssview")
					iRetVal												= checkAndDeleteViewIfNeeded(ref errExceptionMsg, htMetaData, sViewName, true);			
				else if(m_viewList.BaseTemplate.ToString() == "432")
				{
					if(sViewTitle.ToLower() == "all items")
					{
						iRetVal										= 0;
						return iRetVal;
					}
					else if(sViewTitle.ToLower() == "kpi list")
					{
						foreach(SPView view in m_views)
						{
							// Only the first matching view is deleted; the break stops the loop
							// from going on over the collection it has just changed.
							if(view.Title.ToLower() == "kpi list")
							{
								m_views.Delete(view.ID);
								break;
							}
						}
						iRetVal												= 0;
					}
				}
				else
				{
					iRetVal											    = checkAndDeleteViewIfNeeded(ref errExceptionMsg, htMetaData, sViewName, false);
				}
				// On this path no view is created: only the default flag and the parent list's
				// quick-launch setting are written.
				if(iRetVal == 1)
				{
					// Dont Create new view in dst. Set properties of existing view
					int iExistingVersion								= 2;
					string sExistingVersion								= (string)htMetaData["SPVersion"];
					if(sExistingVersion != null)
					{
						iExistingVersion								= Convert.ToInt32(sExistingVersion);
					}

					if(GetSPVersion() == iExistingVersion)
					{
						string sDefault									= (string)htMetaData["DefaultView"];
						if(sDefault != null)
						{
							if(sDefault == "True")
							{
								m_viewList.Views[sViewTitle].DefaultView	= true;
							}
						}
					}

					// Set ParentList().OnQuickLaunch												
					m_viewList.OnQuickLaunch						    = Convert.ToBoolean(htMetaData["ParentList_OnQuickLaunch"]);				
					m_viewList.Update();
							
					iRetVal												= 1;
					return iRetVal;
				}
				else if (iRetVal == -1)
				{
					iRetVal												= -1;
					return iRetVal;
				}
				// Dont Exist

				uint ulRowLimit											= 100;
				string sRowLimit										= (string)htMetaData["RowLimit"];
				if(sRowLimit != null)
				{
					ulRowLimit											= Convert.ToUInt32(sRowLimit);
				}

				bool bPaged												= false;
				string sPaged											= (string)htMetaData["Paged"];
				if(sPaged != null)
				{
					if(sPaged == "True")
					{
						bPaged											= true;
					}
				}

				int iVersion											= 2;
				string sVersion										    = (string)htMetaData["SPVersion"];
				if(sVersion != null)
				{
					iVersion										    = Convert.ToInt32(sVersion);
				}

				bool bDefault											= false;
				if(GetSPVersion() == iVersion)
				{
					string sDefault										= (string)htMetaData["DefaultView"];
					if(sDefault != null)
					{
						if(sDefault == "True")
						{
							bDefault									= true;
						}
					}
				}

				bool bPersonal											= false;
				string sPersonal										= (string)htMetaData["PersonalView"];
				if(sPersonal != null)
				{
					if(sPersonal == "True")
					{
						bPersonal										= true;
					}
				}

				string sViewType										= (string)htMetaData["Type"];
				if(sViewType == null)
				{
					errExceptionMsg										= string.Format("Error getting the 'Type' property for the view '{0}'.", sViewName);
					iRetVal												= -1; 
					return iRetVal;
				}
				// A result of -1 from GetViewType means no typed view is attempted; the untyped
				// Add below is used instead.
				SPViewCollection.SPViewType iViewType					= GetViewType(sViewType);

				// Convert.ToInt32 of a missing count (null string) gives 0, so the view is created
				// with no fields.
				int iTotalViewFields									= Convert.ToInt32((string)htMetaData["TotalViewFields"]);
				string sViewFieldsKey									= "";
				string sViewFieldsValue									= "";
				string sViewFieldsName									= "";
				// The keys are ViewField_0 to ViewField_{n-1}. Each value is looked up in
				// m_htFieldInternalNames as "value:listID". For "Title" on list G the key is
				// "Title:G". The mapped name is used when found, otherwise the saved value; HR
				// interview fields are skipped.
				for(int j = 0; j < iTotalViewFields; j++)
				{
					// Get ViewField
					sViewFieldsKey										= string.Format("ViewField_{0}", j);
					sViewFieldsValue									= (string)htMetaData[sViewFieldsKey];
					if(sViewFieldsValue.ToLower() == "hrrecruitinterview")
						continue;
					sViewFieldsName										= sViewFieldsValue + ":" + m_viewList.ID.ToString();
					sViewFieldsName										= (string)m_htFieldInternalNames[sViewFieldsName];
					if(sViewFieldsValue != null)
					{
						if(sViewFieldsName != null)
							scViewFields.Add(sViewFieldsName);
						else
							scViewFields.Add(sViewFieldsValue);
					}
				}

				string sViewScope										= (string)htMetaData["ViewScope"];			

				string sRowLimitExceeded								= "";
				
				// These four blocks sit before the creation step in the file and must be read in
				// this order: row-limit-exceeded, aggregations, formats, where. Reading out of
				// order would misalign every later length prefix. A zero length leaves the string
				// empty and the buffer null.
				fs.Read(lenArrForViewRowLimitExceeded, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewRowLimitExceeded, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewRowLimitExceeded				    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewRowLimitExceeded, 0, (int) uiLenForXMLData);
					
					sRowLimitExceeded							    = Encoding.Unicode.GetString(strArrForViewRowLimitExceeded, 0, strArrForViewRowLimitExceeded.Length);
				}
				string sAggregations									= "";
		
				fs.Read(lenArrForViewAggregations, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewAggregations, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewAggregations					    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewAggregations, 0, (int) uiLenForXMLData);
					
					sAggregations								    = Encoding.Unicode.GetString(strArrForViewAggregations, 0, strArrForViewAggregations.Length);
				}
				string sFormats											= "";
		
				fs.Read(lenArrForViewFormats, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewFormats, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewFormats						    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewFormats, 0, (int) uiLenForXMLData);
					
					sFormats									    = Encoding.Unicode.GetString(strArrForViewFormats, 0, strArrForViewFormats.Length);
				}

				string sWhere											= "";
		
				fs.Read(lenArrForViewWhere, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewWhere, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewWhere							    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewWhere, 0, (int) uiLenForXMLData);
					
					sWhere										    = Encoding.Unicode.GetString(strArrForViewWhere, 0, strArrForViewWhere.Length);
				}

				SPView oView											= null;
				// The typed Add is tried first. If it throws, for example for a calendar view, the
				// type is set to -1 so the untyped overload below runs; that overload takes no
				// paging flag.
				if((int)iViewType != -1)
				{
					try
					{
						oView											= m_views.Add(sViewTitle, scViewFields, sWhere, ulRowLimit, bPaged, bDefault, iViewType, bPersonal);
					}
					catch(Exception)
					{
						// Throws an error like 'View does not exist' when creating a calendar view
						iViewType										= (SPViewCollection.SPViewType)(-1);
					}
				}
				if((int)iViewType == -1)
				{
					try
					{
						oView											= m_views.Add(sViewTitle, scViewFields, sWhere, ulRowLimit, bDefault, bPersonal);
					}
					catch(Exception exInner)
					{
						errExceptionMsg									= exInner.Message;
						iRetVal											= -1;
						return iRetVal;
					}
				}
				
				// Quick launch is stored on the parent list, so it is written and updated there
				// rather than on the view.
				oView.ParentList.OnQuickLaunch							= Convert.ToBoolean(htMetaData["ParentList_OnQuickLaunch"]);
				oView.ParentList.Update();
				
				if(sViewTitle.ToLower() == "rssview")
				{
					RestoreRssViewProperties(ref spWeb, htMetaData, ref errExceptionMsg);
				}
				

				// The remaining blocks follow in file order: body, header, footer, empty, then
				// toolbar.
				string sViewBody										= "";
		
				fs.Read(lenArrForViewBody, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewBody, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewBody							    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewBody, 0, (int) uiLenForXMLData);
					
					sViewBody									    = Encoding.Unicode.GetString(strArrForViewBody, 0, strArrForViewBody.Length);
				}
				
				string sViewHeader										= "";
		
				fs.Read(lenArrForViewHeader, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewHeader, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewHeader							    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewHeader, 0, (int) uiLenForXMLData);
					
					sViewHeader									    = Encoding.Unicode.GetString(strArrForViewHeader, 0, strArrForViewHeader.Length);
				}

				string sViewFooter										= "";
		
				fs.Read(lenArrForViewFooter, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewFooter, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewFooter							    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewFooter, 0, (int) uiLenForXMLData);
					
					sViewFooter									    = Encoding.Unicode.GetString(strArrForViewFooter, 0, strArrForViewFooter.Length);
				}	

				string sViewEmpty										= "";
		
				fs.Read(lenArrForViewEmpty, 0, 4);
				uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewEmpty, 0);
				if(uiLenForXMLData != 0)
				{
					strArrForViewEmpty							    = new byte[uiLenForXMLData];
					fs.Read(strArrForViewEmpty, 0, (int) uiLenForXMLData);
					
					sViewEmpty									    = Encoding.Unicode.GetString(strArrForViewEmpty, 0, strArrForViewEmpty.Length);
				}	

				string sViewToolbar										= "";
				// The toolbar block is read only when m_bRestoreViewToolbar is set. Being the last
				// block, leaving it unread does not shift the reads before it.
				if (m_bRestoreViewToolbar) 
				{
					fs.Read(lenArrForViewToolbar, 0, 4);
					uiLenForXMLData										= BitConverter.ToUInt32(lenArrForViewToolbar, 0);
					if(uiLenForXMLData != 0)
					{
						strArrForViewToolbar							= new byte[uiLenForXMLData];
						fs.Read(strArrForViewToolbar, 0, (int) uiLenForXMLData);
						
						sViewToolbar									= Encoding.Unicode.GetString(strArrForViewToolbar, 0, strArrForViewToolbar.Length);
					}	
				}

				bool bHidden											= false;
				// As with quick launch, a missing Hidden key converts to false.
				bHidden												    = Convert.ToBoolean(htMetaData["Hidden"]);
				oView.Hidden											= bHidden;
			

				// Restore special aggregation properties
				if(strArrForViewAggregations != null)
				{
					try
					{
						oView.Aggregations								= sAggregations;

						string sAggregationsStatus						= "";
						sAggregationsStatus								= (string)htMetaData["AggregationsStatus"];
						if(sAggregationsStatus != null)
						{
							try
							{
								oView.AggregationsStatus				= sAggregationsStatus;
							}
							catch(Exception exSetStatus)
							{
								string sErrMsg							= "";
								sErrMsg									+= string.Format("Error restoring view '{0}'s' aggregation status to '{1}' .\n\n", sViewName, sAggregationsStatus);
								errExceptionMsg							= sErrMsg + exSetStatus.Message;
								iRetVal									= -1;
								return iRetVal;
							}
						}

					}
					catch(Exception)
					{
					}
				}
				// Each remaining property is set under its own try, so a value SharePoint rejects
				// is skipped without stopping the others.
				if(strArrForViewFormats != null)
				{
					try
					{
						oView.Formats									= sFormats;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewRowLimitExceeded != null)
				{
					try
					{
						oView.RowLimitExceeded							= sRowLimitExceeded;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewBody != null)
				{
					try
					{
						oView.ViewBody									= sViewBody;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewHeader != null)
				{
					try
					{
						oView.ViewHeader								= sViewHeader;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewFooter != null)
				{
					try
					{
						oView.ViewFooter								= sViewFooter;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewEmpty != null)
				{
					try
					{
						oView.ViewEmpty									= sViewEmpty;
					}
					catch(Exception)
					{
					}
				}
				if(strArrForViewToolbar != null)
				{
					try
					{
						oView.Toolbar										= sViewToolbar;
					}
					catch(Exception)
					{
					}
				}
				// The saved scope is matched against the enum names; an unrecognised value leaves
				// the scope the view was created with.
				if(sViewScope != null)
				{
					try
					{
						//change the scope to the new E25.0 scopes
						if (sViewScope == Convert.ToString(SPViewScope.FilesOnly))
							oView.Scope = SPViewScope.FilesOnly;
						else if (sViewScope == Convert.ToString(SPViewScope.Recursive))
							oView.Scope = SPViewScope.Recursive;
						else if (sViewScope == Convert.ToString(SPViewScope.RecursiveAll))
							oView.Scope = SPViewScope.RecursiveAll;
					}
					catch{}
				}

				// Update commits every property assigned to oView since it was created; nothing
				// above it is saved until this call.
				oView.Update();

				iRetVal													= 0;
			}
			catch(Exception exSPView)
			{
				string sErrMsg											= "";
				sErrMsg													+= string.Format("Error restoring view '{0}' to List {1}'.\n\n", sViewName, sListName);
				// ToString keeps the exception type and stack trace in the message, not only its
				// text.
				errExceptionMsg											= sErrMsg + exSPView.ToString();
				iRetVal													= -1;
			}
			finally
			{
				// Delete all the htable's
				scViewFields.Clear();
				htMetaData.Clear();

				// Dispose off byte arrays
				lenArr													= null;
				strArr													= null;
				lenArrForViewRowLimitExceeded							= null;
				strArrForViewRowLimitExceeded							= null;
				lenArrForViewAggregations								= null;
				strArrForViewAggregations								= null;
				lenArrForViewFormats									= null;
				strArrForViewFormats									= null;
				lenArrForViewWhere										= null;
				strArrForViewWhere										= null;
				lenArrForViewBody										= null;
				strArrForViewBody										= null;
				lenArrForViewHeader										= null;
				strArrForViewHeader										= null;
				lenArrForViewFooter										= null;
				strArrForViewFooter										= null;
				lenArrForViewEmpty										= null;
				strArrForViewEmpty										= null;
				lenArrForViewToolbar									= null;
				strArrForViewToolbar									= null;		

				fs.Close();

				// Releases the site opened for the standard template gallery, and the web opened from it.
				if(RemoteSite != null)
				{
					RemoteSite.Dispose();
				}
			}
			return iRetVal;
		}
		#endregion
	/// **************** New methods created after integrating the Events

		#region Set Regional Settings
		protected virtual void SetRegionalSettings(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref SPWeb web)
		{
			// Each setting is applied only when its key is present. Locale is read as a culture
			// number, so "1033" builds CultureInfo(1033). Collation, AdjustHijriDays and
			// CalendarType are parsed as 16-bit integers, and TimeZone as an unsigned 16-bit ID,
			// so an out-of-range value throws.
			try
			{
				string													sTemp = (string)htCachedMetaData["Locale"];
				if(sTemp != null)
				{
					web.Locale											= new CultureInfo(Convert.ToInt32(sTemp));
				}
				sTemp													= (string)htCachedMetaData["Collation"];
				if(sTemp != null)
				{
					web.RegionalSettings.Collation						= Convert.ToInt16(sTemp);
				}
				sTemp													= (string)htCachedMetaData["TimeZone"];
				if(sTemp != null)
				{
					web.RegionalSettings.TimeZone.ID					= Convert.ToUInt16(sTemp);
				}
				sTemp													= (string)htCachedMetaData["Time24"];
				if(sTemp != null)
				{
					// Only the exact string "True" turns 24-hour time on; any other present value
					// turns it off.
					if(sTemp == "True")
					{
						web.RegionalSettings.Time24						= true;
					}
					else
					{
						web.RegionalSettings.Time24						= false;
					}
				}
				sTemp													= (string)htCachedMetaData["AdjustHijriDays"];
				if(sTemp != null)
				{
					web.RegionalSettings.AdjustHijriDays				= Convert.ToInt16(sTemp);
				}
				sTemp													= (string)htCachedMetaData["CalendarType"];
				if(sTemp != null)
				{
					web.RegionalSettings.CalendarType					= Convert.ToInt16(sTemp);
				}
			}
			catch(Exception exE25Regional)
			{
				// The error is both written to errExceptionMsg and rethrown, so the caller must
				// catch it. Settings already assigned before the failure stay on the web object.
				string													sErrMsg = "";
				sErrMsg													+= string.Format("Error Restoring V2 Regional Settings properties for Web.\n\n");
				errExceptionMsg											= sErrMsg + exE25Regional.ToString();
				throw exE25Regional;
			}

		}
		#endregion

		#region Restore Anonymous Properties

		protected virtual void RestoreAnonymousProperties(ref SPWeb web, ref Hashtable htCachedMetaData)
		{
			// Anonymous state is restored only on webs with their own permissions; inheriting webs
			// are left alone. Every failure, including reading HasUniquePerm, is swallowed and
			// nothing is returned to the caller.
			try
			{
				if(web.HasUniquePerm == false)
					return;
				
				try
				{
					string															sTemp = (string)htCachedMetaData["AnonymousState"];
					// A missing AnonymousState key converts to 0, which is cast to the enum and
					// assigned.
					web.AnonymousState												= (SPWeb.WebAnonymousState)(Convert.ToInt32(sTemp));
				}
				catch(Exception depE3)
				{
					// A failed assignment is logged at level 0 with the web URL and stack trace,
					// then the method returns quietly.
					EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), 
						"Failed to restore anonymous state for web [" + web.Url + "]. Error : " + depE3.Message + "\n" + depE3.StackTrace);
					return;
				}
			}
			catch(Exception)
			{
				return;
			}
		}

		protected virtual void RestoreAnonymousProperties(ref SPList list, ref Hashtable htCachedMetaData)
		{
			// A missing key or a mask of 0 leaves the list's current anonymous mask unchanged. A
			// non-numeric value or a rejected assignment is logged and not rethrown.
			try
			{
				string															sTemp = (string)htCachedMetaData["AnonymousPermissionMask"];
				if(sTemp != null)
				{
					int															iAnonMask = Convert.ToInt32(sTemp);
					if(iAnonMask != 0)
						list.AnonymousPermMask							= (SPRights)iAnonMask;
				}
			}
			catch(Exception exListAnon)
			{
				EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to restore anonymous permission for list [" + list.Title + "]. Error : " + exListAnon.Message + "\n" + exListAnon.StackTrace);
			}
		}
		#endregion

		/// **************** END new methods created after integrating the Events
	}
}
