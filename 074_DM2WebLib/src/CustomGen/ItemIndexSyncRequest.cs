/*
 * Bundles a GResultItems collection, an ERetrieveAllContext value and a boolean flag into one
 * request object with read-write properties, all set by the constructor.
 */
using DM2ContentIndexingDataContract;

namespace DM2WebLib.CustomGen
{
  public class ItemIndexSyncRequest
  {
    private GResultItems _items = null;
    private bool _isPrepNeededInExecPhase = false;
    private ERetrieveAllContext _context;

    public GResultItems items
    {
      get { return _items; }
      set { _items = value; }
    }

    public bool isPrepNeededInExecPhase
    {
      get { return _isPrepNeededInExecPhase; }
      set { _isPrepNeededInExecPhase = value; }
    }

    public ERetrieveAllContext context
    {
      get { return _context; }
      set { _context = value; }
    }

    public ItemIndexSyncRequest(GResultItems gResultItems, ERetrieveAllContext econtext, bool isPrepNeededInExecPhase)
    {
      context=econtext;
      items = gResultItems;
      // The flag parameter has the same name as the property, hence the this. qualifier.
      this.isPrepNeededInExecPhase = isPrepNeededInExecPhase;
    }
  }
}
