/*
 * Backs up SharePoint 2010 list settings by extending the 2007 backup class with a list filter and
 * extra advanced-settings XML. FilterList first defers to the base filter, then also excludes a
 * list titled wfpub with the nocodepublic template. GetListAdvancedSettings appends elements to
 * the caller's XML string for grid editing, offline client, forms navigation and validation. It
 * then adds managed-keyword, metadata navigation and column default value settings, read by
 * reflection from the taxonomy and document management assemblies. Each reflective block has its
 * own catch, so a missing assembly, type or member skips only that block's elements.
 */
using System;

using System.Runtime.InteropServices;
using System.Data;
using System.Reflection;

using System.Security.Principal;
using System.Web;
using System.Web.Services;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;


//This assembly is new in SP2010 (specifically for taxonomy, managed metadata)
using Microsoft.SharePoint.Taxonomy;

using System.Xml.Xsl;
using System.Configuration.Assemblies;
using System.Xml.Serialization;
using System.DirectoryServices;




using Microsoft.SharePoint.Navigation;


namespace MOSS2010
{
    /// <summary>
    /// Fixed COM identity for the class, so COM callers bind to the same GUID on every build.
    /// </summary>
    [Guid("897BBE09-4AD2-4fb3-8B79-5BF4623266B2")]   
    public class SPBackupV4 : MOSS2007.SPBackupV3    
    {
        public SPBackupV4()
        {
        }

