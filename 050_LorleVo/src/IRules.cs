using System;
using System.Collections;

namespace LorleVo
{
    // Supported rule that can be applied for a file.
    // It facilitates the following rules:-
    // (1) AgeRule
    // (2) SizeRule
    // (3) Version

    /// <summary>
    /// Abstract LogicalOperation class, which contains a collection 
    /// </summary>
    public class LogicalOperation : ILogicalOperation, IRule
    {
        /// <summary>
        /// Base class for combining rules. Evaluate on the base class itself always returns true.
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
            get
            {
                return RulesCollection.Count;
            }
        }   
    }

    public class LogicalORRule : LogicalOperation
    {
        public LogicalORRule()
        {
        }

        public override bool Evaluate(IFileInformation infoFile)
        {
            if (!infoFile.IsValid())
            {
                return false;
            }

            // An OR with no rules, or with only null rules, returns true: every rule is counted in
            // i, even a null one, and i is still 0 only when the collection is empty.
            int i = 0;

            foreach (IRule fileRule in RulesCollection)
            {
                if (fileRule != null && fileRule.Evaluate(infoFile))
                {
                    return true;
                }
                i++;
            }

            // A non-empty collection in which no rule passes returns false.
            if (i == 0)
            {
                return true;
            }

            return false;
        }
    }


    public class LogicalANDRule : LogicalOperation
    {
        public LogicalANDRule()
        {
        }

        /// <summary>
        /// An AND with no rules returns true. A null rule in the collection throws
        /// NullReferenceException, unlike in the OR rule.
        /// </summary>
        public override bool Evaluate(IFileInformation infoFile)
        {
            if (!infoFile.IsValid())
            {
                return false;
            }

            foreach (IRule fileRule in RulesCollection)
            {
                if (!(fileRule.Evaluate(infoFile)))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// AgeRule class checks whether the age of the file is greater than the 
    /// specified rule
    /// </summary>
    public class AgeRule : IRule
    {
        /// <summary>
        /// The default constructor leaves the maximum age at zero, so any item created in the past
        /// qualifies.
        /// </summary>
        TimeSpan nMaxAge;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AgeRule()
        {
        }

        /// <summary>
        /// Constructor with a parameter which sets the rule.
        /// </summary>
        public AgeRule(uint nDays)
        {
            nMaxAge = TimeSpan.FromDays(nDays);
        }

        /// <summary>
        /// Sets the age in terms of number of days for the rule
        /// (overridden function)
        /// </summary>
        public void SetAge(uint nHowManyDaysOld)
        {
            nMaxAge = TimeSpan.FromDays(nHowManyDaysOld);
        }

        /// <summary>
        /// Evaluates the file object as per the rule
        /// </summary>
        /// <returns> true: if the rule qualifies</returns>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
            {
                return false;
            }

            DateTime currentTime = DateTime.Now;
            if (!(infoFile_i is FileInformation))
            {
                return false;
            }
            DateTime pLastModifiedTime;
            FileInformation fileInfo = (FileInformation)infoFile_i;

            // The age is taken from the creation time, not the modified time. Convert.ToDateTime
            // uses the current culture to parse, and throws on an empty value.
            pLastModifiedTime = Convert.ToDateTime(fileInfo.m_sItemTimeCreated).ToLocalTime();
            // compute the latest time
            TimeSpan fileAge = new TimeSpan(currentTime.Ticks - pLastModifiedTime.Ticks);
            // if file age is greater than max age then we succeedd on the rule
            if (TimeSpan.Compare(fileAge, nMaxAge) > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// SizeRule class checks whether the file size is gt/lt a specified size.
    /// this finally is used to put the item in the stubList.
    /// </summary>
    public class SizeRule : IRule
    {
        RuleOperator m_bCheckFor;
        long m_nSize;

        /// <summary>
        ///Default constructor.
        /// </summary>
        public SizeRule()
        {
            m_nSize = 0;
            m_bCheckFor = RuleOperator.GreaterThan;
        }

        /// <summary>
        /// Constructor with parameter which sets the size.This is in KB
        /// </summary>
        public SizeRule(long nSize)
        {
            m_bCheckFor = RuleOperator.GreaterThan;
            // The limit is given in KB and compared with the size in bytes: 10 gives 10240 bytes.
            m_nSize = nSize * 1024;
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        public void SetSize(long nMaxSize)
        {
            //The size is passed in KBs
            m_nSize = nMaxSize * 1024;
        }

        /// <summary>
        /// Sets whether the Size should be greater than or less than the given size
        /// </summary>
        public void SetOperator(RuleOperator enumOperator)
        {
            m_bCheckFor = enumOperator;
        }

        /// <summary>
        /// Evaluates the file object as per the rule
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
            {
                return false;
            }

            Int64 nSize = 0;
            if (!(infoFile_i is FileInformation))
            {
                return false;
            }
            FileInformation fileInfo = (FileInformation)infoFile_i;
            // get the file size information
            nSize = fileInfo.m_lItemSize;
            // seems to be in bytes. 
            // wierd it should be in KB. But the blobcacheref tab specifies size in bytes.Also the functions - such as create file
            // take size in byte.
            //  Hence in the following code we setSize(size * 1024)
            if (m_bCheckFor == RuleOperator.GreaterThan)
            {
               if (nSize > m_nSize)
               {
                   return true;
               }
            }
            else
            {
                // Any operator other than GreaterThan is treated as less-than.
                if (nSize < m_nSize)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Version class verifies whether the version count of file is greater than
    /// specified rule
    /// </summary>
    public class VersionRule : IRule
    {
        /// <summary>
        /// Passes when the major version is strictly greater than the number to keep: "3.2" with
        /// keep=2 passes, "2.0" does not.
        /// </summary>
        uint m_nNoOfVersionToKeep;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VersionRule()
        {
            m_nNoOfVersionToKeep = 1;
        }

        /// <summary>
        /// Constructor with a parameter which sets the rule.
        /// </summary>
        public VersionRule(uint nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }

        /// <summary>
        /// Sets the no of versions to keep.
        /// </summary>
        public void SetNoOfVersionKeep(uint nNoOfVersion)
        {
            m_nNoOfVersionToKeep = nNoOfVersion;
        }

        /// <summary>
        /// Evaluates the file object as per the rule
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
            {
                return false;
            }
            if (!(infoFile_i is FileInformation))
            {
                return false;
            }
            FileInformation fileInfo = (FileInformation)infoFile_i;
            // version strings look like "major.minor" - use the major part
            String sMajorVersion = fileInfo.m_sItemVersion == null ? null : fileInfo.m_sItemVersion.Split('.')[0];
            // Convert.ToUInt32(null) returns 0. A non-numeric major part throws, and the exception
            // leaves Evaluate.
            uint nVersion = Convert.ToUInt32(sMajorVersion);
            if (nVersion > m_nNoOfVersionToKeep)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// OwnerRule class verifies whether the Owner name is present in the 
    /// list of specified rule.
    /// </summary>
    public class OwnerRule : IRule
    {
        String m_sOwner;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OwnerRule()
        {

        }

        /// <summary>
        /// Constructor with a parameter which sets the rule.
        /// </summary>
        public OwnerRule(String sOwner)
        {
            m_sOwner = sOwner;
        }

        /// <summary>
        /// Function to set the Owner name to verify.
        /// </summary>
        public void SetOwner(String sOwner)
        {
            m_sOwner = sOwner;
        }

        /// <summary>
        /// Evaluates the file object as per the rule
        /// </summary>
        public bool Evaluate(IFileInformation infoFile_i)
        {
            if (!infoFile_i.IsValid())
            {
                return false;
            }
            if (!(infoFile_i is FileInformation))
            {
                return false;
            }
            FileInformation fileInfo = (FileInformation)infoFile_i;
            try
            {
                String author = fileInfo.m_sItemAuthor;                
                // Compares the author login with the owner without regard to case; when both are
                // null, they count as equal.
                if (String.Compare(author, m_sOwner, true) == 0)
                {
                    return true;
                }                
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return false;
        }
    }
}
