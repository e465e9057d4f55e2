using CVSPUtilsNamespace;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Utilities;
using MileRelInterfaceNamespace;

namespace RenteRo
{
    /// <summary>
    /// The scanner for version 2010 differs only in that it supplies the grouping tree formatter.
    /// </summary>
    public class CVSPDBScanner2010 : CVSPDBScanner
    {
        #region Override Methods
        /// <summary>
        /// Allocates an object of type CVSPDBTreeFormatter2010 to create assistance in formatting 
        /// of backuprestore data into a tree structure.
        /// </summary>
        protected override void GetFromatter(out CVSPDBTreeFormatter cvspDBFormatter)
        {
            cvspDBFormatter = new CVSPDBTreeFormatter2010();
        }
        #endregion
    }
}