        ///exclude the public workflow library:
        protected override bool FilterList(SPList list)
        {
            // Anything the base class already filters stays filtered; the wfpub check below can
            // only add exclusions.
            if (base.FilterList(list) == true)
            {
                return true;
            }
            // Any exception while reading the title or template falls through to false, so the
            // list is kept.
            try
            {
                //if name is wfpub and templatetype is nocodepublic, return true
                if ((list.Title.ToLower() == "wfpub") && (list.BaseTemplate.ToString().ToLower() == "nocodepublic"))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Finds a public or non-public instance property by name; if no such property exists,
        /// GetProperty returns null and the GetValue call throws, which the callers' catch blocks
        /// absorb.
        /// </summary>
        object GetPrivatePropertyValue(object instance, string name)
        {
            Type type = instance.GetType();
            PropertyInfo info = type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return info.GetValue(instance, null);
        }        
        /// <summary>
        /// Appends to the string passed in rather than replacing it, so earlier content from the
        /// caller is kept; the elements below are appended in a fixed order.
        /// </summary>
        protected override void GetListAdvancedSettings(ref string xmlDataString, SPList list)
        {    
            //From SP2007:
            xmlDataString += "<DisableGridEditing>" + list.DisableGridEditing.ToString() + "</DisableGridEditing>";//(was read only in SP2003 SDK)
            xmlDataString += "<ExcludeFromOfflineClient>" + list.ExcludeFromOfflineClient.ToString() + "</ExcludeFromOfflineClient>";
            xmlDataString += "<NavigateForFormsPages>" + list.NavigateForFormsPages.ToString() + "</NavigateForFormsPages>";
            // Formula and message are HTML-encoded so markup characters in user text cannot break
            // the surrounding XML.
            xmlDataString += "<ValidationFormula>" + SPEncode.HtmlEncode(list.ValidationFormula) + "</ValidationFormula>";
            xmlDataString += "<ValidationMessage>" + SPEncode.HtmlEncode(list.ValidationMessage) + "</ValidationMessage>";

            //Managed Metadata:
            try
            {

                //"Enterprise Keywords" config 
                //"folksonomy configuration for a list"
                Assembly afile3 = Assembly.LoadWithPartialName("Microsoft.SharePoint.Taxonomy");
                // The type is resolved by name at run time, so a failure here or in the
                // constructor lands in the catch and no keyword elements are written.
                Type sptaxofile = afile3.GetType("Microsoft.SharePoint.Taxonomy.MetadataListFieldSettings");
                //ctor with one param, the SPList to be evaluated.
                object sptaxoinstance = sptaxofile.GetConstructor(new Type[] { typeof(SPList) }).Invoke(new object[] { list });
               
                // All three flags are non-public properties, hence NonPublic binding; a missing
                // property throws and skips the whole keyword block.
                bool bListHasKeywordsField = (bool)sptaxofile.GetProperty("ListHasKeywordsField", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sptaxoinstance, null);
                bool bEnableKeywordsField = (bool)sptaxofile.GetProperty("EnableKeywordsField", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sptaxoinstance, null);
                bool bEnableMetadataPromotion = (bool)sptaxofile.GetProperty("EnableMetadataPromotion", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sptaxoinstance, null);
                // Only true values are written: nothing appears when the list lacks the keywords
                // field, and a false flag is omitted rather than written as False.
                if (bListHasKeywordsField)
                {
                    xmlDataString += "<ListHasKeywordsField>True</ListHasKeywordsField>";
                    if (bEnableKeywordsField) { xmlDataString += "<EnableKeywordsField>True</EnableKeywordsField>"; }
                    if (bEnableMetadataPromotion) { xmlDataString += "<EnableMetadataPromotion>True</EnableMetadataPromotion>"; }
                }
            }
            catch
            {
            }
            

            //Metadata Nav Settings, aka Navigation Hierarchies
            //Microsoft.Office.DocumentManagement.MetadataNavigation 
            //Microsoft.Office.DocumentManagement.MetadataNavigation.MetadataNavigationSettings 
            try
            {

                // The assembly is loaded by partial name; if it fails to load, both
                // navigation settings and column defaults are skipped.
                Assembly afile4 = Assembly.LoadWithPartialName("Microsoft.Office.DocumentManagement");
                // The same one-element argument array serves as the navigation method's argument
                // and as the MetadataDefaults constructor's argument.
                object[] listArgs = new object[] { list };
                object mdret = null;
                try
                {
                    //GetMetadataNavigationSettings(), SaveMetadataNavigationSettings(), SetDefaultMetadata(), GetDefaultMetadata()
                    Type mdnavfile = afile4.GetType("Microsoft.Office.DocumentManagement.MetadataNavigation.MetadataNavigationSettings",
                                                                        true, true);
                    // The settings type is created with its parameterless constructor and the list
                    // is passed to the method call instead.
                    object mdnavinst = Activator.CreateInstance(mdnavfile);
                    mdret = mdnavfile.InvokeMember("GetMetadataNavigationSettings", BindingFlags.InvokeMethod, null,
                                                                        mdnavinst, listArgs);

                    bool bNavSettingsPresent = false;
                    // Both values are converted with ToString, so a null property value throws and
                    // skips the navigation elements.
                    string striisenabled = GetPrivatePropertyValue(mdret, "IsEnabled").ToString();
                    string strsettingsxml = GetPrivatePropertyValue(mdret, "SettingsXml").ToString();
                    // Compares the lowercased text of IsEnabled, so "True" and "true" both count
                    // as enabled.
                    if (striisenabled.ToLower() == "true")
                    {
                        bNavSettingsPresent = true;
                    }
                    if (bNavSettingsPresent)
                    {
                        xmlDataString += "<IsNavSettingsEnabled>True</IsNavSettingsEnabled>";
                        // The settings XML is encoded as text, so it is stored as escaped content
                        // inside this element, not as child elements.
                        xmlDataString += "<NavSettingsXml>" + SPEncode.HtmlEncode(strsettingsxml) + "</NavSettingsXml>";                        
                    }
                }
                catch
                {
                }


                //Column Default Value Settings:
                //Microsoft.Office.DocumentManagement.MetadataDefaults 
                try
                {
                    // Runs even if the navigation block failed, because that block has its own
                    // catch.
                    Type coldfltvalfile = afile4.GetType("Microsoft.Office.DocumentManagement.MetadataDefaults", true, true);
                    object coldfltvalinst = Activator.CreateInstance(coldfltvalfile, listArgs); //uses same params as ctor
                    object[] rootFolderArgs = new object[] { list.RootFolder };
                    // Defaults are read for the list's root folder only.
                    mdret = coldfltvalfile.InvokeMember("GetDefaultMetadata", BindingFlags.InvokeMethod, null, coldfltvalinst, rootFolderArgs);
                    //Pair is an System.Web.UI namespace object with properties 'First' and 'Second' that are objects.
                    System.Web.UI.Pair[] apairs = (System.Web.UI.Pair[])mdret;
                    // The index advances only after both elements of a pair are appended; for
                    // example, if First of the second of three pairs throws, its first line
                    // appends nothing, output holds indices 0 and 1, and the total is 2.
                    int numpairs = 0;
                    // An empty array writes nothing at all, not even a zero total.
                    if (apairs.Length > 0)
                    {
                        xmlDataString += "<IsColumnDefaultValuesEnabled>True</IsColumnDefaultValuesEnabled>";
                        foreach (System.Web.UI.Pair apair in apairs)
                        {
                            try
                            {
                                xmlDataString += @"<ColDfltVal_" + numpairs + @"_InternalName>" + SPEncode.HtmlEncode(apair.First.ToString()) + "</ColDfltVal_"+numpairs+@"_InternalName>";
                                xmlDataString += @"<ColDfltVal_" + numpairs + @"_Value>" + SPEncode.HtmlEncode(apair.Second.ToString()) + "</ColDfltVal_"+numpairs+@"_Value>";
                                numpairs++;
                            }
                            catch
                            {
                            }
                        }
                        // Written after the loop so it reports how many pairs were counted, which
                        // may be fewer than the array length.
                        xmlDataString += @"<TotalColDfltValFields>" + numpairs.ToString() + @"</TotalColDfltValFields>";
                    }
                }
                catch
                {
                }

                
                
            }
            catch
            {
            }              

        }

    }
}
