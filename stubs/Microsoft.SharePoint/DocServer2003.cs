// Stands in for the document server (Microsoft.SharePoint.dll): the 2003 engine's (039) calls on views, view fields
// and the webs of a site collection. A typed view keeps its type and personal flag as attributes of its <view>.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPViewCollection
    {
        public SPView Add(string strViewName, System.Collections.Specialized.StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault, SPViewType type, bool bPersonalView)
        {
            SPView view = Add(strViewName, strCollViewFields, strQuery, iRowLimit, bPaged, bMakeViewDefault);
            view.X.SetAttributeValue("type", type.ToString());
            view.X.SetAttributeValue("personal", bPersonalView ? "true" : "false");
            FarmStore.Save();
            return view;
        }
    }

    public partial class SPViewFieldCollection
    {
        public void Add(SPField field) { Add(field.InternalName); }
    }

    public partial class SPWebCollection
    {
        public SPWeb this[Guid id]
        {
            get
            {
                XElement w = Find(id);
                if (w == null) throw new System.IO.FileNotFoundException("The web " + id + " does not exist.");
                return wrap(w);
            }
        }
    }
}
