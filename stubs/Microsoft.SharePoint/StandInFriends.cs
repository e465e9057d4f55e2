// Stands in for the document server (Microsoft.SharePoint.dll): the other stood-in server assemblies keep their
// objects in the same farm.xml, so they see the farm store.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Microsoft.SharePoint.Portal")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Microsoft.Office.Server")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("mssctlbm")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Microsoft.SharePoint.Taxonomy")]
