/*
 * Defines rules that decide whether a SharePoint file, or one of its stored versions, matches a
 * condition: its age, size, position in the version history, owner, owner's group or file
 * extension. A FileInformation carries the file, an optional version, a versioning flag and the
 * web. Every leaf rule first returns false for invalid input or for input that is not a
 * FileInformation. LogicalANDRule and LogicalORRule hold child rules added through AddRule and
 * combine their results, so rules can be nested into a tree that is evaluated from the top.
 */
using System;
using SP2K3DocServer;
using System.Collections;
using Microsoft.SharePoint;

namespace Rules
{
    /// <summary>
    /// Summary description for FileInformation.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class FileInformation : SPDocInterface.IFileInformation
    {
        /// <summary>
        /// The rules read m_spVersion only when m_bVersioning is also true; otherwise they read the
        /// file itself. m_spWeb is read only by OwnerOfGroupRule.
        /// </summary>
        SPFile m_spFile;
        SPWeb m_spWeb;
        SPFileVersion m_spVersion;
        bool m_bVersioning;

        /// <summary>
        /// Every constructor sets this to 2. OwnerOfGroupRule uses that value to decide how it
        /// finds the user and whether it also checks roles.
        /// </summary>
        protected int m_iSharePointVersion;

        public SPFile SharepointFile
        {
            get { return m_spFile; }
            set { m_spFile = value; }
        }
        public int SharePointVersion
        {
            get { return m_iSharePointVersion; }
            set { m_iSharePointVersion = value; }
        }
        public SPWeb SharepointWeb
        {
            get { return m_spWeb; }
            set { m_spWeb = value; }
        }
        public SPFileVersion SharepointFileVersion
        {
            get { return m_spVersion; }
            set { m_spVersion = value; }
        }
        public Boolean VersionEnabled
        {
            get { return m_bVersioning; }
            set { m_bVersioning = value; }
        }

		/// <summary>
		/// Wraps the current file with versioning off, so the rules look only at the file's own
		/// time, size and author.
		/// </summary>
		public FileInformation(SPFile file, SPWeb web)
		{
            m_spFile = file;
            m_bVersioning = false;
            m_spVersion = null;
            m_spWeb = web;
            m_iSharePointVersion = 2;
		}

        /// <summary>
        /// Turns versioning on together with a specific version, so AgeRule, SizeRule and the owner
        /// rules read that version's Created, Size and CreatedBy instead of the file's values.
        /// </summary>
        public FileInformation(SPFile file, SPFileVersion version, SPWeb web)
		{
            m_spFile = file;
            m_bVersioning = true;
            m_spVersion = version;
            m_spWeb = web;
            m_iSharePointVersion = 2;
		}

        /// <summary>
        /// Sets the flag without a version, so most rules fall back to the file. VersionRule then
        /// compares the file's UIVersion against the history.
        /// </summary>
        public FileInformation(SPFile file, Boolean bVersioningEnabled, SPWeb web)
        {
            m_spFile = file;
            m_bVersioning = bVersioningEnabled;
            m_spVersion = null;
            m_spWeb = web;
            m_iSharePointVersion = 2;
        }

        /// <summary>
        /// m_spWeb keeps its default null, and IsValid stays false until SharepointFile is set.
        /// </summary>
        public FileInformation()
        {
            m_spFile = null;
            m_bVersioning = false;
            m_spVersion = null;
            m_iSharePointVersion = 2;
        }

        /// <summary>
        /// Only the file is checked; the version and web may still be null.
        /// </summary>
        public Boolean IsValid()
        {
            if (m_spFile == null)
                return false;
            else
                return true;
        }
	}


    [System.Runtime.InteropServices.ComVisible(false)]
    public class LogicalOperation : SPDocInterface.ILogicalOperation, SPDocInterface.IRule
    {
        /// <summary>
        /// Child rules are kept in the order they were added, and the subclasses evaluate them in
        /// that order.
        /// </summary>
        protected ArrayList RulesCollection;

        public void AddRule(SPDocInterface.IRule rule)
        {
            RulesCollection.Add(rule);
        }

        public LogicalOperation()
        {
            RulesCollection = new ArrayList();
        }

        /// <summary>
        /// The base evaluation ignores the children and always returns true.
        /// </summary>
        public virtual Boolean Evaluate(SPDocInterface.IFileInformation infoFile)
        {
            return true;
        }

        public int GetCount()
        {
            return RulesCollection.Count;
        }

        /// <summary>
        /// Returns the same value as GetCount.
        /// </summary>
        public int Count
        {
            get
            {
                return RulesCollection.Count;
            }
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]
    public class LogicalORRule : LogicalOperation
    {
        public LogicalORRule()
        {
        }

