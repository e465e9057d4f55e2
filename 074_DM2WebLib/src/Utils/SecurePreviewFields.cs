/*
 * Collects the ids needed to check a secure preview and reports whether enough of them are set.
 */
namespace DM2WebLib.Utils
{
    public class SecurePreviewFields
    {
        public int userId = 0;
        public int commCellId = 0;
        public int clientId = 0;
        public int appTypeId = 0;
        public int instanceId = 0;
        public int backupSetId = 0;
        public int subClientId = 0;

        public bool HasSufficientValues()
        {
            // User, CommCell and client must be non-zero, and the backup set or subclient must be
            // positive. For example, backupSetId 0 with subClientId 7 passes, while both at 0
            // fails.
            if (userId == 0 || commCellId == 0 || clientId == 0 || (backupSetId <= 0 && subClientId <= 0))
            {
                LogUtil.getLogger().DebugLvl("SecurePreviewFields::HasSufficientValues", 4,
                        "Insufficient fields for ensuring secure preview. " +
                        "Userid=[{0}], commcellID=[{1}], clientid=[{2}], backupsetid=[{3}], subclientid=[{4}]",
                        userId, commCellId, clientId, backupSetId, subClientId);

                return false;
            }
            return true;
        }
    }
}
