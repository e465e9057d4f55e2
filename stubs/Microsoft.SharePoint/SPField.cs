// Stands in for the document server (Microsoft.SharePoint.dll): the fields and views of a list, kept as
// <field name=".." title=".." type=".."/> and <view title=".."/> elements of the <list>; a field's settings are
// attributes of its element.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPFieldType
    {
        Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Computed,
        Threading, Guid, MultiChoice, GridChoice, Calculated, File, Attachments, User, Recurrence, CrossProjectLink,
        ModStat, Error, ContentTypeId, PageSeparator, ThreadIndex, WorkflowStatus, AllDayEvent, WorkflowEventType
    }

    public enum SPNumberFormatTypes { Automatic, NoDecimal, OneDecimal, TwoDecimals, ThreeDecimals, FourDecimals, FiveDecimals }

    public enum SPDateTimeFieldFormatType { DateOnly, DateTime }

    public enum SPCurrencyFieldFormats { Default }

    public enum SPChoiceFormatType { Dropdown, RadioButtons }

    /// <summary>
    /// Only two calendar types are defined in this stub, while the server's enumeration names many
    /// more calendars.
    /// </summary>
    public enum SPCalendarType { None = 0, Gregorian = 1 }

    public enum SPUrlFieldFormatType { Hyperlink, Image }

    public partial class SPField
    {
        internal readonly XElement X;

        internal SPField(XElement x) { X = x; }

        internal static SPField Wrap(XElement x)
        {
            switch (FarmStore.Get(x, "type"))
            {
                case "Text": return new SPFieldText(x);
                case "Note": return new SPFieldMultiLineText(x);
                case "Number": return new SPFieldNumber(x);
                case "Currency": return new SPFieldCurrency(x);
                case "DateTime": return new SPFieldDateTime(x);
                case "Choice": return new SPFieldChoice(x);
                case "MultiChoice": return new SPFieldMultiChoice(x);
                case "GridChoice": return new SPFieldRatingScale(x);
                case "Lookup": return new SPFieldLookup(x);
                case "User": return new SPFieldUser(x);
                case "URL": return new SPFieldUrl(x);
                case "Calculated": return new SPFieldCalculated(x);
                case "TaxonomyFieldType": return (SPField)Activator.CreateInstance(System.Type.GetType("Microsoft.SharePoint.Taxonomy.TaxonomyField, Microsoft.SharePoint.Taxonomy", true), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { x }, null);
                default: return new SPField(x);
            }
        }

        string Attr(string name) { return FarmStore.Get(X, name); }

        public string InternalName { get { return Attr("name"); } }

        public string Title { get { return Attr("title") == "" ? Attr("name") : Attr("title"); } set { FarmValue.Set(X, "title", value); } }

        public SPFieldType Type
        {
            get { SPFieldType t; return Enum.TryParse(Attr("type"), out t) ? t : SPFieldType.Text; }
        }

        public string TypeAsString { get { return Type.ToString(); } }

        public string Description { get { return Attr("description"); } set { FarmValue.Set(X, "description", value); } }

        public string DefaultValue { get { return Attr("default"); } set { FarmValue.Set(X, "default", value); } }

        public string DefaultFormula { get { return Attr("defaultformula"); } set { FarmValue.Set(X, "defaultformula", value); } }

        public string Direction { get { return Attr("direction") == "" ? "none" : Attr("direction"); } set { FarmValue.Set(X, "direction", value); } }

        public string DisplaySize { get { return Attr("displaysize"); } set { FarmValue.Set(X, "displaysize", value); } }

        public string IMEMode { get { return Attr("imemode"); } set { FarmValue.Set(X, "imemode", value); } }

        public bool Required { get { return FarmValue.Bool(X, "required"); } set { FarmValue.Set(X, "required", value); } }

        public bool Hidden { get { return FarmValue.Bool(X, "hidden"); } set { FarmValue.Set(X, "hidden", value); } }

        public bool ReadOnlyField { get { return FarmValue.Bool(X, "readonly"); } set { FarmValue.Set(X, "readonly", value); } }

        public bool Reorderable { get { return !FarmValue.Bool(X, "fixedorder"); } }

        public bool Filterable { get { return !FarmValue.Bool(X, "nofilter"); } }

        public void Update() { FarmStore.Save(); }
    }

    public class SPFieldText : SPField
    {
        internal SPFieldText(XElement x) : base(x) { }

        public int MaxLength { get { return FarmValue.Int(X, "maxlength", 255); } set { FarmValue.Set(X, "maxlength", value); } }
    }

    public partial class SPFieldMultiLineText : SPField
    {
        internal SPFieldMultiLineText(XElement x) : base(x) { }

        public int NumberOfLines { get { return FarmValue.Int(X, "lines", 6); } set { FarmValue.Set(X, "lines", value); } }

        public bool RichText { get { return FarmValue.Bool(X, "richtext"); } set { FarmValue.Set(X, "richtext", value); } }
    }

    public class SPFieldNumber : SPField
    {
        internal SPFieldNumber(XElement x) : base(x) { }

        public double MinimumValue { get { double v; return double.TryParse(FarmStore.Get(X, "min"), out v) ? v : double.MinValue; } set { FarmValue.Set(X, "min", value); } }

        public double MaximumValue { get { double v; return double.TryParse(FarmStore.Get(X, "max"), out v) ? v : double.MaxValue; } set { FarmValue.Set(X, "max", value); } }

        public SPNumberFormatTypes DisplayFormat { get { return (SPNumberFormatTypes)FarmValue.Int(X, "format"); } set { FarmValue.Set(X, "format", (int)value); } }

        public bool ShowAsPercentage { get { return FarmValue.Bool(X, "percentage"); } set { FarmValue.Set(X, "percentage", value); } }
    }

    public class SPFieldCurrency : SPFieldNumber
    {
        internal SPFieldCurrency(XElement x) : base(x) { }

        public SPCurrencyFieldFormats Currency { get { return (SPCurrencyFieldFormats)FarmValue.Int(X, "lcid"); } set { FarmValue.Set(X, "lcid", (int)value); } }
    }

    public class SPFieldDateTime : SPField
    {
        internal SPFieldDateTime(XElement x) : base(x) { }

        public SPDateTimeFieldFormatType DisplayFormat { get { return (SPDateTimeFieldFormatType)FarmValue.Int(X, "format"); } set { FarmValue.Set(X, "format", (int)value); } }

        public SPCalendarType CalendarType { get { return (SPCalendarType)FarmValue.Int(X, "calendar", 1); } set { FarmValue.Set(X, "calendar", (int)value); } }
    }

    public class SPFieldMultiChoice : SPField
    {
        internal SPFieldMultiChoice(XElement x) : base(x) { }

        public System.Collections.Specialized.StringCollection Choices
        {
            get
            {
                var c = new System.Collections.Specialized.StringCollection();
                c.AddRange(X.Elements("choice").Select(e => e.Value).ToArray());
                return c;
            }
        }

        public bool FillInChoice { get { return FarmValue.Bool(X, "fillin"); } set { FarmValue.Set(X, "fillin", value); } }
    }

    public class SPFieldChoice : SPFieldMultiChoice
    {
        internal SPFieldChoice(XElement x) : base(x) { }

        public SPChoiceFormatType EditFormat { get { return (SPChoiceFormatType)FarmValue.Int(X, "format"); } set { FarmValue.Set(X, "format", (int)value); } }
    }

    public class SPFieldRatingScale : SPFieldMultiChoice
    {
        internal SPFieldRatingScale(XElement x) : base(x) { }

        public int GridStartNumber { get { return FarmValue.Int(X, "gridstart", 1); } set { FarmValue.Set(X, "gridstart", value); } }

        public int GridEndNumber { get { return FarmValue.Int(X, "gridend", 5); } set { FarmValue.Set(X, "gridend", value); } }

        public string GridNAOptionText { get { return FarmStore.Get(X, "gridna"); } set { FarmValue.Set(X, "gridna", value); } }

        public string GridTextRangeLow { get { return FarmStore.Get(X, "gridlow"); } set { FarmValue.Set(X, "gridlow", value); } }

        public string GridTextRangeAverage { get { return FarmStore.Get(X, "gridavg"); } set { FarmValue.Set(X, "gridavg", value); } }

        public string GridTextRangeHigh { get { return FarmStore.Get(X, "gridhigh"); } set { FarmValue.Set(X, "gridhigh", value); } }
    }

    public partial class SPFieldLookup : SPField
    {
        internal SPFieldLookup(XElement x) : base(x) { }

        public string LookupList { get { return FarmStore.Get(X, "lookuplist"); } set { FarmValue.Set(X, "lookuplist", value); } }

        public string LookupField { get { return FarmStore.Get(X, "lookupfield"); } set { FarmValue.Set(X, "lookupfield", value); } }
    }

    public partial class SPFieldUser : SPFieldLookup
    {
        internal SPFieldUser(XElement x) : base(x) { }
    }

    public class SPFieldUrl : SPField
    {
        internal SPFieldUrl(XElement x) : base(x) { }

        public SPUrlFieldFormatType DisplayFormat { get { return (SPUrlFieldFormatType)FarmValue.Int(X, "format"); } set { FarmValue.Set(X, "format", (int)value); } }
    }

    public class SPFieldCalculated : SPField
    {
        internal SPFieldCalculated(XElement x) : base(x) { }

        public string Formula { get { return FarmStore.Get(X, "formula"); } set { FarmValue.Set(X, "formula", value); } }

        public SPFieldType OutputType { get { SPFieldType t; return Enum.TryParse(FarmStore.Get(X, "output"), out t) ? t : SPFieldType.Text; } set { FarmValue.Set(X, "output", value); } }

        public SPDateTimeFieldFormatType DateFormat { get { return (SPDateTimeFieldFormatType)FarmValue.Int(X, "dateformat"); } set { FarmValue.Set(X, "dateformat", (int)value); } }

        public SPNumberFormatTypes DisplayFormat { get { return (SPNumberFormatTypes)FarmValue.Int(X, "format"); } set { FarmValue.Set(X, "format", (int)value); } }

        public SPCurrencyFieldFormats Currency { get { return (SPCurrencyFieldFormats)FarmValue.Int(X, "lcid"); } set { FarmValue.Set(X, "lcid", (int)value); } }

        public bool ShowAsPercentage { get { return FarmValue.Bool(X, "percentage"); } set { FarmValue.Set(X, "percentage", value); } }
    }

    public partial class SPFieldCollection : SPElementCollection<SPField>
    {
        readonly XElement list;

        internal SPFieldCollection(XElement list) : base(() => list.Elements("field"), SPField.Wrap) { this.list = list; }

        // by display name, then by internal name
        public SPField this[string name]
        {
            get
            {
                XElement f = Find("title", name) ?? Find("name", name);
                if (f == null) throw new ArgumentException("Value does not fall within the expected range.");
                return SPField.Wrap(f);
            }
        }

        public SPField GetField(string name) { return this[name]; }

        public SPField GetFieldByInternalName(string name)
        {
            XElement f = Find("name", name);
            if (f == null) throw new ArgumentException("Value does not fall within the expected range.");
            return SPField.Wrap(f);
        }

        public string AddLookup(string displayName, Guid lookupListId, bool bRequired)
        {
            string name = Add(displayName, SPFieldType.Lookup, bRequired);
            list.Elements("field").Last().SetAttributeValue("lookuplist", lookupListId.ToString());
            FarmStore.Save();
            return name;
        }

        public bool ContainsField(string name) { return Find("title", name) != null || Find("name", name) != null; }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            // No check is made for a field already named so, and only spaces are encoded in the
            // internal name, unlike the server, which rejects a duplicate field name and encodes
            // other characters in the internal name too.
            list.Add(new XElement("field", new XAttribute("name", strDisplayName.Replace(" ", "_x0020_")), new XAttribute("title", strDisplayName),
                new XAttribute("type", type.ToString()), new XAttribute("required", bRequired ? "true" : "false")));
            FarmStore.Save();
            // The display name is returned even though the stored internal name has its spaces
            // encoded, unlike the server, which returns the new field's internal name; "Due Date"
            // comes back as "Due Date", while the element is named "Due_x0020_Date".
            return strDisplayName;
        }

        public string Add(SPField field)
        {
            list.Add(new XElement(field.X));
            FarmStore.Save();
            return field.InternalName;
        }

        // <Field DisplayName=".." Name=".." Type=".." Required="TRUE"/> as the server's schema writes it
        public string AddFieldAsXml(string strXml)
        {
            // Only the Name, DisplayName, Type and Required attributes of the schema are kept,
            // with Type falling back to Text, unlike the server, which takes the field's whole
            // definition from the schema XML.
            XElement s = XElement.Parse(strXml);
            string name = (string)s.Attribute("Name") ?? (string)s.Attribute("DisplayName");
            list.Add(new XElement("field", new XAttribute("name", name), new XAttribute("title", (string)s.Attribute("DisplayName") ?? name),
                new XAttribute("type", (string)s.Attribute("Type") ?? "Text"), new XAttribute("required", string.Compare((string)s.Attribute("Required"), "TRUE", true) == 0 ? "true" : "false")));
            FarmStore.Save();
            return name;
        }
    }

    public enum SPViewScope { Default, Recursive, RecursiveAll, FilesOnly }

    public class SPView
    {
        internal readonly XElement X;

        internal SPView(XElement x) { X = x; }

        string Part(string name) { return FarmStore.Get(X, name); }

        public Guid ID { get { return FarmStore.Id(X); } }

        public string Title { get { return Part("title"); } set { FarmValue.Set(X, "title", value); } }

        public SPList ParentList { get { return SPList.Wrap(X.Parent); } }

        public bool DefaultView { get { return FarmValue.Bool(X, "default"); } set { FarmValue.Set(X, "default", value); } }

        public bool Hidden { get { return FarmValue.Bool(X, "hidden"); } set { FarmValue.Set(X, "hidden", value); } }

        public bool PersonalView { get { return FarmValue.Bool(X, "personal"); } }

        public bool Paged { get { return FarmValue.Bool(X, "paged"); } set { FarmValue.Set(X, "paged", value); } }

        public uint RowLimit { get { return (uint)FarmValue.Int(X, "rowlimit", 100); } set { FarmValue.Set(X, "rowlimit", value); } }

        public string RowLimitExceeded { get { return FarmStore.Get(X, "rowlimitexceeded"); } set { FarmValue.Set(X, "rowlimitexceeded", value); } }

        public SPViewScope Scope { get { return (SPViewScope)FarmValue.Int(X, "scope"); } set { FarmValue.Set(X, "scope", (int)value); } }

        public string Type { get { return Part("type") == "" ? "HTML" : Part("type"); } }

        public string Query { get { return Part("query"); } set { FarmValue.Set(X, "query", value); } }

        public string Aggregations { get { return Part("aggregations"); } set { FarmValue.Set(X, "aggregations", value); } }

        public string AggregationsStatus { get { return Part("aggregationsstatus"); } set { FarmValue.Set(X, "aggregationsstatus", value); } }

        public string Formats { get { return Part("formats"); } set { FarmValue.Set(X, "formats", value); } }

        public string Toolbar { get { return Part("toolbar"); } set { FarmValue.Set(X, "toolbar", value); } }

        public string ViewBody { get { return Part("viewbody"); } set { FarmValue.Set(X, "viewbody", value); } }

        public string ViewEmpty { get { return Part("viewempty"); } set { FarmValue.Set(X, "viewempty", value); } }

        public string ViewFooter { get { return Part("viewfooter"); } set { FarmValue.Set(X, "viewfooter", value); } }

        public string ViewHeader { get { return Part("viewheader"); } set { FarmValue.Set(X, "viewheader", value); } }

        public bool RecurrenceRowset { get { return FarmValue.Bool(X, "recurrencerowset"); } set { FarmValue.Set(X, "recurrencerowset", value); } }

        public SPViewFieldCollection ViewFields { get { return new SPViewFieldCollection(X); } }

        public void Update() { FarmStore.Save(); }
    }

    public partial class SPViewCollection : SPElementCollection<SPView>
    {
        readonly XElement list;

        public enum SPViewType { Html, Grid, Calendar, Recurrence, Chart, Gantt }

        internal SPViewCollection(XElement list) : base(() => list.Elements("view"), v => new SPView(v)) { this.list = list; }

        public SPView this[string title]
        {
            get
            {
                XElement v = Find("title", title);
                if (v == null) throw new ArgumentException("The view " + title + " does not exist.");
                return new SPView(v);
            }
        }

        public SPView Add(string strViewName, System.Collections.Specialized.StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault)
        {
            XElement v = new XElement("view", new XAttribute("id", Guid.NewGuid()), new XAttribute("title", strViewName), new XAttribute("query", strQuery ?? ""),
                new XAttribute("rowlimit", iRowLimit), new XAttribute("paged", bPaged ? "true" : "false"), new XAttribute("default", bMakeViewDefault ? "true" : "false"));
            if (strCollViewFields != null)
                foreach (string f in strCollViewFields) v.Add(new XElement("viewfield", new XAttribute("name", f)));
            list.Add(v);
            FarmStore.Save();
            return new SPView(v);
        }

        public void Delete(Guid id)
        {
            XElement v = Find(id);
            if (v != null) v.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPViewFieldCollection : SPElementCollection<string>
    {
        readonly XElement view;

        internal SPViewFieldCollection(XElement view) : base(() => view.Elements("viewfield"), f => FarmStore.Get(f, "name")) { this.view = view; }

        public void Add(string name) { view.Add(new XElement("viewfield", new XAttribute("name", name))); }

        public System.Collections.Specialized.StringCollection ToStringCollection()
        {
            var c = new System.Collections.Specialized.StringCollection();
            c.AddRange(select().Select(wrap).ToArray());
            return c;
        }

        public void DeleteAll() { view.Elements("viewfield").Remove(); }
    }

    public partial class SPQuery
    {
        public string Query { get; set; }

        public string ViewAttributes { get; set; }
    }
}
