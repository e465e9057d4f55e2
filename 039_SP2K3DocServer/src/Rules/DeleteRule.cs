/*
 * Decides whether a SharePoint file, or one of its stored versions, matches configurable
 * conditions: age, size, version position, author, author's group and file extension.
 * FileInformation carries the SPFile, an optional SPFileVersion, the SPWeb and a versioning flag
 * into every rule's Evaluate. The age, size, owner and group rules read from the version when
 * versioning is on and a version is set, and from the file otherwise. LogicalANDRule and
 * LogicalORRule hold child rules added through AddRule and combine their results, so rule trees
 * can be nested. Each rule is configured through its constructor or setter before Evaluate is
 * called.
 */
using System;
using System.Collections;
using System.Data;

using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;

using SPDocInterface;

namespace Rules
{
    #region FileInformation

    [ComVisible(false)]
    class FileInformation : IFileInformation
    {
        private SPFile m_spFile;
        private SPWeb m_spWeb;
        private SPFileVersion m_spVersion;
        /// <summary>
        /// When true and m_spVersion is set, rules read the version's values instead of the file's;
        /// VersionRule returns false unless this is true.
        /// </summary>
        private bool m_bVersioning;
        /// <summary>
        /// Every constructor sets 2; OwnerOfGroupRule uses the value 2 to choose a web-scoped user
        /// lookup and a role check.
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

        public bool VersionEnabled
        {
            get { return m_bVersioning; }
            set { m_bVersioning = value; }
        }

        /// <summary>
        /// Describes the live file: versioning off, so rules read the file's own properties.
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
        /// Describes one stored version: versioning on, so rules read Created, Size and CreatedBy
        /// from that version.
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
        /// Flag without a version: rules still fall back to file properties, but VersionRule treats
        /// this as the file's current UIVersion.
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
        /// Leaves the web unset; IsValid stays false until SharepointFile is assigned.
        /// </summary>
        public FileInformation()
        {
            m_spFile = null;
            m_bVersioning = false;
            m_spVersion = null;
            m_iSharePointVersion = 2;
        }

        /// <summary>
        /// Only the file is required; web and version may be null here.
        /// </summary>
        public bool IsValid()
        {
            if (null == m_spFile)
                return false;

            return true;
        }
    }

    #endregion

    #region LogicalOperation 

    [ComVisible(false)]
    public class LogicalOperation : ILogicalOperation, IRule
    {
        /// <summary>
        /// Children are evaluated in the order they were added.
        /// </summary>
        protected ArrayList RulesCollection;

        public void AddRule(IRule rule)
        {
            RulesCollection.Add(rule);
        }

        public LogicalOperation()
        {
            RulesCollection = new ArrayList();
        }

        /// <summary>
        /// The base class ignores its children and matches every file; the AND and OR subclasses
        /// override this.
        /// </summary>
        public virtual bool Evaluate(IFileInformation infoFile)
        {
            return true;
        }

        public int GetCount()
        {
            return RulesCollection.Count;
        }

        public int Count
        {
            get { return RulesCollection.Count; }
        }
    }

    #endregion

    #region LogicalOperation -> OR

    [ComVisible(false)]
    public class LogicalORRule : LogicalOperation
    {
        public LogicalORRule()
        {
        }

        /// <summary>
        /// Stops at the first child that returns true. Null children are skipped but still counted,
        /// so [] gives true, [null] gives false, and [false, true] gives true at the second child.
        /// </summary>
        public override bool Evaluate(IFileInformation infoFile)
        {
            int nCounter = 0;

            // An invalid file fails even when there are no children.
            if (!infoFile.IsValid())
                return false;

            IEnumerator ie = RulesCollection.GetEnumerator();
            if (null == ie)
                return true;

            while (ie.MoveNext())
            {
                IRule rule = (IRule)ie.Current;
                if (null != rule)
                {
                    if (rule.Evaluate(infoFile))
                        return true;
                }
                nCounter++;
            }

            // An OR with no children matches, so an empty group does not block an enclosing rule.
            if (0 == nCounter)
                return true;

            return false;
        }
    }