        /// <summary>
        /// Returns false for invalid input. Otherwise it returns true as soon as one child returns
        /// true, and later children are not evaluated. iIndex counts the children that did not
        /// match, null entries included, so an empty collection returns true and a non-empty one
        /// with no match returns false.
        /// </summary>
        public override Boolean Evaluate(SPDocInterface.IFileInformation infoFile)
        {
            if (infoFile.IsValid() == false)
               return false;

            int iIndex = 0;
            IEnumerator enumerator = RulesCollection.GetEnumerator();
            if (enumerator == null)
                return true;

            while (enumerator.MoveNext())
            {
                SPDocInterface.IRule rule = (SPDocInterface.IRule)enumerator.Current ;
                if (rule != null && rule.Evaluate(infoFile) == true)
                    return true;
                iIndex++;
            }

            if (iIndex == 0)
                return true;

            return false;
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]
    public class LogicalANDRule : LogicalOperation
    {

        public LogicalANDRule()
        {
        }

        /// <summary>
        /// Returns false at the first child that fails, and later children are not evaluated. An
        /// empty collection returns true.
        /// </summary>
        public override Boolean Evaluate(SPDocInterface.IFileInformation infoFile)
        {
            if (infoFile.IsValid() == false)
               return false;

            IEnumerator enumerator = RulesCollection.GetEnumerator();
            if (enumerator == null)
                return true;

            while (enumerator.MoveNext())
            {
                SPDocInterface.IRule rule = (SPDocInterface.IRule)enumerator.Current;
                if (rule.Evaluate(infoFile) == false)
                    return false;
            }

            return true;
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]
	public class AgeRule : SPDocInterface.IRule
    {
        /// <summary>
        /// The default constructor leaves this at zero, so any file modified before now matches.
        /// </summary>
        TimeSpan nMaxAge;

        public AgeRule() {}

        public AgeRule(UInt32 nDays)
        {
            // pre-defined time span
            nMaxAge = TimeSpan.FromDays(nDays) ;
        }

        public void SetAge(int nHowManyDaysOld)
        {
            nMaxAge = TimeSpan.FromDays(nHowManyDaysOld) ;
        }

        /// <summary>
        /// Uses the version's Created time when versioning is on and a version is set, else the
        /// file's TimeLastModified. It returns true only when the file is strictly older than
        /// nMaxAge. Example: with a maximum of 30 days, a file 31 days old gives true and one
        /// exactly 30 days old gives false.
        /// </summary>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
               return false;

            DateTime now = DateTime.Now;

            if (!(infoFile_i is FileInformation))
                return false;

            DateTime modifiedTime;

            FileInformation fileInfo = (FileInformation)infoFile_i;
            if (fileInfo.VersionEnabled == true && fileInfo.SharepointFileVersion != null)
            {
                modifiedTime = fileInfo.SharepointFileVersion.Created;
            }
            else
            {
                modifiedTime = fileInfo.SharepointFile.TimeLastModified;
            }

            // A modification time later than now gives a negative delta, which is never greater
            // than a non-negative maximum.
            TimeSpan delta = new TimeSpan(now.Ticks - modifiedTime.Ticks);
            //
            // if actual delta is greater than user defined max age, return true
            //
            if (TimeSpan.Compare(delta, nMaxAge) > 0)
                return true;
            else
                return false;
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SizeRule : SPDocInterface.IRule
    {
        RuleOperator m_bCheckFor;
        /// <summary>
        /// Stored in bytes; the constructor and SetSize take kilobytes and multiply by 1024.
        /// </summary>
        long m_nSize;

        public SizeRule()
        {
            m_nSize = 0;
            m_bCheckFor = RuleOperator.GreaterThan;
        }

        public SizeRule(long nSize)
        {
            m_bCheckFor = RuleOperator.GreaterThan;
            // Example: 10 becomes 10240 bytes.
            m_nSize = nSize * 1024;
        }

        public void SetSize(Int64 nMaxSize)
        {
            m_nSize = nMaxSize * 1024;
        }

        public void SetOperator(RuleOperator enumOperator)
        {
            m_bCheckFor = enumOperator;
        }
        /// <summary>
        /// Evaluate size rule.
        /// </summary>
        /// <param name="infoFile_i"></param>
        /// <returns> true if document size is greater (or less, depending on the operator) than indicated size, otherwise false</returns>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
                return false;

            long actualSize = 0;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation fileInfo = (FileInformation)infoFile_i;
            if (fileInfo.VersionEnabled == true && fileInfo.SharepointFileVersion != null)
            {
                // Reads the version's Size when versioning is on and a version is set, else the
                // file's Length.
                actualSize = fileInfo.SharepointFileVersion.Size;
            }
            else
            {
                actualSize = fileInfo.SharepointFile.Length;
            }

            
            // Any operator other than GreaterThan is treated as less-than. Equal sizes give false
            // in both modes; for example, a 10240-byte file against a 10240-byte limit never
            // matches.
            if (m_bCheckFor == RuleOperator.GreaterThan)
            {
                if (actualSize > m_nSize)
                {
                    return true;
                }
            }
            else
            {
                if (actualSize < m_nSize)
                {
                    return true;
                }
            }

            return false;
        }
    };


