/*
 * Holds one metadata property as a name, a value and a type code string, and derives from that
 * code whether the property is read-only.
 */
namespace SPDirectDip
{
    using System;

    public class MetaInfoPropertyInformation
    {
        private string m_sValue;
        private string m_sType;
        private string m_sName;

        public MetaInfoPropertyInformation(string sName, string sValue, string sType)
        {
            this.m_sName = sName;
            this.m_sValue = sValue;
            this.m_sType = sType;
        }

        public string Value
        {
            get
            {
                return this.m_sValue;
            }
            set
            {
                this.m_sValue = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_sName;
            }
            set
            {
                this.m_sName = value;
            }
        }

        public string Type
        {
            get
            {
                return this.m_sType;
            }
            set
            {
                this.m_sType = value;
            }
        }

        /// <summary>
        /// Valid means exactly two characters. A null type throws NullReferenceException when
        /// Length is read.
        /// </summary>
        public bool ValidateType()
        {
            if (this.m_sType.Length != 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the code is invalid or its second character is R or X. For example,
        /// "CR" and "A" are read-only, but "CW" is not.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                if (!this.ValidateType())
                {
                    return true;
                }
                // Index 1 is in range here because ValidateType has already confirmed a length of
                // 2.
                if (this.m_sType[1] == 'R')
                {
                    return true;
                }
                if (this.m_sType[1] == 'X')
                {
                    return true;
                }
                return false;
            }
        }
    }
}
