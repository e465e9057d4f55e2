/*
 * Implements file-matching predicates. Each rule class holds one criterion, set by its constructor
 * or setter, and its Evaluate method tests a file's metadata against that criterion. Evaluate
 * returns false for invalid input or for anything other than the concrete FileInformation. The
 * criteria are an editor name, a relative-URL extension, a minimum age since modification, a
 * creation cutoff and a case-insensitive URL regex. ILogicalOperation extends the rule interface
 * with AddRule and GetCount for grouping rules.
 */
using System;
using System.Data;

using CVSPUtilsNamespace;
using CVSPSQLWrapperNamespace;

using System.Xml.XPath;


namespace LorleVo
{
    #region Interfaces
    /// <summary>
    /// A predicate over file information; implementations return true when the file satisfies their
    /// criterion.
    /// </summary>
    public interface IRule
    {
        bool Evaluate(IFileInformation infoFile);
    };

    // defines some sort of arbitrary file information. 
    // FileInformation implements this interface.
    public interface IFileInformation
    {
        // indicates whether the file information wrapped 
        // represented by this interface is valid.
        bool IsValid();
    };

    #endregion


    #region Rule Types
    public class EditorRule : IRule
    {
        /// <summary>
        /// Compared case-insensitively with the file's editor; stays null until a constructor
        /// argument or SetEditor supplies it.
        /// </summary>
        private string m_sEditor = null;

        public EditorRule()
        {
        }

        public EditorRule(string sEditor)
        {
            m_sEditor = sEditor;
        }

        // Sets the editor that is used with Evaluate().
        public void SetEditor(string sEditor)
        {
            m_sEditor = sEditor;
        }

        public bool Evaluate(IFileInformation infoFile_i)
        {
            // IsValid is called before the type check, so a null argument throws here rather than
            // returning false.
            if (!infoFile_i.IsValid())
            {
                return false;
            }

            if (!(infoFile_i is FileInformation))
            {
                return false;
            }


            FileInformation infoFile = (FileInformation)infoFile_i;

            // Any exception while reading or comparing the editor falls through to the final false
            // return.
            try
            {
                string sEditor = infoFile.m_sItemEditor;
                // String.Compare treats two nulls as equal, so an unset editor matches a file
                // whose editor is also null.
                if (String.Compare(sEditor, m_sEditor, true) == 0)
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
    };

    public class DocumentTypeRule : IRule
    {
        private string m_sDocumentType = null;

        public DocumentTypeRule()
        {
        }
        public DocumentTypeRule(string sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        // Sets the document type used with Evaluate().
        public void SetType(string sDocumentType)
        {
            m_sDocumentType = sDocumentType;
        }

        /// <summary>
        /// Matches on the extension of the relative URL, taken as the text from its last dot
        /// onward.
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


            FileInformation infoFile = (FileInformation)infoFile_i;
            // inspect relurl for document type

            
            string sRelUrl = infoFile.m_sItemRelUrl;

            // LastIndexOf picks the final dot, so for "docs/report.v2.PDF" the index points at
            // ".PDF".
            int iIndex = sRelUrl.LastIndexOf('.');
            if (iIndex < 0)
            {
                // we were unable to locate a '.'. We can't figure out what document type this is.
                return false;
            }

            // Try targeting .<extension>
            string sDocTypeFromRelUrl = sRelUrl.Substring(iIndex);
            // The configured type may be given with or without the dot: ".pdf" matches on this
            // first try and "pdf" on the second. A null configured type compares unequal to both.
            if (String.Compare(m_sDocumentType, sDocTypeFromRelUrl, true) == 0)
            {
                return true;
            }
            else
            {
                // Try targeting <extension>
                sDocTypeFromRelUrl = sRelUrl.Substring(iIndex + 1);
                if (String.Compare(m_sDocumentType, sDocTypeFromRelUrl, true) == 0)
                {
                    return true;
                }
            }


            return false;
        }
    };

    public class ModifiedRule : IRule
    {
       
        /// <summary>
        /// Holds TimeSpan.Zero when the parameterless constructor is used, so any file modified in
        /// the past then evaluates true.
        /// </summary>
        private System.TimeSpan nMaxModified;
        public ModifiedRule()
        {
        }
        
        public ModifiedRule(uint nDays)
        {
            // Whole days only; for example, 30 gives a span of exactly 30 days.
            nMaxModified = System.TimeSpan.FromDays(System.Convert.ToDouble(nDays));
        }

        // Sets the minimum amount of time before the file can be considered
        // deletable
        public void SetModified(uint nHowManyDaysModified)
        {
            nMaxModified = System.TimeSpan.FromDays(System.Convert.ToDouble(nHowManyDaysModified));
        }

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

            System.DateTime timeCurrent = System.DateTime.Now;
            System.DateTime timeModified;

            FileInformation infoFile = (FileInformation)infoFile_i;

            // Convert.ToDateTime parses with the current culture. ToLocalTime treats an
            // unspecified-kind value as UTC and shifts it to local time.
            timeModified = System.Convert.ToDateTime(infoFile.m_sItemTimeModified).ToLocalTime();
            
            // With a 30-day maximum, a file modified 31 days ago gives a larger span and true. A
            // span of exactly 30 days, or a future timestamp giving a negative span, returns
            // false.
            System.TimeSpan spanTimeElapsed = new TimeSpan(timeCurrent.Ticks - timeModified.Ticks);
            
            // now we check whether the elapsed time is greater than the maximum.
            if (System.TimeSpan.Compare(spanTimeElapsed, nMaxModified) > 0)
            {
                // since they are greater than the max, we return true.
                return true;
            }
            else
            {
                return false;
            }

        }


    };

