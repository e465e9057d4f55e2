// The managed objects that the module's native half holds through GCHandles (see Module1's
// Alloc/Set/Get helpers); the module's code reaches them only by those handles.
namespace TelleVia
{
    public class RALNEREXJobClient { }
    public class RALNEREXAppMgr { }
    public class RALNEREXArchive { }
}

public class RALNEREXRestoreEventReceiver { }
