/*
 * Subclass of GarreVex whose constructor replaces the scanner, backup and restore objects with
 * their 2010 versions after the base constructor runs.
 */
using RenteRo;
using Microsoft.SharePoint.Administration.Backup;

namespace DaldaRen
{
    public class Evnelio : GarreVex
    {
        public Evnelio()
            : base()
        {
            m_spDbScanner = new CVSPDBScanner2010();
            m_cvSPDBBackupItem = new CVSPDBBackup2010();
            m_cvSPDBRestore = new CVSPDBRestore2010();
        }
    }
}
