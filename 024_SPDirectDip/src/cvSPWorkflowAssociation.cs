/*
 * Describes one workflow association and derives display data from its raw fields. The
 * parameterized constructor reads decimal digits of the configuration number to set the two
 * auto-start flags. It then maps the base template id to a fixed display name, using Three-state
 * for any id it does not list. Parsing failures are swallowed, which leaves the flags false.
 */
using System;
using System.Web;
using SPSQLConnection;


namespace SPDirectDip
{
    public class CvSPWorkflowAssociation
    {
        public string   m_sName;                //name of the workflow
        public string   m_sInternalName;
        public string   m_sDescription;
        public string   m_sBaseTemplateName;
        public string   m_sTaskTitle;
        public string   m_sHistoryTitle;
        public int      m_iConfiguration;
        /// <summary>
        /// This field is private and set only by the constructors; the shown code uses it only to
        /// pick m_sTemplateName.
        /// </summary>
        private Guid    m_gBaseTemplateId;
        public string   m_sTemplateName;        //Three-state
        //Flags
        public bool     m_bAllowAsynsManualStart;
        public bool     m_bAllowManual;
        public bool     m_bAutoStartCreate;
        public bool     m_bAutoStartChange;

        public CvSPWorkflowAssociation()
        {
            m_sName = "";
            m_sInternalName = "";
            m_sDescription = "";
            m_sBaseTemplateName = "";
            m_sTaskTitle = "";
            m_sHistoryTitle = "";
            m_iConfiguration = 0;
            m_gBaseTemplateId = Guid.Empty;
            m_sTemplateName = "";
            m_bAllowAsynsManualStart = false;
            m_bAllowManual = false;
            m_bAutoStartCreate = false;
            m_bAutoStartChange = false;
        }

        /// <summary>
        /// m_sBaseTemplateName and the two allow-manual flags are not assigned here, so they keep
        /// their field defaults of null and false.
        /// </summary>
        public CvSPWorkflowAssociation(string sName, string sInternalName, string sDescription, string sTaskTitle, string sHistoryTitle, int iConfiguration, Guid gBaseTemplateId)
        {
            m_sName = sName;
            m_sInternalName = sInternalName;
            m_sDescription = sDescription;
            m_sTaskTitle = sTaskTitle;
            m_sHistoryTitle = sHistoryTitle;
            m_iConfiguration = iConfiguration;
            m_gBaseTemplateId = gBaseTemplateId;

            try
            {
                string sConfiguration = iConfiguration.ToString();
                // Only four-character strings are decoded, which means 1000 to 9999 or -999 to
                // -100. Any other value leaves both auto-start flags false.
                if (sConfiguration.Length == 4)
                {
                    int nConfigurationLast = 0;
                    int nConfigurationFirst = 0;
                    // The loop visits index 3 and then index 2 only, so the first two characters
                    // are ignored. Index 3 is read first so that nConfigurationLast is set before
                    // the digit at index 2 picks which table applies.
                    for (int i = sConfiguration.Length - 1; i > 1; i--)
                    {
                        if (i == 3)
                        {
                            nConfigurationLast = Convert.ToInt32(sConfiguration.Substring(i, 1));
                        }
                        else
                        {
                            nConfigurationFirst = Convert.ToInt32(sConfiguration.Substring(i, 1));
                            // Worked example: 1015 has last digit 5 and digit 1 at index 2, so
                            // both flags are set, while 1013 sets only m_bAutoStartCreate. With
                            // any other digit at index 2, 1003 sets both flags and 1001 sets only
                            // the create flag.
                            if (nConfigurationFirst == 1)
                            {
                                if (nConfigurationLast == 3 || nConfigurationLast == 5)
                                    this.m_bAutoStartCreate = true;
                                if (nConfigurationLast == 4 || nConfigurationLast == 5)
                                    this.m_bAutoStartChange = true;
                            }
                            else
                            {
                                if (nConfigurationLast == 1 || nConfigurationLast == 3)
                                    this.m_bAutoStartCreate = true;
                                if (nConfigurationLast == 2 || nConfigurationLast == 3)
                                    this.m_bAutoStartChange = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // The ids are compared in turn. Any id not listed, including Guid.Empty from the
                // default constructor path, falls through to Three-state.
                if (m_gBaseTemplateId == new Guid("C6964BFF-BF8D-41AC-AD5E-B61EC111731C"))
                    m_sTemplateName = "Approval";
                else if (m_gBaseTemplateId == new Guid("46C389A4-6E18-476C-AA17-289B0C79FB8F"))
                    m_sTemplateName = "Collect Feedback";
                else if (m_gBaseTemplateId == new Guid("2F213931-3B93-4F81-B021-3022434A3114"))
                    m_sTemplateName = "Collect Signatures";
                else if (m_gBaseTemplateId == new Guid("DD19A800-37C1-43C0-816D-F8EB5F4A4145"))
                    m_sTemplateName = "Disposition Approval";
                else
                    m_sTemplateName = "Three-state";          
            }
            catch
            {
            }
        }	
    }
}
