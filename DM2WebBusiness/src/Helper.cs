using DM2ContentIndexingMsg;
using XmlManagedMsg;

namespace DM2WebBusiness
{
    // The web console's business layer (no part holds it): the members its callers use.
    public class Helper
    {
        /// <summary>Reads serialized compliance-director text; null when it does not parse.</summary>
        public static ComplianceDirector getCompDireObj(string compDirXml)
        {
            return XMLDecoder.ReadXml(compDirXml, new ComplianceDirector()) as ComplianceDirector;
        }
    }
}
