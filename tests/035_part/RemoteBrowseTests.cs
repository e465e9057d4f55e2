/*
 * Checks that CreateServerInstance maps each instance type to its server class and sets that
 * server's scan level to the requested level with relative scan on. It returns null for
 * MileRelInstanceType.None.
 */
extern alias remotebrowse;
using System;
using MileRelInterfaceNamespace;
using Xunit;
using Module1 = remotebrowse::Module1;

namespace Tests.RemoteBrowse
{
    public unsafe class RemoteBrowseTests
    {
        [Fact]
        public void EachInstanceTypeGetsItsServerReadyWithTheScanLevel()
        {
            // These are the expected server classes, one for each of four instance types.
            var servers = new (MileRelInstanceType, Type)[] { (MileRelInstanceType.Database, typeof(global::RenteRo.GarreVex)), (MileRelInstanceType.Document, typeof(global::ZenriVio.BrilaFen)),
                (MileRelInstanceType.SiteCollection, typeof(global::ZenriVio.CVSPSiteCollectionServer)), (MileRelInstanceType.OfflineMiningServer, typeof(global::QuaneTra.CVSPMiningServer2010)) };
            foreach (var (type, serverType) in servers)
            {
                var server = (global::DalriNia.MileRel)Module1.CreateServerInstance(null, type, CVSPBrowseLevel.Content);
                Assert.IsType(serverType, server);
                // Each server reports back the Content browse level it was created with.
                Assert.Equal(CVSPBrowseLevel.Content, server.GetScanLevel());
                Assert.True(server.GetRelativeScan());
            }
            // No server is created for the None type.
            Assert.Null(Module1.CreateServerInstance(null, MileRelInstanceType.None, CVSPBrowseLevel.Content));
        }
    }
}
