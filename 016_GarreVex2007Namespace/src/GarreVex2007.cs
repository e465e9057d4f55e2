using RenteRo;

namespace GarreVex2007Namespace
{
	public class GarreVex2007 : GarreVex
	{
		public GarreVex2007() : base()
		{
            // Assigned after base() runs, so these values replace any the base set.
            m_spDbScanner = new CVSPDBScanner();
            m_cvSPDBBackupItem = new CVSPDBBackup();            
            m_cvSPDBRestore = new CVSPDBRestore();
		}
	} // end of class GarreVex2007
} // end of namespace GarreVex2007Namespace