    [System.Runtime.InteropServices.ComVisible(false)]
    public class VersionRule : SPDocInterface.IRule
    {
        //
        //  Specifies the number of versions to keep.
        //
        uint    m_nNoOfVersionToKeep;

        public VersionRule()
        {
            // By default, the newest version is the only one kept.
            m_nNoOfVersionToKeep = 1;
        }

        public VersionRule(uint nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }

        public void SetNoOfVersionKeep(uint nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }
        
        
        /// <summary>
        /// Evaluate version rule.
        /// </summary>
        /// <param name="infoFile_i"></param>
        /// <returns>true if versions pass the rule, otherwise false</returns>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
                return false;

            if (!(infoFile_i is FileInformation))
               return false;

            FileInformation fileInformation = (FileInformation) infoFile_i;
            // The versioning flag must be on; otherwise the rule fails even if a version is
            // present.
            if (fileInformation.VersionEnabled != true)
                return false;

            SPFileVersionCollection versions = fileInformation.SharepointFile.Versions;
            // Asking to keep more than the stored past versions fails. This also keeps the
            // unsigned count minus keep in the loop below from wrapping, because the list has
            // Count+1 entries.
            if (m_nNoOfVersionToKeep > (ulong) versions.Count)
                return false;

            // Collects the IDs of all past versions plus the current UIVersion, then sorts them
            // from oldest to newest.
            ArrayList versionCollection = new ArrayList();
            foreach (SPFileVersion version in versions)
            {
                versionCollection.Add(version.ID);
            }
            versionCollection.Add(fileInformation.SharepointFile.UIVersion);

            versionCollection.Sort(); // ascending sort

            int iComparedValue = 0;
            // The value tested is the current UIVersion when no specific version is given, else
            // that version's ID.
            if (fileInformation.SharepointFileVersion == null)
                iComparedValue = Convert.ToInt32(fileInformation.SharepointFile.UIVersion);
            else
                iComparedValue = Convert.ToInt32(fileInformation.SharepointFileVersion.ID);

            int iVersion;
            // Only the oldest Count+1-keep entries are scanned, so the newest keep entries never
            // match. Example: past IDs 1, 2 and 3, current 4 and keep 2 give [1,2,3,4]; i runs 0
            // and 1, so the rule is true only for IDs 1 or 2.
            for (int i = 0; (UInt64)i < ((UInt64)versionCollection.Count - m_nNoOfVersionToKeep); i++)
            {
                iVersion = Convert.ToInt32(versionCollection[i]);
                if (iComparedValue == iVersion)
                    return true;
            }
            return false;
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]
    public class OwnerRule : SPDocInterface.IRule
    {
        /// <summary>
        /// Compared case-insensitively with the login name. The default constructor leaves it null,
        /// so no owner matches.
        /// </summary>
        String m_sOwner;

        public OwnerRule()
        {
        }

        public OwnerRule(String sOwner)
        {
            m_sOwner = sOwner;
        }

        public void SetOwner(String sOwner)
        {
            m_sOwner = sOwner;
        }

        /// <summary>
        /// Evaluate document's owner.
        /// </summary>
        /// <param name="infoFile_i"></param>
        /// <returns>true if owner is found, otherwise false</returns>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;
            try
            {
                SPUser user;

                 // The owner is the version's CreatedBy when versioning is on and a version is
                 // set, else the file's Author.
                 if (infoFile.VersionEnabled == true && infoFile.SharepointFileVersion != null)
                    user = infoFile.SharepointFileVersion.CreatedBy;
                 else
                    user = infoFile.SharepointFile.Author;
                                
                // Hack to get around the version "CreatedBy" bug in MOSS 2007
                if (user == null)
                {
                  // Get the author ID of the file's item
                  String sID = infoFile.SharepointFile.Item["Created By"].ToString();

                  //retrieve the UserID and lookup for that user in the web's users
                  Int32 iIndex = sID.IndexOf(';');
                  // The list item's Created By value is cut at its first ';' and parsed as a user
                  // ID, so 7;#Name gives 7. A value without ';' makes Substring throw, and the
                  // catch below turns that into false.
                  Int32 iId = Int32.Parse(sID.Substring(0, iIndex));
                  // Looks up the parsed ID among all users of the file's parent web.
                  user = infoFile.SharepointFile.ParentFolder.ParentWeb.AllUsers.GetByID(iId);
                }

                if (user == null)
                    return false;
                
                String sLoginName = user.LoginName;

                if (string.Compare(sLoginName, m_sOwner, true) == 0)
                    return true;
            }
            catch (Exception ex)
            {
                // Any exception during the lookup or comparison makes the rule return false.
                ex.ToString();
            }
            return false;
        }
    };


