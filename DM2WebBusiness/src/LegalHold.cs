using DM2ContentIndexingMsg;
using DM2WebDB;

namespace com.pelvevel.biz.legalhold
{
    // Legal-hold lookups of the console's business layer over 066's dmLegalHold.
    public class LegalHoldImpl
    {
        public bool isLegalHoldNameExist(string name)
        {
            return new dmLegalHold().Exists(name);
        }

        /// <summary>The hold's container (its GUID is the compliance policy id); null when none is found.</summary>
        public Container getLegalHold(string name, string userGuid)
        {
            string id = new dmLegalHold().getLegalHoldID(name, userGuid);
            if (string.IsNullOrEmpty(id))
                return null;
            Container c = new Container();
            c.containerGuid = id;
            c.containerName = name;
            c.containerType = DM2EntityType.DM2ContainerLegalHold;
            return c;
        }

        public bool PruneLegalHoldItemsToBackup(string compPolicyId, int jobId)
        {
            return dmLegalHoldItemsToBackup.instance().PruneLegalHoldItemsToBackup(compPolicyId, jobId);
        }
    }
}
