// SPDocOfflineV3.cs : implementation file
//

using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using SPDocOfflineV2;
using SPDirectDipInterfaces;

using SPDirectDip;

namespace SPDocOfflineV3
{
	/// <summary>
	/// Extends the base offline document exporter, replacing its version number, its settings
	/// section name, its list filter and its folder listing.
	/// </summary>
	public class CSPDocOfflineV3 : SPDocOfflineV2.CSPDocOfflineV2
	{
		public CSPDocOfflineV3()
		{
			m_bUseOffline = true;
		}
		public override int GetSPVersion()
		{
			return 3;
		}

        protected override void GetSectionName(ref String sSection)
        {
            // The incoming value is ignored, and the fixed section name is always handed back
            // through the ref parameter.
            sSection = "CvSPInfo2007";
        }

		protected override bool FilterList(string sListTitle, CvSPListTemplateType listTemplate)
		{//特定のリストを除外する
		    // Only task lists and web page libraries return false; every other template, including
		    // any that is not named here, returns true.
		    switch (listTemplate)
            {
                case CvSPListTemplateType.Tasks:
                case CvSPListTemplateType.WebPageLibrary:
                    return false;
            }
            return true;
        }

		//指定ディレクトリ下の全ファイル・フォルダ情報を取得
		protected override int GetFilesInList(ref string errExceptionMsg, ref string filename, CvSPList parentList, string sFolderPathCombo)
		{
			// Either slash style splits the combined folder path.
			char[] folderPathSeparator = new char[] { '\\', '/' };
			ArrayList dirInfos = new ArrayList();
			string[] exFolderPath = sFolderPathCombo.Split(folderPathSeparator);
			CvSPFolder folderInfo = null;
			int nExFolderPathLength = 0;
			bool backupVersions = false;

			// The file is opened for appending in UTF-8, so repeated calls with the same file name
			// add to what earlier calls wrote.
			StreamWriter sw = new StreamWriter(filename, true, System.Text.Encoding.UTF8);

			// The writer is closed however the walk ends, so a failed fetch does not leave the output file open.
			try
			{
				// A result of -1 ends the call with -1 before any line has been written.
				nExFolderPathLength = GetListFolder(ref errExceptionMsg, parentList, GetFolderNameOrTitleFromPath(sFolderPathCombo, 101), ref folderInfo);
				if(nExFolderPathLength == -1)
				{
					sw.Close();
					return -1;
				}

				String code = "";
				// Version lines are produced only when the list has versioning turned on and the
				// backup-all flag is also set.
				backupVersions = parentList.IsEnabledVersioning()&&m_bBackupAllVersions;
				// For this template the walk goes through each direct subfolder of the resolved
				// folder. It emits a line for the subfolder itself and then lines for the items
				// inside it.
				if (ServerSideCode.SPDoclibSMT == (ServerSideCode)folderInfo.m_ParentList.m_nServerTemplate)
				{
					List<CvSPFolder> subFolders = null;
					if (!folderInfo.GetSubFolders(out subFolders))
						throw new Exception(folderInfo.GetError());

					code = "";
					if (null != subFolders)
					{
						foreach (CvSPFolder subFolder in subFolders)
						{
							// Each key is the trimmed leaf name, a colon and the row id, for
							// example "Docs:12".
							code = String.Format("{0}:{1}", subFolder.m_sLeafName.Trim(), subFolder.m_s_nDoclibRowId);
							// Each line is made of the key, a separator, the version, a separator
							// and a GUID. Here "-1" takes the version slot because folders carry
							// no version.
							String folderLine = String.Format("{0}{1}-1{2}{3}",
									code, m_sAsciiSepFileNameVersionString, m_sAsciiSepFileNameVersionString, subFolder.m_gFolderGuid.ToString());
							dirInfos.Add(folderLine);

							List<CvSPListItem> folderItems = null;
							if (!subFolder.GetListItems(out folderItems))
								throw new Exception(subFolder.GetError());

							if (null != folderItems)
							{
								foreach (CvSPListItem item in folderItems)
								{
									code = String.Format("{0}:{1}", item.m_sDisplayName, item.m_s_nDoclibRowId);
									if (backupVersions)
									{
										// Earlier versions come first, each with its own GUID,
										// followed by the current item with its UI version string.
										List<CvSPListItem> versions = item.GetVersions();
										if (null != versions)
										{
											foreach (CvSPListItem version in versions)
											{
												String info = String.Format("{0}{1}{2}{3}{4}",
													code, m_sAsciiSepFileNameVersionString, version.m_sUIVersionString, m_sAsciiSepFileNameVersionString, version.m_gItemGuid.ToString());
												dirInfos.Add(info);
											}
										}

										String info2 = String.Format("{0}{1}{2}{3}{4}",
												code, m_sAsciiSepFileNameVersionString, item.m_sUIVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid.ToString());
										dirInfos.Add(info2);
									}
									else
									{
										String info = String.Format("{0}{1}-1{2}{3}",
												code, m_sAsciiSepFileNameVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid.ToString());
										dirInfos.Add(info);
									}
								}
							}
						}
					}
				}
				else
				{
					List<CvSPListItem> listItems = null;
					if (!parentList.GetListItems(out listItems))
						throw new Exception(parentList.GetError());

					if (null != listItems)
					{
						foreach (CvSPListItem item in listItems)
						{
							// The key depends on the list template. Documents and pictures use the
							// directory plus the leaf name, links and forms use the leaf name
							// alone, and announcements use the display name.
							switch ((ServerSideCode)parentList.m_nServerTemplate)
							{
								case ServerSideCode.SPDocument:
								case ServerSideCode.SPPicture:
									code = item.m_sDirName + "/" + item.m_sLeafName;
									break;
								case ServerSideCode.SPLinks:
								case ServerSideCode.SPForm:
								case ServerSideCode.SPXmlForm:
								case ServerSideCode.SPHTMLForm:
									code = item.m_sLeafName;
									break;
								case ServerSideCode.SPAnnouncements:
									code = item.GetDisplayName();
									break;
								default:
								{
									// The parent path is cut at the last '/', so "a/b/c" becomes
									// "a/b". Items whose parent differs from the folder's
									// directory are skipped entirely, and an empty leaf name falls
									// back to the item GUID.
									String folderPath = item.m_sDirName.Substring(0, item.m_sDirName.LastIndexOf('/'));
									if (folderPath.CompareTo(folderInfo.m_sDirName) != 0)
										continue;
									code = item.m_sLeafName;
									if (code == null || code.Length == 0)
										code = item.m_gItemGuid.ToString();
									break;
								}
							}

							if (backupVersions)
							{
								List<CvSPListItem> versions = item.GetVersions();
								if (null != versions)
								{
									foreach (CvSPListItem version in versions)
									{
										String info = String.Format("{0}{1}{2}{3}{4}",
											code.Trim(), m_sAsciiSepFileNameVersionString, version.m_sUIVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid.ToString());
										dirInfos.Add(info);
									}
								}

								String info2 = String.Format("{0}{1}{2}{3}{4}",
										code.Trim(), m_sAsciiSepFileNameVersionString, item.m_sUIVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid.ToString());
								dirInfos.Add(info2);
							}
							else
							{
								String info = String.Format("{0}{1}-1{2}{3}",
										code.Trim(), m_sAsciiSepFileNameVersionString, m_sAsciiSepFileNameVersionString, item.m_gItemGuid.ToString());
								dirInfos.Add(info);
							}
						}
					}
				}

				// Lines are written only after the whole walk succeeds. If a fetch throws, this
				// call adds nothing to the file.
				foreach (object o in dirInfos)
				{
					//出力
					sw.WriteLine(o.ToString());
				}
				sw.Flush();
				sw.Close();
				// On success the collected lines are cleared and 0 is returned.
				dirInfos.Clear();
				return 0;
			}
			finally
			{
				sw.Close();
			}
		}
	}
}
