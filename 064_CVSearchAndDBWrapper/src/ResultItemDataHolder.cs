/*
 * Pairs one search result item with its restore status so the two travel together. The constructor
 * takes both values, and each property reads or replaces its own half without checks, so null
 * items are stored as given.
 */
using DM2WebLib;

namespace CVSearchAndDBWrapper
{
    public class ResultItemDataHolder
    {
        DM2WebLib.Result_XML_Classes.ResultItem           _item;
        DM2WebDB.dmResultSet.ERestoreStatus     _status;

        public ResultItemDataHolder(DM2WebLib.Result_XML_Classes.ResultItem item, DM2WebDB.dmResultSet.ERestoreStatus status)
        {
            _item   = item;
            _status = status;
        }

        public DM2WebLib.Result_XML_Classes.ResultItem ResultItemData
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        public DM2WebDB.dmResultSet.ERestoreStatus RestoreStatus
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
    }
}
