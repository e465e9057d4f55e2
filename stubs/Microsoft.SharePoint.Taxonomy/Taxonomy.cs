// Stands in for the document server's managed-metadata assembly (Microsoft.SharePoint.Taxonomy.dll): term stores
// kept as <termstore id=".."> of the <farm>, holding <termset id=".."> with nested <term id=".." name=".."/>; a
// taxonomy field is a <field type="TaxonomyFieldType" sspid=".." termsetid=".."/> of its list, and its value on
// an item is "label|term id". A list's keyword settings are attributes of its <list>.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public class TaxonomySession
    {
        public TaxonomySession(SPSite site) { }
        public TermStoreCollection TermStores { get { return new TermStoreCollection(); } }
    }

    public class TermStoreCollection : SPElementCollection<TermStore>
    {
        internal TermStoreCollection() : base(() => FarmStore.Root.Elements("termstore"), s => new TermStore(s)) { }
        public TermStore this[Guid id] { get { XElement s = Find(id); if (s == null) throw new ArgumentOutOfRangeException("id"); return wrap(s); } }
    }

    public class TermStore
    {
        readonly XElement X;
        internal TermStore(XElement x) { X = x; }
        public TermSet GetTermSet(Guid termSetId)
        {
            XElement s = X.Elements("termset").FirstOrDefault(e => FarmStore.Id(e) == termSetId);
            return s == null ? null : new TermSet(s);
        }
    }

    public class TermSet
    {
        readonly XElement X;
        internal TermSet(XElement x) { X = x; }
        public TermCollection Terms { get { return new TermCollection(X); } }
    }

    public class TermCollection : SPElementCollection<Term>
    {
        internal TermCollection(XElement parent) : base(() => parent.Elements("term"), t => new Term(t)) { }
    }

    public class Term
    {
        readonly XElement X;
        internal Term(XElement x) { X = x; }
        public Guid Id { get { return FarmStore.Id(X); } }
        public string Name { get { return FarmStore.Get(X, "name"); } }
        public TermCollection Terms { get { return new TermCollection(X); } }
    }

    public class TaxonomyField : SPField
    {
        internal TaxonomyField(XElement x) : base(x) { }
        Guid G(string name) { Guid g; return Guid.TryParse(FarmStore.Get(X, name), out g) ? g : Guid.Empty; }
        public Guid SspId { get { return G("sspid"); } }
        public Guid TermSetId { get { return G("termsetid"); } }
        // the field is bound to a term set that its term store holds
        public bool IsTermSetValid
        {
            get { return FarmStore.Root.Elements("termstore").Where(s => FarmStore.Id(s) == SspId).Elements("termset").Any(t => FarmStore.Id(t) == TermSetId); }
        }
        public void SetFieldValue(SPListItem item, Term term)
        {
            item[InternalName] = term == null ? null : term.Name + "|" + term.Id;
        }
    }

    // the keyword settings of a list, read and written by the document server's own pages
    internal class MetadataListFieldSettings
    {
        readonly XElement X;
        public MetadataListFieldSettings(SPList list) { X = list.X; }
        internal bool ListHasKeywordsField { get { return X.Elements("field").Any(f => FarmStore.Get(f, "name") == "TaxKeyword"); } }
        internal bool EnableKeywordsField { get { return FarmValue.Bool(X, "keywords"); } set { FarmValue.Set(X, "keywords", value); } }
        internal bool EnableMetadataPromotion { get { return FarmValue.Bool(X, "metadatapromotion"); } set { FarmValue.Set(X, "metadatapromotion", value); } }
        internal void Update() { FarmStore.Save(); }
    }
}
