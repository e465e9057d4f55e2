/*
 * Models an XML document as XmlSerializer types, with SharePointEntities as the root. Each of the
 * root's arrays becomes a run of repeated elements, and each item is a nested type such as a web
 * application, site collection, search setup or database. All XML-mapped types share one
 * namespace, yet every field is mapped with unqualified form, so child elements carry no namespace
 * and only the root is qualified. Several shapes are reused in different places, such as Database,
 * PrefixType, Site and TeamDatabase, and the element name comes from the field, not the type.
 * SearchApplicationInformation stands apart as a plain property bag with no XML attributes.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
namespace SharepointXmlEntities 
{		
	/// <summary>
	/// Holds four strings behind properties that only store and return them, with no checks, so
	/// null passes through unchanged. The pairs are SSP with _ssp, IndexLocation with
	/// _indexLocation, SearchAppGuid with _guid and ServerName with _serverName.
	/// </summary>
	public class SearchApplicationInformation
	{
		private string _serverName;
		private string _indexLocation;
		private string _ssp ; 
		private string _guid ;
		
		public string SSP
		{
			get
			{
				return _ssp;
			}
			set
			{
				_ssp = value;
			}
		}
		public string IndexLocation
		{
			get
			{
				return _indexLocation;
			}
			set
			{
				_indexLocation = value;
			}
		}
		/// <summary>
		/// Backed by _guid and kept as a string, so nothing checks that it holds a well-formed
		/// GUID.
		/// </summary>
		public string SearchAppGuid
		{
			get
			{
				return _guid;
			}
			set
			{
				_guid = value;
			}
		}
		public string ServerName
		{
			get
			{
				return _serverName;
			}
			set
			{
				_serverName = value;
			}
		}
	}
	
	/// <summary>
	/// Root of the document; IsNullable = false means a null root is not written as an xsi:nil
	/// element. Each array field maps to zero or more sibling elements named in its attribute, and
	/// a null array writes no elements at all.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.pelvevel.com/SPIni", IsNullable = false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SharePointEntities 
	{
		
		/// <summary>
		/// Mapped as an int, so element text that is not a whole number makes deserialization fail
		/// rather than produce a default; an absent element leaves 0.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int SPVersion;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DisplayVersionName;
		
		
		/// <summary>
		/// Repeated elements with no wrapper: two SPV2FarmSettings items are written as two
		/// adjacent SPV2FarmSettings elements directly under the root.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("SPV2FarmSettings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SPV2FarmSettings[] SPV2FarmSettings;
		
		
		[System.Xml.Serialization.XmlElementAttribute("PortalSite", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SharePointV2PortalSite[] PortalSite;
		
		
		[System.Xml.Serialization.XmlElementAttribute("WSSV2Site", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public WSSV2Site[] WSSV2Site;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SharedServiceProvider", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SharedServiceProvider[] SharedServiceProvider;
		
		
		[System.Xml.Serialization.XmlElementAttribute("WindowsSharePointServicesWebApplication", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public WindowsSharePointServicesWebApplication[] WindowsSharePointServicesWebApplication;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SiteCollection", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SiteCollection[] SiteCollection;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SiteExport", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SiteExport[] SiteExport;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SPSearch", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SPSearch[] SPSearch;
		
		
		/// <summary>
		/// SingleSignOnDatabase and ConfigurationDatabase share the Database type. The element name
		/// alone decides which array an item lands in, so an element named Database under the root
		/// would match neither.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("SingleSignOnDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database[] SingleSignOnDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ConfigurationDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database[] ConfigurationDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("GlobalSearchSettings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public GlobalSearchSettings[] GlobalSearchSettings;
		
		
		/// <summary>
		/// ServiceApplication and ServiceApplicationProxy are separate lists; an item's element
		/// name, not its content, decides which one it is read into.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("ServiceApplication", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ServiceApplication[] ServiceApplication;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ServiceApplicationProxy", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ServiceApplicationProxy[] ServiceApplicationProxy;
	}
	
	/// <summary>
	/// The three flags are always written because bool fields here have no Specified partner. Their
	/// text must be true, false, 1 or 0, and an absent element reads as false.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SPV2FarmSettings 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool IsFarmCentral;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool IsFarmFederated;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool IsDocumentWorkspaceConfigured;
	}
	
	/// <summary>
	/// Has the same fields as ServiceApplication except ProjectServerApplication. SqlServerName and
	/// DatabaseName are separate arrays, and nothing in the type links their entries by index, so
	/// any pairing is up to the code that fills them.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class ServiceApplicationProxy 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SqlServerName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] SqlServerName;
		
		
		[System.Xml.Serialization.XmlElementAttribute("DatabaseName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] DatabaseName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		/// <summary>
		/// Each repeated ExtraIntField element carries one int; for example, two elements holding 3
		/// and 7 read as the array {3, 7}. ExtraStringField works the same way for text.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("ExtraIntField", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int[] ExtraIntField;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ExtraStringField", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] ExtraStringField;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class ServiceApplication 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SqlServerName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] SqlServerName;
		
		
		[System.Xml.Serialization.XmlElementAttribute("DatabaseName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] DatabaseName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		/// <summary>
		/// Unlike the other lists, this one has a wrapper: a ProjectServerApplication element
		/// holding one ProjectServerSite child per item, with the item name taken from the type.
		/// IsNullable = false on the items means null entries are left out instead of written as
		/// nil elements.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		[System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ProjectServerSite[] ProjectServerApplication;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ExtraIntField", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int[] ExtraIntField;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ExtraStringField", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] ExtraStringField;
	} 
	
	
	/// <summary>
	/// One entry of a ProjectServerApplication list. Element names match the field names exactly,
	/// including the lowercase siteUrl, adminAccount, primaryDbServer and
	/// hostHeaderWebapplicationUrl. XML names are case-sensitive, so a SiteUrl element in a
	/// document would not bind.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class ProjectServerSite 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string siteUrl;
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SSPName;
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string adminAccount;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string primaryDbServer;

		
		/// <summary>
		/// Four single Database children, each under its own element name, so a site holds at most
		/// one database of each kind; a field stays null when its element is absent.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database ProjectServerPublishedDatabase;

		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database ProjectServerDraftDatabase;
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database ProjectServerArchivedDatabase;
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database ProjectServerReportingDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string hostHeaderWebapplicationUrl;
		
		
		/// <summary>
		/// LCID and Wait are kept as raw text; nothing here parses them as numbers.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LCID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Wait;
	}
	
	/// <summary>
	/// Pairs a connection string with an ID. It is reused for many database roles across the
	/// document, from SingleSignOnDatabase and ConfigurationDatabase to the portal, search and
	/// shared service provider entries, and the role exists only in the enclosing element name.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class Database 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ConnectionString;
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
	}
	
	/// <summary>
	/// Wraps one int, so each RuleHitRate list entry nests a child of the same name. A rate of 5 is
	/// written as an outer RuleHitRate element containing an inner RuleHitRate element whose text
	/// is 5. The RuleSite and ProxyBypassAddress wrappers below nest the same way.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class GlobalSearchSettingsRuleHitRate 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int RuleHitRate;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class GlobalSearchSettingsRuleSite 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string RuleSite;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class GlobalSearchSettingsProxyBypassAddress 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ProxyBypassAddress;
	}
	
	/// <summary>
	/// Mixes typed and text fields: the two timeouts must parse as ints, while IgnoreSSLWarnings,
	/// ProxyBypassLocal and PerformanceLevel are plain strings. Their text is kept as written, so a
	/// value such as true is neither checked nor converted.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class GlobalSearchSettings 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ContactEmail;
		
		
		/// <summary>
		/// The two timeouts hold whole numbers with no unit given in this type; an absent element
		/// leaves 0.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int ConnectionTimeout;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int AcknowledgementTimeout;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string IgnoreSSLWarnings;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ProxyType;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ProxyBypassLocal;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string InternetIdentity;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PerformanceLevel;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ProxyServer;
		
		
		[System.Xml.Serialization.XmlElementAttribute("ProxyBypassAddress", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public GlobalSearchSettingsProxyBypassAddress[] ProxyBypassAddress;
		
		
		[System.Xml.Serialization.XmlElementAttribute("RuleSite", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public GlobalSearchSettingsRuleSite[] RuleSite;
		
		
		[System.Xml.Serialization.XmlElementAttribute("RuleHitRate", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public GlobalSearchSettingsRuleHitRate[] RuleHitRate;
	}
	
	/// <summary>
	/// Holds any number of SearchDatabase entries plus the index location, UNC location and server
	/// name as strings. IndexLocation and ServerName share names with properties on
	/// SearchApplicationInformation, but the two types are unrelated in code.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SPSearch 
	{
		
		[System.Xml.Serialization.XmlElementAttribute("SearchDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database[] SearchDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string IndexLocation;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string IndexUNCLocation;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerName;
	}
	
	/// <summary>
	/// SiteCollection and SiteExport have identical fields, so the same Site items can appear under
	/// either one; only the element name under the root tells them apart.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SiteCollection 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
		
		
		/// <summary>
		/// Each Site also carries its own VirtualServerURL, which may repeat or differ from the
		/// parent's; nothing here checks that they match.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Site", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Site[] Site;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SiteExport 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute("Site", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Site[] Site;
	}
	
	/// <summary>
	/// Also used by WSSV2Site, whose list is named SiteCollection. That element holds Site fields
	/// directly and is unrelated to the root-level SiteCollection type, which has a
	/// VirtualServerURL and a nested Site list.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class Site 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string URL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string WebApplicationName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string WebApplicationID;
	}
	
	/// <summary>
	/// A web application entry. Its prefixes, content databases and any number of SSPName text
	/// elements are each repeated directly inside it.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class WindowsSharePointServicesWebApplication 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ApplicationPoolName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ApplicationPoolID;
		
		
		[System.Xml.Serialization.XmlElementAttribute("PrefixList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public PrefixType[] PrefixList;
		
		
		[System.Xml.Serialization.XmlElementAttribute("WSSWebApplicationContentDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public WebApplicationContentDatabase[] WSSWebApplicationContentDatabase;

		/// <summary>
		/// Holds names only, one SSPName element per entry; matching a name to a
		/// SharedServiceProvider entry is left to the caller.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("SSPName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string[] SSPName;
		
	}
	
	/// <summary>
	/// Reused by web applications, shared service providers and WSSV2Site. The element for the
	/// number is the lowercase type, matching the field, and its text must parse as an int; the
	/// meaning of each number is not defined here.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class PrefixType 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PrefixName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int type;
	}
	
	/// <summary>
	/// Describes content databases under both WindowsSharePointServicesWebApplication and
	/// SharedServiceProvider. WarningCount and MaximumCount are always written, so an unset count
	/// appears as 0 rather than being left out.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class WebApplicationContentDatabase 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ConnectionString;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DisplayName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int WarningCount;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int MaximumCount;
	}
	
	/// <summary>
	/// SearchApplication, SearchSharedApplication and SSPWebApplication appear only as list items
	/// inside SharedServiceProvider, never directly under the root.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SearchApplication 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Location;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string UNCLocation;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Server;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SearchSharedApplication 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SSPWebApplication 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
	}
	
	/// <summary>
	/// Gathers everything under one shared service provider: its web applications, prefixes,
	/// content and provider databases, search applications and databases, and a wrapped
	/// ProjectServerApplication list. Every list except ProjectServerApplication is a run of bare
	/// repeated elements.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SharedServiceProvider 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SSPWebApplication", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SSPWebApplication[] SSPWebApplication;
		
		
		[System.Xml.Serialization.XmlElementAttribute("PrefixList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public PrefixType[] PrefixList;
		
		
		/// <summary>
		/// Reuses WebApplicationContentDatabase under a different element name from the one in
		/// WindowsSharePointServicesWebApplication, so the two lists cannot be swapped in a
		/// document.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("SSPWebApplicationContentDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public WebApplicationContentDatabase[] SSPWebApplicationContentDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SharedServiceProviderDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database[] SharedServiceProviderDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SearchSharedApplication", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SearchSharedApplication[] SearchSharedApplication;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SearchSharedDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database[] SearchSharedDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SearchApplication", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public SearchApplication[] SearchApplication;
		
		
		[System.Xml.Serialization.XmlArrayItemAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		[System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ProjectServerSite[] ProjectServerApplication;
	}
	
	/// <summary>
	/// Each site has its own URL, description, team site databases and prefixes, plus a
	/// SiteCollection list whose items use the Site shape and TeamSiteDatabase items that use the
	/// TeamDatabase shape.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class WSSV2Site 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string URL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Description;
		
		
		[System.Xml.Serialization.XmlElementAttribute("TeamSiteDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public TeamDatabase[] TeamSiteDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute("PrefixList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public PrefixType[] PrefixList;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SiteCollection", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Site[] SiteCollection;
	}
	
	/// <summary>
	/// Names a database by DatabaseName and ServerName instead of a connection string, unlike
	/// Database. It serves both WSSV2Site team sites and SharePointV2PortalSite content databases,
	/// and its two counts are always written, as 0 when unset.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class TeamDatabase 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DatabaseName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ServerName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int WarningCount;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int MaximumCount;
	}
	
	/// <summary>
	/// Appears only as IndexService items inside SharePointV2PortalSite; all three fields are
	/// strings.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class V2IndexService 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PortalURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SearchServiceName;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SearchApplicationName;
	}
	
	/// <summary>
	/// A portal entry with three single Database children for the site, service and user profile
	/// stores, which stay null when absent. It also holds lists of index services and TeamDatabase
	/// content databases. IsPortalFederated and IsPortalCentral are always written, as false when
	/// unset.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pelvevel.com/SPIni")]
	public class SharePointV2PortalSite 
	{
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PortalURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VirtualServerURL;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool IsPortalFederated;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public bool IsPortalCentral;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database SiteDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database ServiceDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Database UserProfileDatabase;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string JobServerAddress;
		
		
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ID;
		
		
		[System.Xml.Serialization.XmlElementAttribute("IndexService", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public V2IndexService[] IndexService;
		
		
		[System.Xml.Serialization.XmlElementAttribute("SiteContentDatabase", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public TeamDatabase[] SiteContentDatabase;
	}
}
