using RenteRo;

namespace DaldaRen
{
    /// <summary>
    /// Contraction instantiate the Scanner, Backup and Restore classes based on 2010 specific implementation. 
    /// </summary>
    public class EvneLio : RenteRo.GarreVex
    {
        /// <summary>
         /// Constructor
        /// </summary>
        public EvneLio() 
            : base()
         {
             // Each component is replaced with its version 2010 subclass after the base
             // constructor has run.
             m_spDbScanner = new CVSPDBScanner2010();
             m_cvSPDBBackupItem = new CVSPDBBackup2010();
             m_cvSPDBRestore = new CVSPDBRestore2010();
         }
    }
}
