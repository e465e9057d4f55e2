/*
 * Serializes SharePoint metadata into flat, XML-style fragments appended to a caller-supplied
 * buffer. It covers the users of the current web, its site groups and roles, a list's permission
 * entries, and a list's field definitions. Each entity gets indexed element names such as
 * Group_0_Name, and each collection is followed by a Total element, so a reader can walk the
 * entries by index. Every exporter returns 0 on success and -1 when it catches an exception. The
 * web-level methods read the shared m_spWeb field, which must be set before they run, and the
 * field exporter calls the protected virtual hooks declared here, which derived classes can
 * override to add lookup, user or workflow output.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Specialized;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;
using SPDocInterface;
using System.Linq;


namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup, IDisposable
    {
        //Webs associated Users
        private Int32 GetWebUsers(ref String errExceptionMsg, ref StringBuilder xmlDataString)
        {
            // usersLoginName is reused as scratch storage for each text property of the current
            // user in turn, not only for the login name.
            string usersLoginName;
            // cUsers is both the index used in the element names and, after the loop, the value
            // written to TotalUsers; indexes run 0 to TotalUsers-1. cUserRoleTypes plays the same
            // part for one user's roles.
            Int32 cUsers = 0, cUserRoleTypes;

            try
            {
                // Reads the shared m_spWeb field, so a null or disposed web throws here and the
                // catch below turns that into -1.
                SPUserCollection allUsers = m_spWeb.AllUsers;
                foreach (SPUser spUser in allUsers)
                {
                    // Every text value passes through SPEncode.HtmlEncode, so markup characters in
                    // user data cannot break the fragment; a login such as a<b is written as
                    // a&lt;b.
                    usersLoginName = spUser.LoginName;
                    xmlDataString.AppendFormat("<User_{0}_LoginName>{1}</User_{2}_LoginName>", cUsers, SPEncode.HtmlEncode(usersLoginName), cUsers);
                    usersLoginName = spUser.Email;
                    xmlDataString.AppendFormat("<User_{0}_Email>{1}</User_{2}_Email>", cUsers, SPEncode.HtmlEncode(usersLoginName), cUsers);
                    usersLoginName = spUser.Name;
                    xmlDataString.AppendFormat("<User_{0}_Name>{1}</User_{2}_Name>", cUsers, SPEncode.HtmlEncode(usersLoginName), cUsers);
                    usersLoginName = spUser.Notes;
                    xmlDataString.AppendFormat("<User_{0}_Notes>{1}</User_{2}_Notes>", cUsers, SPEncode.HtmlEncode(usersLoginName), cUsers);

                    // Reset for each user so role indexes restart at 0. For example, user 0 with
                    // roles Reader and Contributor yields User_0_RoleType_0, User_0_RoleType_1 and
                    // Total_User_0_RoleTypes of 2.
                    cUserRoleTypes = 0;
                    SPRoleCollection userRoleCollection = spUser.Roles;
                    foreach (SPRole spRole in userRoleCollection)
                    {
                        xmlDataString.AppendFormat("<User_{0}_RoleType_{1}>{2}</User_{3}_RoleType_{4}>", cUsers, cUserRoleTypes, SPEncode.HtmlEncode(spRole.Name), cUsers, cUserRoleTypes);
                        cUserRoleTypes++;
                    }
                    // Written even when the user has no roles, giving a total of 0, so every user
                    // index has a matching total element.
                    xmlDataString.AppendFormat("<Total_User_{0}_RoleTypes>{1}</Total_User_{2}_RoleTypes>", cUsers, cUserRoleTypes, cUsers);
                    cUsers++;

                }
                // Appended only after the whole loop finishes. If an exception stops the loop
                // early, the elements already appended stay in the StringBuilder and this total is
                // missing.
                xmlDataString.AppendFormat("<TotalUsers>{0}</TotalUsers>", cUsers);
            }
            catch (Exception excep)
            {
                // The full exception text, including the stack trace, goes back through the ref
                // parameter; the return value alone signals the failure.
                errExceptionMsg = excep.ToString();
                return -1;
            }
            return 0;
        }

        //Webs Security  http://msdn2.microsoft.com/en-us/library/microsoft.sharepoint.spgroup.aspx
        protected virtual Int32 GetWebPermissions(ref String errExceptionMsg, ref StringBuilder xmlDataString)
        {
            // strTempSave is scratch storage, reassigned for each text property before it is
            // encoded and appended.
            string strTempSave;
            // Counts site groups and indexes their elements from 0; the roles section further down
            // keeps its own counter.
            Int32 cSiteGroups = 0;

            try
            {
                // The output has two sections in a fixed order: all groups with TotalGroups, then
                // all roles with TotalRoles.
                SPGroupCollection groupCollection = m_spWeb.SiteGroups;
                foreach (SPGroup group in groupCollection)
                {
                    strTempSave = group.Description;
                    xmlDataString.AppendFormat("<Group_{0}_Description>{1}</Group_{2}_Description>", cSiteGroups, SPEncode.HtmlEncode(strTempSave), cSiteGroups);
                    // IDs are numeric, so they are written without encoding.
                    xmlDataString.AppendFormat("<Group_{0}_ID>{1}</Group_{2}_ID>", cSiteGroups, group.ID, cSiteGroups);
                    strTempSave = group.Name;
                    xmlDataString.AppendFormat("<Group_{0}_Name>{1}</Group_{2}_Name>", cSiteGroups, SPEncode.HtmlEncode(strTempSave), cSiteGroups);

                    SPMember owner = group.Owner;
                    // Like content type, an SPMember either an SPUser or SPGroup
                    SPGroup spownerGroup = owner as SPGroup;
                    // A group owned by another group records that group's ID under OwnerGroupID.
                    // Otherwise the owner's ToString text is written under OwnerUser, so each
                    // group carries exactly one of the two owner elements.
                    if (spownerGroup != null)
                    {
                        xmlDataString.AppendFormat("<Group_{0}_OwnerGroupID>{1}</Group_{2}_OwnerGroupID>", cSiteGroups, spownerGroup.ID, cSiteGroups);
                    }
                    else
                    {
                        xmlDataString.AppendFormat("<Group_{0}_OwnerUser>{1}</Group_{2}_OwnerUser>", cSiteGroups, group.Owner.ToString(), cSiteGroups);
                    }

                    // Per-group member counter, reset for each group so member indexes restart at
                    // 0 under every group.
                    int cGroupUsers = 0;
                    SPUserCollection groupUsers = group.Users;
                    foreach (SPUser user in groupUsers)
                    {
                        strTempSave = user.LoginName;
                        xmlDataString.AppendFormat("<Group_{0}_User_{1}_LoginName>{2}</Group_{3}_User_{4}_LoginName>", cSiteGroups, cGroupUsers, SPEncode.HtmlEncode(strTempSave), cSiteGroups, cGroupUsers);
                        cGroupUsers++;
                    }
                    // Written even for a group with no users, giving a total of 0.
                    xmlDataString.AppendFormat("<Total_Group_{0}_Users>{1}</Total_Group_{2}_Users>", cSiteGroups, cGroupUsers, cSiteGroups);
                    cSiteGroups++;

                }
                xmlDataString.AppendFormat("<TotalGroups>{0}</TotalGroups>", cSiteGroups);

                // The role section starts only after TotalGroups has been written, so an exception
                // here leaves the complete group section in the buffer.
                Int32 cRoleTypes = 0;
                SPRoleCollection roleCollection = m_spWeb.Roles;
                foreach (SPRole role in roleCollection)
                {
                    strTempSave = role.Description;
                    xmlDataString.AppendFormat("<Role_{0}_Description>{1}</Role_{2}_Description>", cRoleTypes, SPEncode.HtmlEncode(strTempSave), cRoleTypes);
                    xmlDataString.AppendFormat("<Role_{0}_ID>{1}</Role_{2}_ID>", cRoleTypes, role.ID, cRoleTypes);
                    strTempSave = role.Name;
                    xmlDataString.AppendFormat("<Role_{0}_Name>{1}</Role_{2}_Name>", cRoleTypes, SPEncode.HtmlEncode(strTempSave), cRoleTypes);
                    // The permission mask is written as the enum's ToString text, not as a number.
                    xmlDataString.AppendFormat("<Role_{0}_PermissionMask>{1}</Role_{2}_PermissionMask>", cRoleTypes, role.PermissionMask.ToString(), cRoleTypes);

                    // Per-role member counter, reset for each role, mirroring the group member
                    // counter above.
                    int cRoleUsers = 0;
                    SPUserCollection roleUsers = role.Users;
                    foreach (SPUser user in roleUsers)
                    {
                        strTempSave = user.LoginName;
                        xmlDataString.AppendFormat("<Role_{0}_User_{1}_LoginName>{2}</Role_{3}_User_{4}_LoginName>", cRoleTypes, cRoleUsers, SPEncode.HtmlEncode(strTempSave), cRoleTypes, cRoleUsers);
                        cRoleUsers++;
                    }
                    xmlDataString.AppendFormat("<Total_Role_{0}_Users>{1}</Total_Role_{2}_Users>", cRoleTypes, cRoleUsers, cRoleTypes);
                    cRoleTypes++;

                }
                xmlDataString.AppendFormat("<TotalRoles>{0}</TotalRoles>", cRoleTypes);

            }
            catch (Exception excep)
            {
                errExceptionMsg = excep.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The base version always reports false; derived classes may override it.
        /// </summary>
        protected virtual Boolean IsListHasUniqueRoleAssignments( ref SPList list )
        {
            return false;
        }

        /// <summary>
        /// The base version always reports false; derived classes may override it.
        /// </summary>
        protected virtual Boolean IsDocLibEnabledForceCheckout( ref SPList list )
        {
            return false;
        }

        /// <summary>
        /// Hook for fields whose type is User, called from the field exporter with that field's
        /// buffer and index. The base version adds nothing.
        /// </summary>
        protected virtual void GetSPUserProperties(ref String xmlFieldString, SPField spFI, Int32 numFieldsAccessed)
        {
        }

        /// <summary>
        /// Called last by the field exporter with the shared output string. The base version
        /// appends nothing.
        /// </summary>
        protected virtual void GetSPWorkFlows(ref String errExceptionMsg, ref String xmlDataString, SPList list, Int32 listType)
        {
        }

        /// <summary>
        /// The base version writes nothing and reports success with 0.
        /// </summary>
        protected virtual Int32 GetListWorkFlowAssociations(ref String errExceptionMsg, ref String xmlDataString, SPList list, Int32 listType)
        {
            return 0;
        }
        //Shared functions
        private Int32 GetListPermissions(ref String errExceptionMsg, ref String xmlDataString, SPList list, Int32 listType)
        {
            // Reads the permission XML of the list and rewrites each Permission element as indexed
            // PermissionObject elements in the output string.
            try
            {
                // The permissions XML is read from an in-memory string, so the reader has no file
                // or network source of its own.
                XmlTextReader reader = new XmlTextReader(new StringReader(list.Permissions.Xml.ToString())); 
                Int32 NumObjects = 0;
       
                // With a null XmlResolver, external references in the permission XML are not
                // fetched while reading.
                reader.XmlResolver = null;
                // WhitespaceHandling.None stops whitespace nodes from reaching the loop, so only
                // real elements are checked.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // This first Read consumes the first node before the loop starts. The loop's own
                // Read then begins from the second node, so an element in that very first position
                // is never examined.
                reader.Read();
                while (reader.Read())
                {
                    // IsStartElement makes only opening tags count, so a closing Permission tag
                    // does not produce a second entry.
                    if (reader.Name.CompareTo("Permission") == 0 && reader.IsStartElement())
                    {
                        // The counter is incremented before use, so permission indexes start at 1,
                        // unlike the other exporters, which start at 0. With two entries the
                        // output has PermissionObject_1 and PermissionObject_2 and a
                        // TotalPermissionObjects of 2.
                        NumObjects++;
                        String aTag = "";
                        // Attribute values are copied as read. A missing attribute gives null from
                        // GetAttribute, which String.Format writes as an empty element.
                        aTag = String.Format("<PermissionObject_{0}_MemberId>{1}</PermissionObject_{2}_MemberId>", NumObjects, reader.GetAttribute("MemberID"), NumObjects);
                        xmlDataString = xmlDataString + aTag;
                        aTag = String.Format("<PermissionObject_{0}_Mask>{1}</PermissionObject_{2}_Mask>", NumObjects, reader.GetAttribute("Mask"), NumObjects);
                        xmlDataString = xmlDataString + aTag;
                        String isAUser = reader.GetAttribute("MemberIsUser");
                        aTag = String.Format("<PermissionObject_{0}_MemberIsUser>{1}</PermissionObject_{2}_MemberIsUser>", NumObjects, isAUser, NumObjects);
                        xmlDataString = xmlDataString + aTag;
                        // NA for WSS
                        aTag = String.Format("<PermissionObject_{0}_MemberGlobal>{1}</PermissionObject_{2}_MemberGlobal>", NumObjects, reader.GetAttribute("MemberGlobal"), NumObjects);
                        xmlDataString = xmlDataString + aTag;
                        // Only the exact text False chooses the role-name branch. True, any other
                        // spelling, or a missing attribute all take the UserLogin branch.
                        if (isAUser == "False")
                        {
                            aTag = String.Format("<PermissionObject_{0}_RoleName>{1}</PermissionObject_{2}_RoleName>", NumObjects, SPEncode.HtmlEncode(reader.GetAttribute("RoleName")), NumObjects);
                            xmlDataString = xmlDataString + aTag;
                        }
                        else
                        {
                            aTag = String.Format("<PermissionObject_{0}_UserLogin>{1}</PermissionObject_{2}_UserLogin>", NumObjects, SPEncode.HtmlEncode(reader.GetAttribute("UserLogin")), NumObjects);
                            xmlDataString = xmlDataString + aTag;
                        }
                    }
                }
                // Appended after the loop, so it equals the highest index written, or 0 when the
                // XML has no Permission elements.
                xmlDataString = xmlDataString + "<TotalPermissionObjects>" + NumObjects.ToString() + "</TotalPermissionObjects>";
 
            }
            catch
            {
                // This catch leaves errExceptionMsg untouched; the caller only gets -1. Anything
                // already added to the ref string stays in it.
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hook for Lookup fields, called after LookupField and LookupList are written. The base
        /// version adds nothing.
        /// </summary>
        protected virtual void GetLookupProperties(ref String xmlFieldString, SPFieldLookup spLU, Int32 numFieldsAccessed)
        {
        }

        private Int32 GetUserDefinedListProperties(ref String errExceptionMsg, ref String xmlDataString, SPList list, Int32 listType)
        {
            // NumObjects counts only the fields actually written, so field indexes stay dense even
            // when some fields are skipped.
            Int32 NumObjects = 0;
            // Holds the content-type marker elements. They are appended after TotalFields rather
            // than inside the field's own elements.
            String xmlRTFContentType = "";

            try
            {
                // Fields are visited by position through list.Fields, so the output order follows
                // the collection's order.
                for (int i = 0; i < list.Fields.Count; i++)
                {
                    // Each field is built in its own buffer and joined to the output only once
                    // finished, so a skipped field leaves nothing behind.
                    String xmlFieldString = "";
                    SPField fieldItem = list.Fields[i];

                    String fieldItemValue = fieldItem.Title;
                    //What if Nothing There??? Does not return a -1
                    if (fieldItemValue != null)
                    {
                        // A field is written only when both Title and InternalName are non-null. A
                        // field missing either is skipped completely and does not advance
                        // NumObjects.
                        xmlFieldString = String.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", NumObjects, SPEncode.HtmlEncode(fieldItemValue), NumObjects);
                        fieldItemValue = fieldItem.InternalName;
                        if (fieldItemValue != null)
                        {
                            xmlFieldString = xmlFieldString + String.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", NumObjects, SPEncode.HtmlEncode(fieldItemValue), NumObjects);
                            String fieldItemValueTemp = fieldItem.Description;
                            if (fieldItemValueTemp != null)
                            {
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", NumObjects, SPEncode.HtmlEncode(fieldItemValueTemp), NumObjects);
                            }

                            // From here fieldItemValueTemp holds the SPFieldType name that the
                            // type branches below compare against, while fieldItemValue still
                            // holds the InternalName, which the ContentType check uses.
                            fieldItemValueTemp = fieldItem.Type.ToString();
                            if (fieldItemValueTemp != null)
                            {
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", NumObjects, fieldItemValueTemp, NumObjects);
                            }
                            //If Choice type - then get specific options
                            if (fieldItemValueTemp == "Choice" || fieldItemValueTemp == "MultiChoice")
                            {
                                // The cast to SPFieldMultiChoice is used for both Choice and
                                // MultiChoice fields. The as-cast to SPFieldChoice succeeds only
                                // for the single-choice class, so EditFormat is written only in
                                // that case.
                                SPFieldMultiChoice SPFieldChoiceProperties = (SPFieldMultiChoice)fieldItem;
                                SPFieldChoice SPdropdownMenuProperties = SPFieldChoiceProperties as SPFieldChoice;

                                if (SPdropdownMenuProperties != null)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_EditFormat >{1}</Field_{2}_EditFormat>", NumObjects, SPdropdownMenuProperties.EditFormat.ToString(), NumObjects);
                                }

                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_FillInChoice >{1}</Field_{2}_FillInChoice>", NumObjects, SPFieldChoiceProperties.FillInChoice, NumObjects);
                                StringCollection ChoicesColl = SPFieldChoiceProperties.Choices;
                                int numChoices = 0;
                                // Choices are indexed from 0 in stored order. For example, Red and
                                // Blue produce Choice_0 and Choice_1 with a TotalChoices of 2.
                                while (numChoices < ChoicesColl.Count)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Choice_{1}>{2}</Field_{3}_Choice_{4}>", NumObjects, numChoices, SPEncode.HtmlEncode(ChoicesColl[numChoices]), NumObjects, numChoices);
                                    numChoices++;
                                }

                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", NumObjects, SPEncode.HtmlEncode(SPFieldChoiceProperties.DefaultFormula), NumObjects);
                                // The post-increment writes the count before adding one, and the
                                // added value is never read again.
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_TotalChoices>{1}</Field_{2}_TotalChoices>", NumObjects, numChoices++, NumObjects);
                            }
                            //If Content - again we need choices!
                            if (fieldItemValue == "ContentType")
                            {
                                // This matches on the InternalName, not the field type. If more
                                // than one field matched, the last one would overwrite this
                                // marker. ContentTypeFieldId records the index the field receives
                                // in this output.
                                xmlRTFContentType = "<IsContentTypeSet>true</IsContentTypeSet>";
                                xmlRTFContentType += String.Format("<ContentTypeFieldId>{0}</ContentTypeFieldId>", NumObjects);
                                if(list.ContentTypesEnabled == true)
                                {
                                    Int32 numChoices = 0;
                                    String defaultContentType = "";
                                    // The choices of the ContentType field are the list's content
                                    // types, and the first one becomes DefaultValue. With Document
                                    // and Folder the output has Choice_0 Document, Choice_1 Folder
                                    // and DefaultValue Document.
                                    foreach(SPContentType cType in list.ContentTypes)
                                    {
                                        if (numChoices == 0)
                                        {
                                            defaultContentType = cType.Name;
                                        }
                                        xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Choice_{1}>{2}</Field_{3}_Choice_{4}>", NumObjects, numChoices, SPEncode.HtmlEncode(cType.Name), NumObjects, numChoices);
                                        String choiceName = cType.Name;
                                        // A content type counts as visible only when a type with
                                        // the same Name appears in the root folder's
                                        // ContentTypeOrder. A match by name, not by ID, ends the
                                        // scan.
                                        bool bChoiceInOrder = false;
                                        try
                                        {
                                            foreach (SPContentType spCTOrder in list.RootFolder.ContentTypeOrder)
                                            {
                                                if (spCTOrder.Name == choiceName)
                                                {
                                                    bChoiceInOrder = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    bChoiceInOrder = false;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        
                                        }
                                        xmlFieldString = xmlFieldString + String.Format("<Field_{0}_IsVisible_{1}>{2}</Field_{3}_IsVisible_{4}>", NumObjects, numChoices, bChoiceInOrder, NumObjects, numChoices);
                                        numChoices++;
                                    }
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_TotalChoices>{1}</Field_{2}_TotalChoices>", NumObjects, numChoices, NumObjects);
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", NumObjects, SPEncode.HtmlEncode(defaultContentType), NumObjects);
                                }
                            }
                            //IF URL - Need DisplayFormat ( not sure how to get destination URL??)
                            if (fieldItemValueTemp == "URL")
                            {
                                // The field type name was already checked, so the direct cast
                                // relies on URL fields being SPFieldUrl instances.
                                SPFieldUrl spfuURL = (SPFieldUrl)fieldItem;
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", NumObjects, spfuURL.DisplayFormat, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Filterable>{1}</Field_{2}_Filterable>", NumObjects, spfuURL.Filterable, NumObjects);
                            }

                            if (fieldItemValueTemp == "Lookup")
                            {
                                SPFieldLookup spFluLookup = (SPFieldLookup)fieldItem;
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", NumObjects, spFluLookup.LookupField, NumObjects);
                                // LookupList is written through ToString without encoding; the
                                // derived hook then adds its own elements to the same field
                                // buffer.
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_LookupList>{1}</Field_{2}_LookupList>", NumObjects, spFluLookup.LookupList.ToString(), NumObjects);
                                GetLookupProperties(ref xmlFieldString, spFluLookup, NumObjects);
                            }

                            //If Calculated need Formulu, Currency, DateFormat, DisplayFormat, OutputType, ShowAsPercentage
                            if (fieldItemValueTemp == "Calculated")
                            {
                                // Calculated fields export their formula, encoded, together with
                                // the output and formatting settings as their ToString text.
                                SPFieldCalculated spfcCalc = (SPFieldCalculated)fieldItem;
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Formula>{1}</Field_{2}_Formula>", NumObjects, SPEncode.HtmlEncode(spfcCalc.Formula), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", NumObjects, spfcCalc.Currency.ToString(), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DateFormat>{1}</Field_{2}_DateFormat>", NumObjects, spfcCalc.DateFormat.ToString(), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", NumObjects, spfcCalc.DisplayFormat.ToString(), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_OutputType>{1}</Field_{2}_OutputType>", NumObjects, spfcCalc.OutputType.ToString(), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", NumObjects, spfcCalc.ShowAsPercentage.ToString(), NumObjects);
                            }
                            //If Currency - need specific options
                            if (fieldItemValueTemp == "Currency")
                            {
                                SPFieldCurrency spfcCurrency = (SPFieldCurrency)fieldItem;
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", NumObjects, spfcCurrency.Currency, NumObjects);
                                String sMinVal = spfcCurrency.MinimumValue.ToString();

                                // A bound whose double text uses exponent notation is left out. A
                                // bound of 10 is written, while a value printed as
                                // -1.79769313486232E+308 contains E and is omitted.
                                if (sMinVal.IndexOf("E") == -1)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", NumObjects, sMinVal, NumObjects);
                                }
                                sMinVal = spfcCurrency.MaximumValue.ToString();
                                if (sMinVal.IndexOf("E") == -1)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", NumObjects, sMinVal, NumObjects);
                                }
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", NumObjects, spfcCurrency.DisplayFormat.ToString(), NumObjects);
                                // The currency default goes under CurrencyDefaultValue. The
                                // generic DefaultValue below is written as well when the field has
                                // one.
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_CurrencyDefaultValue>{1}</Field_{2}_CurrencyDefaultValue>", NumObjects, spfcCurrency.DefaultValue, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", NumObjects, SPEncode.HtmlEncode(spfcCurrency.DefaultFormula), NumObjects);
                            }
                            //If GridChoice - special properties
                            if (fieldItemValueTemp == "GridChoice")
                            {
                                // Grid start and end numbers use the same exponent filter as the
                                // currency bounds, so either bound may be missing from the output.
                                SPFieldRatingScale SPFieldGridProperties = (SPFieldRatingScale)fieldItem;
                                String sValue = SPFieldGridProperties.GridEndNumber.ToString();
                                if (sValue.IndexOf("E") == -1)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridEndNumber>{1}</Field_{2}_GridEndNumber>", NumObjects, sValue, NumObjects);
                                }

                                sValue = SPFieldGridProperties.GridStartNumber.ToString();
                                if (sValue.IndexOf("E") == -1)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridStartNumber>{1}</Field_{2}_GridStartNumber>", NumObjects, sValue, NumObjects);
                                }
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridNAOptionText>{1}</Field_{2}_GridNAOptionText>", NumObjects, SPEncode.HtmlEncode(SPFieldGridProperties.GridNAOptionText), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridTextRangeLow>{1}</Field_{2}_GridTextRangeLow>", NumObjects, SPEncode.HtmlEncode(SPFieldGridProperties.GridTextRangeLow), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridTextRangeAverage>{1}</Field_{2}_GridTextRangeAverage>", NumObjects, SPEncode.HtmlEncode(SPFieldGridProperties.GridTextRangeAverage), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridTextRangeHigh>{1}</Field_{2}_GridTextRangeHigh>", NumObjects, SPEncode.HtmlEncode(SPFieldGridProperties.GridTextRangeHigh), NumObjects);

                                // Grid choices use their own GridChoice element names and
                                // TotalGridChoices, so they stay apart from ordinary Choice
                                // entries.
                                StringCollection ChoicesColl = SPFieldGridProperties.Choices;
                                int numChoices = 0;
                                while (numChoices < ChoicesColl.Count)
                                {
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_GridChoice_{1}>{2}</Field_{3}_GridChoice_{4}>", NumObjects, numChoices, SPEncode.HtmlEncode(ChoicesColl[numChoices]), NumObjects, numChoices);
                                    numChoices++;
                                }
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_TotalGridChoices>{1}</Field_{2}_TotalGridChoices>", NumObjects, numChoices++, NumObjects);
                            }
                            //If Number - need properties
                            if (fieldItemValueTemp == "Number")
                            {
                                SPFieldNumber SPFieldNumproperties = (SPFieldNumber)fieldItem;
                                // Number bounds are written as String.Format renders them, without
                                // the exponent filter applied to currency and grid values.
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", NumObjects, SPFieldNumproperties.MinimumValue, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", NumObjects, SPFieldNumproperties.MaximumValue, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", NumObjects, SPFieldNumproperties.DisplayFormat, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", NumObjects, SPFieldNumproperties.ShowAsPercentage.ToString(), NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", NumObjects, SPEncode.HtmlEncode(SPFieldNumproperties.DefaultFormula), NumObjects);
                            }
                            //If Text or Note, get MaxLength
                            if (fieldItemValueTemp == "Text" || fieldItemValueTemp == "Note")
                            {
                                // The runtime type checks guard the casts. Text-specific values
                                // are written only for an SPFieldText, and multi-line properties
                                // only for an SPFieldMultiLineText.
                                if (fieldItem is SPFieldText)
                                {
                                    SPFieldText SPFieldTextproperties = (SPFieldText)fieldItem;
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_MaxLength>{1}</Field_{2}_MaxLength>", NumObjects, SPFieldTextproperties.MaxLength, NumObjects);
                                    xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", NumObjects, SPEncode.HtmlEncode(SPFieldTextproperties.DefaultFormula), NumObjects);
                                }
                                // Only if Note is Multi Line I.e RichText or EnhancedRichText or RestrictedRichText
                                if (fieldItem is SPFieldMultiLineText)
                                {
                                    // The field buffer and the error message are both passed by
                                    // ref, so that call can append to this field's output and set
                                    // errExceptionMsg.
                                    GetMultiLineTextFieldProperties(ref xmlFieldString, ref errExceptionMsg, fieldItem, NumObjects);
                                }
                            }
                            //DateTime Properties
                            if (fieldItemValueTemp == "DateTime")
                            {
                                SPFieldDateTime SPFieldDTproperties = (SPFieldDateTime)fieldItem;
                                // A failure reading DisplayFormat is swallowed, so CalendarType
                                // and DefaultFormula are still written for the field.
                                try
                                {
                                    String sDataTime = SPFieldDTproperties.DisplayFormat.ToString();
                                    if (sDataTime != null && sDataTime.Length > 0)
                                    {
                                        xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", NumObjects, sDataTime, NumObjects);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString();
                                }
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_CalendarType>{1}</Field_{2}_CalendarType>", NumObjects, SPFieldDTproperties.CalendarType, NumObjects);
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", NumObjects, SPEncode.HtmlEncode(SPFieldDTproperties.DefaultFormula), NumObjects);
                            }
                            //SPUser Properties
                            if (fieldItemValueTemp == "User")
                            {
                                // Only the virtual hook handles User fields; the base version adds
                                // nothing to the buffer.
                                GetSPUserProperties(ref xmlFieldString, fieldItem, NumObjects);
                            }

                            // Checked for every field type. A field that already wrote a
                            // type-specific default can therefore also carry this generic
                            // DefaultValue element.
                            String tempString2 = fieldItem.DefaultValue;
                            if (tempString2 != null)
                            {
                                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", NumObjects, SPEncode.HtmlEncode(tempString2), NumObjects);
                            }
                            xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Required>{1}</Field_{2}_Required>", NumObjects, fieldItem.Required, NumObjects);
                            // The index advances only after the field's buffer is complete. An
                            // exception thrown earlier discards that field, while fields appended
                            // before it remain in the ref string.
                            NumObjects++;
                            xmlDataString = xmlDataString + xmlFieldString;
                        }
                    }
                }
                // TotalFields equals the number of fields written, so valid indexes run from 0 to
                // TotalFields-1.
                xmlDataString = xmlDataString + "<TotalFields>";
                xmlDataString = xmlDataString + NumObjects.ToString();
                xmlDataString = xmlDataString + "</TotalFields>";
                // The content-type marker follows TotalFields and is added only when a ContentType
                // field was found.
                if (xmlRTFContentType != "")
                {
                    xmlDataString = xmlDataString + xmlRTFContentType;
                }
                //WorkFlow
                GetSPWorkFlows(ref errExceptionMsg, ref xmlDataString, list, listType);
            }
            catch
            {
                // This catch does not set errExceptionMsg, so any message in it came from a call
                // made earlier during the export.
                return -1;
            }
            return 0;
        }

        protected virtual int GetSPVersion()
        {
            // The base version returns 2; derived classes may override it to return another value.
            return 2;
        }
    }
}
