/*
 * Two internal classes hold only public string fields, with no methods or validation; every field
 * starts as null until a caller assigns it.
 */
namespace GalvaVio.Core.Sharepoint2010Bridge
{
    #region Temporary Classes

    class TmpIndex
    {
        public string oldServerName = null;
        public string newServerName = null;
        public string SearchApplicationName = null;
        public string ImageName = null;
        public string ownerSignature = null;
    }

    class TmpDocWorkspace
    {
        public string Name = null;
        public string Url = null;
    }
    #endregion
}