    [System.Runtime.InteropServices.ComVisible(false)]
    public class OwnerOfGroupRule : SPDocInterface.IRule
    {
        /// <summary>
        /// Compared case-insensitively with role names, when SharePointVersion is 2, and with group
        /// names.
        /// </summary>
        String m_sGroup;

        public OwnerOfGroupRule()
        {
        }

        public OwnerOfGroupRule(String sGroup)
        {
            m_sGroup = sGroup;
        }

        public void SetGroup(String sGroup)
        {
            m_sGroup = sGroup;
        }

        /// <summary>
        /// Fetch document's owner's group.
        /// </summary>
        /// <param name="infoFile_i"></param>
        /// <returns>true if its owner belong to one of the specified groups, otherwise false</returns>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
                return false;

            if (!(infoFile_i is FileInformation))
            return false;
            
            FileInformation infoFile = (FileInformation)infoFile_i;

            try
            {
                SPUser user;
                
                if (infoFile.VersionEnabled == true && infoFile.SharepointFileVersion != null)
                    user = infoFile.SharepointFileVersion.CreatedBy;
                else
                    user = infoFile.SharepointFile.Author;

                // Hack to get around the version "CreatedBy" bug in MOSS 2007
                if (user == null)
                {
                  String sID = infoFile.SharepointFile.Item["Created By"].ToString();

                  //retrieve the UserID and lookup for that user in the web's users
                  Int32 iIndex = sID.IndexOf(';');
                  Int32 iId = Int32.Parse(sID.Substring(0, iIndex));
                  user = infoFile.SharepointFile.ParentFolder.ParentWeb.AllUsers.GetByID(iId);
                }

                if (user == null)
                    return false;
                
                SPUser webUser;

                // When SharePointVersion is 2, the owner is looked up again by ID in
                // SharepointWeb.Users, so roles and groups come from that web. A null web throws
                // here, and the catch turns that into false.
                if (infoFile.SharePointVersion == 2)
                    webUser = infoFile.SharepointWeb.Users.GetByID(user.ID);
                else
                    webUser = user;

                // need to do this, for MOSS 2007
                if (infoFile.SharePointVersion == 2)
                {
                    // Role names are checked first, only for version 2.
                    SPRoleCollection roles = webUser.Roles;

                    foreach (SPRole role in roles)
                    {
                        String sRoleName = role.Name;
                        if (string.Compare(sRoleName, m_sGroup, true) == 0)
                            return true;
                    }
                }

                    // Group names are checked for every SharePointVersion value.
                    SPGroupCollection groups = webUser.Groups;

                    foreach (SPGroup group in groups)
                    {
                        String sGroupName = group.Name;
                        if (string.Compare(sGroupName, m_sGroup, true) == 0)
                            return true;
                    }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return false;
        }
    };

    [System.Runtime.InteropServices.ComVisible(false)]    
    public class DocumentTypeRule : SPDocInterface.IRule
    {
        /// <summary>
        /// The type may be given with or without a leading dot.
        /// </summary>
        String m_sDocumentType;

        public DocumentTypeRule()
        {
        }

        public DocumentTypeRule(String sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        public void SetType(String sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        /// <summary>
        /// Check its type.
        /// </summary>
        /// <param name="infoFile_i"></param>
        /// <returns>true if file type match specified type, otherwise false</returns>
        public Boolean Evaluate(SPDocInterface.IFileInformation infoFile_i)
        {
            if (infoFile_i.IsValid() == false)
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;

            String strUrl = infoFile.SharepointFile.Name;

            // LastIndexOf takes only the last extension, so a.tar.gz gives .gz. A name with no dot
            // never matches.
            int iIndex = strUrl.LastIndexOf('.');
            if (iIndex < 0)
                return false;
            String fileExt = strUrl.Substring(iIndex);

            // Tries the extension with its dot first, then without it. For example, Report.PDF
            // matches either .pdf or pdf.
            if (string.Compare(m_sDocumentType, fileExt, true) == 0)
                return true;

            fileExt = strUrl.Substring(iIndex + 1);
            if (string.Compare(m_sDocumentType, fileExt, true) == 0)
                return true;

            return false;
        }
    }; 

}