    #endregion

    #region LogicalOperation -> AND

    [ComVisible(false)]
    public class LogicalANDRule : LogicalOperation
    {
        public LogicalANDRule()
        {
        }

        /// <summary>
        /// Stops at the first child that returns false; with no children, every valid file matches.
        /// </summary>
        public override bool Evaluate(IFileInformation infoFile)
        {
            if (!infoFile.IsValid())
                return false;

            IEnumerator ie = RulesCollection.GetEnumerator();
            if (null == ie)
                return true;

            while (ie.MoveNext())
            {
                IRule rule = (IRule)ie.Current;
                if (!rule.Evaluate(infoFile))
                    return false;
            }
            return true;
        }
    }

    #endregion

    #region Rule -> Age

    [ComVisible(false)]
    public class AgeRule : IRule
    {
        /// <summary>
        /// Stays zero when the default constructor is used and SetAge is not called, so any file
        /// older than now matches.
        /// </summary>
        private TimeSpan nMaxAge;

        public AgeRule()
        {
        }

        public AgeRule(uint nDays)
        {
            nMaxAge = TimeSpan.FromDays(nDays);
        }

        public void SetAge(Int32 nHowManyDaysOld)
        {
            nMaxAge = TimeSpan.FromDays(nHowManyDaysOld);
        }

        /// <summary>
        /// Matches when the elapsed time strictly exceeds the maximum. For example, with 30 days
        /// set, a file modified 31 days ago gives 31 &gt; 30 and returns true.
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            DateTime dateNow = DateTime.Now;


            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;
            DateTime fileModified;
            // A version's Created time stands in for the modification time of that version.
            if (infoFile.VersionEnabled && null != infoFile.SharepointFileVersion)
                fileModified = infoFile.SharepointFileVersion.Created;
            else fileModified = infoFile.SharepointFile.TimeLastModified;


            TimeSpan timeDifference = new TimeSpan(dateNow.Ticks - fileModified.Ticks);

            if (TimeSpan.Compare(timeDifference, nMaxAge) > 0)
                return true;

