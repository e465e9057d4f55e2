// Stands in for the document server (Microsoft.SharePoint.dll): the web application picker posting back. The
// picked web application comes back in the form under the control's name; when it differs from the one kept in
// view state, the control raises ContextChange.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class WebApplicationSelector : IPostBackDataHandler
    {
        public event EventHandler ContextChange;

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string picked = postCollection[postDataKey];
            if (picked == CurrentName) return false;
            CurrentName = picked;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (ContextChange != null) ContextChange(this, EventArgs.Empty);
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), CurrentName);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            CurrentName = (string)state.Second;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, CurrentName ?? "");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.Write(CurrentName ?? NoSelectionText);
        }
    }
}
