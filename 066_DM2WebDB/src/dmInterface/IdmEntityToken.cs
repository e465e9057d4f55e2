/*
 * Declares a single entity token list getter, extending IdmBase.
 */
#region


#endregion

namespace DM2WebDB.dmInterface
{
    public interface IdmEntityToken : IdmBase
    {
        #region Methods

        object getEntityTokenList();

        #endregion
    }
}