            return false;
        }
    }

    #endregion

    #region Rule -> Size

    [ComVisible(false)]
    public class SizeRule : IRule
    {
        /// <summary>
        /// Only GreaterThan is tested by name; any other operator value selects the less-than
        /// comparison.
        /// </summary>
        private RuleOperator m_bCheckFor;
        /// <summary>
        /// Kept in bytes: the caller's value is multiplied by 1024, so SizeRule(100) stores 102400.
        /// </summary>
        private long m_nSize;

        public SizeRule()
        {
            m_nSize = 0;
            m_bCheckFor = RuleOperator.GreaterThan;
        }

        public SizeRule(long nSize)
        {
            m_bCheckFor = RuleOperator.GreaterThan;
            m_nSize = nSize * 1024;
        }

        public void SetSize(long nMaxSize)
        {
            m_nSize = nMaxSize * 1024;
        }

        public void SetOperator(RuleOperator enumOperator)
        {
            m_bCheckFor = enumOperator;
        }

        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            Int64 nFileSize = 0;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;
            if (infoFile.VersionEnabled && null != infoFile.SharepointFileVersion)
                nFileSize = infoFile.SharepointFileVersion.Size;
            else nFileSize = infoFile.SharepointFile.Length;

            // Both comparisons are strict. With a limit of 100 (102400 bytes), a file of exactly
            // 102400 bytes matches neither operator.
            if (m_bCheckFor == RuleOperator.GreaterThan)
            {
                if (nFileSize > m_nSize)
                    return true;
            }
            else
            {
                if (nFileSize < m_nSize)
                    return true;
            }

            return false;
        }
    }

    #endregion

    #region Rule -> Version

    [ComVisible(false)]
    public class VersionRule : IRule
    {
        /// <summary>
        /// How many of the newest versions, counting the live one, are retained; defaults to 1.
        /// </summary>
        private UInt32 m_nNoOfVersionToKeep;
        public VersionRule()
        {
            m_nNoOfVersionToKeep = 1;
        }
        public VersionRule(UInt32 nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }

        public void SetNoOfVersionKeep(UInt32 nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }

        /// <summary>
        /// Matches when the examined version lies outside the newest N. For example, with stored
        /// IDs 512 and 1024, UIVersion 1536 and keep 1, the sorted list is [512, 1024, 1536] and
        /// its first two entries are scanned. Version 512 returns true; the live file (1536)
        /// returns false.
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;
            if (!infoFile.VersionEnabled)
                return false;

            SPFileVersionCollection versions = infoFile.SharepointFile.Versions;
            // Compares against the stored versions only. When the keep count exceeds their number,
            // nothing is eligible, and this check also keeps the loop bound at one or more.
            if (m_nNoOfVersionToKeep > versions.Count)
                return false;

            ArrayList arSortedVersions = new ArrayList();

            foreach (SPFileVersion version in versions)
                arSortedVersions.Add(version.ID);

            // The live version is added so that it occupies one of the kept slots.
            arSortedVersions.Add(infoFile.SharepointFile.UIVersion);

            // Sorts ascending, so the oldest IDs come first and the newest N are excluded by the
            // loop bound.
            arSortedVersions.Sort();

            int nCurrentVersion = 0;

            // Without a specific version, the file's own UIVersion is examined, and as the highest
            // entry it never falls inside the scanned range.
            if (null == infoFile.SharepointFileVersion)
                nCurrentVersion = Convert.ToInt32(infoFile.SharepointFile.UIVersion);
            else
                nCurrentVersion = Convert.ToInt32(infoFile.SharepointFileVersion.ID);

            int nVersionId = 0;
            for (int nVersion = 0; nVersion < arSortedVersions.Count - m_nNoOfVersionToKeep; nVersion++)
            {
                nVersionId = Convert.ToInt32(arSortedVersions[nVersion]);
                if (nVersionId == nCurrentVersion)
                    return true;
            }

            return false;
        }
    }

    #endregion

    #region Rule -> Owner

    [ComVisible(false)]
    public class OwnerRule : IRule
    {
        /// <summary>
        /// Compared case-insensitively with the author's login name.
        /// </summary>
        private string m_sOwner;

        public OwnerRule()
        {
        }

        public OwnerRule(string sOwner)
        {
            m_sOwner = sOwner;
        }

        public void SetOwner(string sOwner)
        {
            m_sOwner = sOwner;
        }

        /// <summary>
        /// Finds the author of the version or file and compares login names. Any exception during
        /// the lookup ends in false.
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;
            
            try
            {
                SPUser createdBy;
                if (infoFile.VersionEnabled && null != infoFile.SharepointFileVersion)
                    createdBy = infoFile.SharepointFileVersion.CreatedBy;
                else createdBy = infoFile.SharepointFile.Author;

                // Fallback for a missing author: the text before the first ';' in the "Created By"
                // field is parsed as a user ID, for example "12;..." gives 12, and is looked up in
                // the parent web's AllUsers. A value without ';' makes Substring throw, which is
                // caught.
                if (null == createdBy)
                {
                    //try to Created By field
                    String m_sCreatedBy = infoFile.SharepointFile.Item["Created By"].ToString();

                    int indexOfAt = m_sCreatedBy.IndexOf(';');
                    int nAuthorId = int.Parse(m_sCreatedBy.Substring(0,indexOfAt));

                    createdBy = infoFile.SharepointFile.ParentFolder.ParentWeb.AllUsers.GetByID(nAuthorId);
                }

                if (null == createdBy)
                    return false;

                String sLoginName = createdBy.LoginName;
                if (String.Compare(sLoginName, m_sOwner, true) == 0)
                    return true;
            }
            catch (System.Exception ex)
            {
                string message = ex.ToString();
            }

            // Reached on a name mismatch or after any caught exception.
            return false;
        }
    }


    #endregion

    #region Rule -> Owner of a specific group

    /// <summary>
    /// Evaluate document if the author of the document belongs to a certain group
    /// </summary>
    [ComVisible(false)]
    public class OwnerOfGroupRule : IRule
    {
        /// <summary>
        /// Compared case-insensitively with role names (version 2 only) and with group names.
        /// </summary>
        private string m_sGroup;

        public OwnerOfGroupRule()
        {
        }

        public OwnerOfGroupRule(string sGroup)
        {
            m_sGroup = sGroup;
        }

        public void SetGroup(string sGroup)
        {
            m_sGroup = sGroup;
        }

        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;

            try
            {
                SPUser createdBy;

                if (infoFile.VersionEnabled && null != infoFile.SharepointFileVersion)
                    createdBy = infoFile.SharepointFileVersion.CreatedBy;
                else
                    createdBy = infoFile.SharepointFile.Author;

                if (null == createdBy)
                {
                    //try to Created By field
                    string sCreatedBy = infoFile.SharepointFile.Item["Created By"].ToString();

                    int indexOfAt = sCreatedBy.IndexOf(';');
                    int nAuthorId = int.Parse(sCreatedBy.Substring(0, indexOfAt));

                    createdBy = infoFile.SharepointFile.ParentFolder.ParentWeb.AllUsers.GetByID(nAuthorId);
                }

                if (null == createdBy)
                    return false;

                // For version 2, the author is re-fetched by ID from SharepointWeb's Users, so
                // roles reflect membership in that web. Other values, reachable only through the
                // setter, use the author object directly.
                SPUser user;
                if (infoFile.SharePointVersion == 2)
                    user = infoFile.SharepointWeb.Users.GetByID(createdBy.ID);
                else
                    user = createdBy;

                // Roles are checked only for version 2; a role named like m_sGroup counts as a
                // match.
                if (infoFile.SharePointVersion == 2)
                {
                    SPRoleCollection Roles = user.Roles;

                    foreach (SPRole grp in Roles)
                    {
                        string sGroupName = grp.Name;

                        if (String.Compare(sGroupName, m_sGroup, true) == 0)
                            return true;
                    }
                }


                // Group membership is checked for every SharePoint version, after any role check.
                SPGroupCollection groups = user.Groups;

                foreach (SPGroup group in groups)
                {
                    string sGroupName = group.Name;

                    if (String.Compare(sGroupName, m_sGroup, true) == 0)
                        return true;
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.ToString();
            }

            return false;
        }
    }


    #endregion

    #region Rule -> Type

    [ComVisible(false)]
    public class DocumentTypeRule : IRule
    {
        /// <summary>
        /// May be given with or without the leading dot; both forms are tried.
        /// </summary>
        private string m_sDocumentType;

        public DocumentTypeRule()
        {

        }

        public DocumentTypeRule(string sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        public void SetType(string sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        /// <summary>
        /// Takes the extension after the last dot and tries it with and without the dot.
        /// "report.DOCX" matches ".docx" or "docx"; "a.tar.gz" only matches ".gz" or "gz"; a name
        /// without a dot returns false.
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
                return false;

            if (!(infoFile_i is FileInformation))
                return false;

            FileInformation infoFile = (FileInformation)infoFile_i;

            string m_sFilename = infoFile.SharepointFile.Name;

            int nDocumentExtension = m_sFilename.LastIndexOf('.');
            if (0 > nDocumentExtension)
                return false;


            string sExtension = m_sFilename.Substring(nDocumentExtension);

            if (String.Compare(m_sDocumentType, sExtension, true) == 0)
                return true;

            sExtension = m_sFilename.Substring(nDocumentExtension + 1);

            if (String.Compare(m_sDocumentType, sExtension, true) == 0)
                return true;


            return false;

        }
    }

    #endregion
}
