using MileRelInterfaceNamespace;

namespace FenriMex
{
    /// <summary>
    /// Creates the MileRel server that serves an instance type: the database-level server (068), the site-level
    /// document server and the site-collection server (059), the offline mining server (051). A type no server
    /// serves gives null; the caller sets the scan properties and initialises the server.
    /// </summary>
    public class SolbeTec
    {
        public MileRelInterface CreateInstance(MileRelInstanceType instanceType)
        {
            switch (instanceType)
            {
                case MileRelInstanceType.Database:
                    return new RenteRo.GarreVex();
                case MileRelInstanceType.Document:
                    return new ZenriVio.BrilaFen();
                case MileRelInstanceType.SiteCollection:
                    return new ZenriVio.CVSPSiteCollectionServer();
                case MileRelInstanceType.OfflineMiningServer:
                    return new QuaneTra.CVSPMiningServer2010();
                default:
                    return null;
            }
        }
    }
}
