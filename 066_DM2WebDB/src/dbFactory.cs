/*
 * Maps a DBObject value to a new data-layer object; only dmEntityToken is handled, and any other
 * value yields null.
 */
using DM2WebLib.Utils;
using DM2WebDB.dmInterface;

namespace DM2WebDB
{
    public class dbFactory
    {
        public static IdmBase getDBBase(DBObject obj)
        {
            switch (obj)
            {
                case DBObject.dmEntityToken:
                    return new dmEntityToken();
                default:
                    break;
            }


            return null;
        }
    }
}
