namespace SPDirectDipInterfaces
{
    public class VELTALINConstants
    {
        /// <summary>
        /// Distinct from the 100-series browse codes and the 1000-series alert codes, so a caller
        /// can tell them apart.
        /// </summary>
        public const int kFolder = 2;

        // Constants we need to define for Explore
        // Response codes are packages here and not in dbmdefint as it is specific
        // to DDB and is not used by DM.

        public const int kFolderName = 100; // Only Folders in the current directory..
        /// <summary>
        /// Same as kFolderName but the listing also carries each folder's display name.
        /// </summary>
        public const int kFolderTitle = 101; // Returns 'DisplayName' also
        /// <summary>
        /// Walks the whole folder tree below the start point rather than only its direct children.
        /// </summary>
        public const int kFolderTitleAndSubFolder = 102; // Returns 'DisplayName' also not just the immediate children but all of the

        // *FOLDERs IN THE TREE.

        public const int kAlertList = 1000; //Explore called on Alerts
        /// <summary>
        /// Alert codes start at 1000 so they never overlap the folder browse range.
        /// </summary>
        public const int kAlertDoc = 1001; //Explore called on Alert Document
    }
}
