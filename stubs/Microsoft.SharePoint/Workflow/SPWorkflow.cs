// Stands in for the document server (Microsoft.SharePoint.dll), namespace Microsoft.SharePoint.Workflow: the
// workflow templates of the farm, kept as <workflowtemplate id=".." name=".."/> of the <farm>, and a list's
// workflow associations, kept as <workflow name=".." template=".." tasklist=".." historylist=".."/> of its <list>.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public class SPWorkflowTemplate
    {
        internal readonly XElement X;
        internal SPWorkflowTemplate(XElement x) { X = x; }
        public Guid BaseId { get { return FarmStore.Id(X); } }
        public string Name { get { return FarmStore.Get(X, "name"); } }
    }

    public class SPWorkflowTemplateCollection : SPElementCollection<SPWorkflowTemplate>
    {
        internal SPWorkflowTemplateCollection() : base(() => FarmStore.Root.Elements("workflowtemplate"), t => new SPWorkflowTemplate(t)) { }
        public SPWorkflowTemplate GetTemplateByBaseID(Guid baseId) { XElement t = Find(baseId); return t == null ? null : wrap(t); }
        /// <summary>
        /// The culture argument is ignored here and the name is matched as stored; SharePoint
        /// matches the template's name as localized for that culture.
        /// </summary>
        public SPWorkflowTemplate GetTemplateByName(string name, CultureInfo culture) { XElement t = Find("name", name); return t == null ? null : wrap(t); }
    }

    public class SPWorkflowAssociation
    {
        internal XElement X;
        internal SPWorkflowAssociation(XElement x) { X = x; }

        public static SPWorkflowAssociation CreateListAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            if (baseTemplate == null) throw new ArgumentNullException("baseTemplate");
            return new SPWorkflowAssociation(new XElement("workflow", new XAttribute("name", name), new XAttribute("internalname", name),
                new XAttribute("template", baseTemplate.BaseId), new XAttribute("tasklist", taskList.Title), new XAttribute("historylist", historyList.Title)));
        }

        bool B(string name) { return FarmValue.Bool(X, name); }
        public string Name { get { return FarmStore.Get(X, "name"); } }
        public string InternalName { get { return FarmStore.Get(X, "internalname"); } }
        public SPWorkflowTemplate BaseTemplate { get { return new SPWorkflowTemplateCollection().GetTemplateByBaseID(new Guid(FarmStore.Get(X, "template"))); } }
        public string TaskListTitle { get { return FarmStore.Get(X, "tasklist"); } }
        public string HistoryListTitle { get { return FarmStore.Get(X, "historylist"); } }
        public string Description { get { return FarmStore.Get(X, "description"); } set { FarmValue.Set(X, "description", value); } }
        public string AssociationData { get { return FarmStore.Get(X, "data"); } set { FarmValue.Set(X, "data", value); } }
        public bool AllowAsyncManualStart { get { return B("asyncmanual"); } set { FarmValue.Set(X, "asyncmanual", value); } }
        public bool AllowManual { get { return B("manual"); } set { FarmValue.Set(X, "manual", value); } }
        public bool AutoStartChange { get { return B("startchange"); } set { FarmValue.Set(X, "startchange", value); } }
        public bool AutoStartCreate { get { return B("startcreate"); } set { FarmValue.Set(X, "startcreate", value); } }
    }

    public class SPWorkflowAssociationCollection : SPElementCollection<SPWorkflowAssociation>
    {
        internal SPWorkflowAssociationCollection(XElement list) : base(() => list.Elements("workflow"), w => new SPWorkflowAssociation(w)) { }
    }
}

namespace Microsoft.SharePoint
{
    using Microsoft.SharePoint.Workflow;

    public partial class SPList
    {
        public SPWorkflowAssociationCollection WorkflowAssociations { get { return new SPWorkflowAssociationCollection(X); } }

        public SPWorkflowAssociation AddWorkflowAssociation(SPWorkflowAssociation workflowAssociation)
        {
            X.Add(workflowAssociation.X);
            workflowAssociation.X = X.Elements("workflow").Last();
            FarmStore.Save();
            return workflowAssociation;
        }
    }

    public partial class SPWeb
    {
        public SPWorkflowTemplateCollection WorkflowTemplates { get { return new SPWorkflowTemplateCollection(); } }
    }
}