    public class TimeCreatedRule : IRule
    {

        /// <summary>
        /// The cutoff instant; it defaults to the moment the rule object is constructed.
        /// </summary>
        System.DateTime m_dTimeCreated = System.DateTime.Now;
        public TimeCreatedRule()
        {
        }

        public TimeCreatedRule(string sCreated)
        {
            // Parsed with the current culture; a null argument throws when ToString is called on
            // it.
            m_dTimeCreated = System.Convert.ToDateTime(sCreated.ToString());
        }

        // Sets the creation time used with Evaluate().
        public void SetType(string sCreated)
        {
            m_dTimeCreated = System.Convert.ToDateTime(sCreated.ToString());
        }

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

            FileInformation infoFile = (FileInformation)infoFile_i;


            // The following comparison is strict: a file created exactly at the cutoff does not
            // match, and only earlier creation times return true.
            System.DateTime dTimeCreatedFile = System.Convert.ToDateTime(infoFile.m_sItemTimeCreated).ToLocalTime();

            // now we check whether the file was created before the configured time.
            if (dTimeCreatedFile.CompareTo(m_dTimeCreated) < 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    };

    public class UrlPatternRule : IRule
    {
        string m_sUrlPattern = null;

        public UrlPatternRule()
        {
        }

        public UrlPatternRule(string sUrlPattern)
        {
            m_sUrlPattern = sUrlPattern;
        }

        // Sets the url pattern used with Evaluate().
        public void SetType(string sUrlPattern)
        {
            m_sUrlPattern = sUrlPattern;
        }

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

            FileInformation infoFile = (FileInformation)infoFile_i;

            // The pattern is compiled on every call, and a null pattern makes the Regex
            // constructor throw. IsMatch searches anywhere in the relative URL, so "^archive/"
            // matches "Archive/a.doc" through the anchor and IgnoreCase.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(m_sUrlPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            string sRelUrl = infoFile.m_sItemRelUrl;

            if (reg.IsMatch(sRelUrl))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    };

    #endregion






    #region OperationRules
    /// <summary>
    /// LessThan takes the value 1, numbered implicitly after GreaterThan.
    /// </summary>
    public enum RuleOperator
    {
        GreaterThan = 0,
        LessThan
    };

    /// <summary>
    /// A rule that also accepts further rules through AddRule, so rules can be grouped and
    /// evaluated as one.
    /// </summary>
    public interface ILogicalOperation : IRule
    {
        // add rules that are included in this operation.
        void AddRule(IRule rule);
        int  GetCount();
    };




    #endregion

    /// <summary>
    /// Gives the metadata fields explicit indexes from 0 through 7 in a fixed order.
    /// </summary>
    internal enum RALNEREXMetaData
    {
        ItemId      = 0,
        ItemVersion = 1,
        ItemRelUrl  = 2,
        TimeCreated = 3,
        TimeModified = 4,
        Size        = 5,
        Author      = 6,
        Editor      = 7,
    }
}
