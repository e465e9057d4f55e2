/*
 * Copies another dbBase's keys into itself and looks up a named global parameter through a
 * csGlobalParam built from this object, returning it untyped.
 */
using DM2WebDB.DorneNia;

namespace DM2WebDB
{
    public class dmGlobalParam : dbBase
    {
        public dmGlobalParam()
        {
        }

        public dmGlobalParam(dbBase v)
        {
            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }

        public object GetGlobalParam(string paramName)
        {
            return new csGlobalParam(this).GetGlobalParam(paramName);
        }
    }
}
