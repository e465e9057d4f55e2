/*
 * Serializes SharePoint permission and list-schema data into flat strings of XML-style elements.
 * Their names carry running indexes, such as Group_0_Name or Field_3_Title, and each section ends
 * with a Total element giving how many indexed items precede it. GetWebPermissions reads the site
 * groups and roles of m_spWeb into a StringBuilder, while GetListPermissions and
 * GetUserDefinedListProperties each read one SPList and append to a string. All three only append
 * to a buffer the caller supplies and return 0 on success or -1 after catching any exception, so
 * they need no fixed call order. Several virtual members return fixed defaults or do nothing; two
 * are called from the field loop and one after it, so a derived class can add user, lookup and
 * workflow output.
 */
using System;
using System.DirectoryServices;
using System.Security;
using System.CodeDom;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Security.Principal;
using System.Reflection.Emit;
using System.IO;
using System.Xml;
using System.Collections.Specialized;
using System.Collections.Generic;

using System.Text;



namespace SP2K3DocServer
{
	public partial class SPBackup : SPDocInterface.ISPBackup, IDisposable
	{
		/// <summary>
		/// Writes the site groups and then the roles of m_spWeb as indexed elements, each followed
		/// by its member logins and a per-item user count, with a grand total after each section.
		/// On any exception it stores e.ToString() in errExceptionMsg and returns -1, and whatever
		/// was appended before the failure stays in the builder.
		/// </summary>
		protected virtual int GetWebPermissions(ref string errExceptionMsg, ref StringBuilder xmlDataString)
		{
			try 
			{
				// groupDesc is reused as scratch space for every text value passed through
				// HtmlEncode, not only descriptions.
				string groupDesc = "";
				// x indexes groups from 0, so after the loop it equals the group count: two groups
				// give Group_0_..., Group_1_... and TotalGroups 2.
				int x=0;

				SPGroupCollection gc = m_spWeb.SiteGroups;
				foreach(SPGroup sg in gc)
				{
					groupDesc = sg.Description;
					// Both the start and end tag embed x, so every element name is unique per
					// group, and user text is HtmlEncoded so markup characters cannot break the
					// fragment.
					xmlDataString.AppendFormat("<Group_{0}_Description>{1}</Group_{2}_Description>",x, SPEncode.HtmlEncode(groupDesc) , x);

					xmlDataString.AppendFormat("<Group_{0}_ID>{1}</Group_{2}_ID>",x, sg.ID, x);
					
                    groupDesc = sg.Name;
					xmlDataString.AppendFormat("<Group_{0}_Name>{1}</Group_{2}_Name>",x, SPEncode.HtmlEncode(groupDesc), x);
					
					SPMember UserOrGroup = sg.Owner;

					// could be a User or a Group, lets find out
					SPGroup grpOwner = UserOrGroup as SPGroup;
					// A group owner and a user owner are written under different element names, so
					// a reader can tell the two cases apart by tag alone.
					if (grpOwner!=null)
						xmlDataString.AppendFormat("<Group_{0}_OwnerGroupID>{1}</Group_{2}_OwnerGroupID>",x, ((SPMember)grpOwner).ID, x);
					else
						xmlDataString.AppendFormat("<Group_{0}_OwnerUser>{1}</Group_{2}_OwnerUser>",x, sg.Owner.ToString(),x);

                    
					// get group users
					int z=0;
					// z restarts at 0 for every group, so user indexes are local to their group:
					// Group_1_User_0_LoginName is the first user of the second group.
					SPUserCollection uc = sg.Users;

					foreach( SPUser user in uc )
					{
						groupDesc = user.LoginName;
						xmlDataString.AppendFormat("<Group_{0}_User_{1}_LoginName>{2}</Group_{3}_User_{4}_LoginName>", x, z, SPEncode.HtmlEncode(groupDesc), x, z);
						z++;

					}

					// After the inner loop z equals the number of users written, which gives a
					// reader the bound for that group's User_n elements.
					xmlDataString.AppendFormat("<Total_Group_{0}_Users>{1}</Total_Group_{2}_Users>",x, z, x);

					x++;
				}

				// Written even when there are no groups, in which case the value is 0.
				xmlDataString.AppendFormat("<TotalGroups>{0}</TotalGroups>",x);

				// x is reset so role indexes also start at 0, independent of how many groups were
				// written.
				x=0;

				// Roles == PermissionLevels in STSADM.EXE
				SPRoleCollection rc = m_spWeb.Roles;

				foreach( SPRole sr in rc )
				{
					groupDesc = sr.Description;
					xmlDataString.AppendFormat("<Role_{0}_Description>{1}</Role_{2}_Description>",x, SPEncode.HtmlEncode(groupDesc) , x);

					xmlDataString.AppendFormat("<Role_{0}_ID>{1}</Role_{2}_ID>",x, sr.ID, x);

					groupDesc = sr.Name;
					xmlDataString.AppendFormat("<Role_{0}_Name>{1}</Role_{2}_Name>",x, SPEncode.HtmlEncode(groupDesc), x);
					
					xmlDataString.AppendFormat("<Role_{0}_PermissionMask>{1}</Role_{2}_PermissionMask>",x, sr.PermissionMask.ToString(), x);

                    
					// get role users
					int z=0;
					// Role members are indexed exactly like group members, with z restarted for
					// each role.
					SPUserCollection uc = sr.Users;

					foreach( SPUser user in uc )
					{
						groupDesc = user.LoginName;

						xmlDataString.AppendFormat("<Role_{0}_User_{1}_LoginName>{2}</Role_{3}_User_{4}_LoginName>", x, z, SPEncode.HtmlEncode(groupDesc), x, z);

						z++;
					}

					xmlDataString.AppendFormat("<Total_Role_{0}_Users>{1}</Total_Role_{2}_Users>",x, z, x);

					x++;
				}

				// Closes the role section and, like TotalGroups, appears with 0 when the web has
				// no roles.
				xmlDataString.AppendFormat("<TotalRoles>{0}</TotalRoles>",x);
			} 
			catch (Exception e) 
			{
				errExceptionMsg = e.ToString();
				return -1;
			}
			return 0;
			

		} // end of GetWebPermissions
		

		/// <summary>
		/// Returns false unconditionally; because it is virtual, a derived class can replace it
		/// with a real check.
		/// </summary>
		protected virtual bool IsListHasUniqueRoleAssignments(ref SPList list) {
			
				return false;
				
		} // end of IsListHasUniqueRoleAssignments

		/// <summary>
		/// Same pattern: false unless a derived class overrides it.
		/// </summary>
		protected virtual bool IsDocLibEnabledForceCheckout(ref SPList list) {
			return false;
		}
		
		/// <summary>
		/// Empty hook called for each "User" field in GetUserDefinedListProperties; an override can
		/// append to xmlFieldString using the same Field_n index.
		/// </summary>
		protected virtual void GetSPUserProperties(ref string xmlFieldString, SPField spFI, int numFieldsAccessed)
		{ }

		/// <summary>
		/// Empty hook called once per list after TotalFields has been written; an override would
		/// append its output to xmlDataString.
		/// </summary>
		protected virtual void GetSPWorkFlows(ref string errExceptionMsg, ref string xmlDataString, SPList list, int listType)
		{ }

		protected virtual int GetListWorkFlowAssociations(ref string errExceptionMsg, ref string xmlDataString, SPList list, int listType)
		{
			// Windows SharePoint Services does not support work flows. This is only implemented by MOSS 
			return 0;

		}


		/// <summary>
		/// Copies each Permission element of the list's permission XML into numbered
		/// PermissionObject elements. Role names and user logins are HtmlEncoded; other attribute
		/// values are copied as they are.
		/// Returns -1 on any error, with errExceptionMsg left unset.
		/// </summary>
		private int GetListPermissions(ref string errExceptionMsg , ref string xmlDataString,  SPList list, int listType) 
		{
	        try 
			{
                // The list's permission XML is re-parsed with a forward-only reader that is read
                // exactly once.
                XmlTextReader r = new XmlTextReader(new StringReader(list.Permissions.Xml.ToString()));
				// A null XmlResolver stops the reader from resolving external resources referenced
				// by the XML.
				r.XmlResolver = null;
				// c is incremented before use, so numbering starts at 1 here, unlike the 0-based
				// Group, Role and Field indexes: three Permission elements give PermissionObject_1
				// to _3 and TotalPermissionObjects 3.
				int c = 0;
				// Whitespace nodes are skipped, so each Read moves only between meaningful nodes.
				r.WhitespaceHandling = WhitespaceHandling.None;

				// The first Read lands on the root element; the loop then walks every following
				// node, and only Permission start tags produce output.
				r.Read ();			// reads the root node

				while (r.Read ()) 
				{

					// IsStartElement excludes the matching end tag, so each Permission element is
					// counted once.
					if (r.Name.CompareTo("Permission")==0 && r.IsStartElement())	// "Permission"
					{
						// memberid
						c++;
						
						string tmpStr = "";

						// GetAttribute returns null for a missing attribute, and String.Format
						// writes null as an empty string, so an absent attribute yields an empty
						// element rather than an error.
						tmpStr = String.Format("<PermissionObject_{0}_MemberId>{1}</PermissionObject_{2}_MemberId>",c,r.GetAttribute("MemberID") , c);
							
						xmlDataString += tmpStr;

						// mask
						tmpStr = "";
						tmpStr = String.Format("<PermissionObject_{0}_Mask>{1}</PermissionObject_{2}_Mask>",c, r.GetAttribute("Mask"), c);
						xmlDataString += tmpStr;

						// Is membership of users (false if members of a global/site group)
                        string memberIsUser = r.GetAttribute("MemberIsUser");
						
						tmpStr = "";
						tmpStr = String.Format("<PermissionObject_{0}_MemberIsUser>{1}</PermissionObject_{2}_MemberIsUser>",c,memberIsUser , c);
						xmlDataString += tmpStr;

						// isGlobal(Site Group) or not
						tmpStr = "";
						tmpStr = String.Format("<PermissionObject_{0}_MemberGlobal>{1}</PermissionObject_{2}_MemberGlobal>",c, r.GetAttribute("MemberGlobal"), c);
						xmlDataString += tmpStr;


						// Role name given to Site group
                        if (memberIsUser == "False")
						{
							tmpStr = "";
							// Reached only when MemberIsUser is exactly "False"; any other value,
							// including a missing attribute, falls to the UserLogin branch.
							tmpStr = String.Format("<PermissionObject_{0}_RoleName>{1}</PermissionObject_{2}_RoleName>", c, SPEncode.HtmlEncode(r.GetAttribute("RoleName")), c);
							xmlDataString += tmpStr;
						} 
						else // UserLogin name
						{
							tmpStr = "";
							tmpStr = String.Format("<PermissionObject_{0}_UserLogin>{1}</PermissionObject_{2}_UserLogin>", c, SPEncode.HtmlEncode(r.GetAttribute("UserLogin")), c);
							xmlDataString += tmpStr;

						}  

					}


				}

				// Appended after the loop, so it is present even when the XML holds no Permission
				// element.
				xmlDataString += "<TotalPermissionObjects>"+c.ToString()+"</TotalPermissionObjects>";

    		}	
			catch 
			{
				return -1;
			}
	        return 0;

		} // end of GetListPermissions

		protected virtual void GetLookupProperties(ref string xmlFieldString, SPFieldLookup spLU, int numFieldsAccessed)
		{ }

		/// <summary>
		/// Writes one indexed block per list field with type-specific properties, then TotalFields,
		/// an optional content-type marker and whatever GetSPWorkFlows adds. On any exception it
		/// returns -1 without setting errExceptionMsg itself, keeping the fields already appended
		/// in xmlDataString.
		/// </summary>
		private int GetUserDefinedListProperties(ref string errExceptionMsg, ref string xmlDataString,  SPList list, int listType )
		{
			// Counts only fields actually written, so indexes stay contiguous: if the second of
			// three fields has a null Title, the others become Field_0 and Field_1 and TotalFields
			// is 2.
			int numFieldsAccessed = 0;
			// Holds the content-type marker until after TotalFields, because the ID it records is
			// an output index known only while the field is processed.
			string moss_listCTProps = "";
			try 
			{
				// read fields
				// SPList.Fields(int) returns list fields, all of them, even the hidden ones
				for(int i=0; i<list.Fields.Count; i++)
				{

					// Each field's elements collect in tmpStr and are appended only once the field
					// is complete, so a field skipped by continue leaves no partial output.
					string tmpStr = ""; 
					SPField spFI;
					spFI = list.Fields[i];


					string fldTitle = spFI.Title;
                    if (fldTitle == null)
					{
						continue;
					}
					else
					{
						tmpStr = String.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", numFieldsAccessed, SPEncode.HtmlEncode(fldTitle), numFieldsAccessed);

						string fldIntName = spFI.InternalName;
						if (fldIntName == null)
						{
							// A null InternalName discards the Title already formatted in tmpStr
							// and leaves the index unchanged.
							continue;
						}

						tmpStr += String.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", numFieldsAccessed, SPEncode.HtmlEncode(fldIntName), numFieldsAccessed);

						string fldDesc = spFI.Description;
						// A null description simply omits the Description element.
						if (fldDesc != null)
						{
							tmpStr += String.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", numFieldsAccessed, SPEncode.HtmlEncode(fldDesc), numFieldsAccessed);
						}
						
                        string fldTypeName = spFI.Type.ToString();
						if (fldTypeName != null)
						{
							tmpStr += String.Format("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", numFieldsAccessed, fldTypeName, numFieldsAccessed);
						}
						// check if it is MultiChoice
						// There is also another way to do this: using the Results from spFI.XMLDefinition nodes.
						if ( fldTypeName == "Choice" | fldTypeName == "MultiChoice")
						{
							// Choice and MultiChoice fields are both handled as
							// SPFieldMultiChoice; the as cast to SPFieldChoice succeeds only for
							// single-choice fields, so only they get EditFormat.
							SPFieldMultiChoice spFIMC = (SPFieldMultiChoice)spFI;
							SPFieldChoice spFIC = spFIMC as SPFieldChoice;
							if (spFIC!=null)
							{
								tmpStr += String.Format("<Field_{0}_EditFormat >{1}</Field_{2}_EditFormat>", numFieldsAccessed, spFIC.EditFormat.ToString(), numFieldsAccessed);
							}

							tmpStr += String.Format("<Field_{0}_FillInChoice >{1}</Field_{2}_FillInChoice>", numFieldsAccessed, spFIMC.FillInChoice.ToString(), numFieldsAccessed);

							StringCollection spFIMC_choices = spFIMC.Choices;
							int i3;
							for(i3=0; i3<spFIMC_choices.Count; i3++)
							{
								tmpStr += String.Format("<Field_{0}_Choice_{1}>{2}</Field_{3}_Choice_{4}>",numFieldsAccessed, i3, SPEncode.HtmlEncode(spFIMC_choices[i3]), numFieldsAccessed, i3);
							}

							tmpStr += String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(spFIMC.DefaultFormula), numFieldsAccessed);
							// i3++ is a post-increment, so the value written is the loop's final
							// i3, which equals the choice count: three choices give Choice_0 to
							// Choice_2 and TotalChoices 3.
							tmpStr += String.Format("<Field_{0}_TotalChoices>{1}</Field_{2}_TotalChoices>", numFieldsAccessed, i3++ , numFieldsAccessed);						// keeps track of # of choices following (overflow protection)
						}

						if (fldIntName == "ContentType")
						{
							moss_listCTProps = "<IsContentTypeSet>true</IsContentTypeSet>";
							// ContentTypeFieldId records the output index, not the position in
							// list.Fields; if several fields had this internal name, the last one
							// would be kept.
							moss_listCTProps += String.Format("<ContentTypeFieldId>{0}</ContentTypeFieldId>", numFieldsAccessed);

						}

						// check if Url (SPFieldUrl) Type    "URL"
						if (fldTypeName == "URL")
						{
							SPFieldUrl spFIURL = (SPFieldUrl)spFI;
							
							tmpStr += String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", numFieldsAccessed, spFIURL.DisplayFormat, numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_Filterable>{1}</Field_{2}_Filterable>", numFieldsAccessed, spFIURL.Filterable, numFieldsAccessed);
						}

						if (fldTypeName == "Lookup")
						{
							SPFieldLookup spFILU = (SPFieldLookup)spFI;
							
							tmpStr += String.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", numFieldsAccessed, spFILU.LookupField, numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_LookupList>{1}</Field_{2}_LookupList>", numFieldsAccessed, spFILU.LookupList.ToString(), numFieldsAccessed);

							// The hook gets the same tmpStr and index, so anything it adds stays
							// inside this field's block.
							GetLookupProperties(ref tmpStr, spFILU, numFieldsAccessed);

						}

						// check if Calculated (SPFieldCalculated) Type   // "Calculated"
						if (fldTypeName == "Calculated")
						{
							SPFieldCalculated spFICalc = (SPFieldCalculated)spFI;
							tmpStr += String.Format("<Field_{0}_Formula>{1}</Field_{2}_Formula>", numFieldsAccessed, SPEncode.HtmlEncode(spFICalc.Formula), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", numFieldsAccessed, spFICalc.Currency.ToString(), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_DateFormat>{1}</Field_{2}_DateFormat>", numFieldsAccessed, spFICalc.DateFormat.ToString(), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", numFieldsAccessed, spFICalc.DisplayFormat.ToString(), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_OutputType>{1}</Field_{2}_OutputType>", numFieldsAccessed, spFICalc.OutputType.ToString(), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", numFieldsAccessed, spFICalc.ShowAsPercentage.ToString(), numFieldsAccessed);

						}

						// check if Currency (SPFieldCurrency) Type     // "Currency"
						if (fldTypeName == "Currency")
						{
							SPFieldCurrency spFICurr = (SPFieldCurrency)spFI;
							tmpStr += String.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", numFieldsAccessed, spFICurr.Currency, numFieldsAccessed);
							
							// Minimum and maximum are written only when their string form has no
							// "E", so values printed in exponent notation, such as 1E+308, are
							// left out.
							string xpxStr = spFICurr.MinimumValue.ToString();
							if (xpxStr.IndexOf("E") == -1)
								tmpStr += String.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", numFieldsAccessed, xpxStr, numFieldsAccessed );
							// Casting to SPFieldNumber reads the base-class MaximumValue and
							// DisplayFormat.
							xpxStr = ((SPFieldNumber)spFICurr).MaximumValue.ToString();
							if (xpxStr.IndexOf("E") == -1)
								tmpStr += String.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", numFieldsAccessed, xpxStr, numFieldsAccessed );

							xpxStr = ((SPFieldNumber)spFICurr).DisplayFormat.ToString();   // this is an enum type
							tmpStr += String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", numFieldsAccessed, xpxStr , numFieldsAccessed);
						
							tmpStr += String.Format("<Field_{0}_CurrencyDefaultValue>{1}</Field_{2}_CurrencyDefaultValue>", numFieldsAccessed, spFICurr.DefaultValue, numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(spFICurr.DefaultFormula), numFieldsAccessed);
							
						}
						
			
						// check if GridChoice (SPFieldRatingScale) Type      // GridChoice
						if (fldTypeName == "GridChoice")
						{
							SPFieldRatingScale spFIGrid = (SPFieldRatingScale)spFI;
							string xpxStr3 = spFIGrid.GridEndNumber.ToString();
							// The same exponent filter applies to the grid end and start numbers.
							if (xpxStr3.IndexOf("E") == -1)
								tmpStr += String.Format("<Field_{0}_GridEndNumber>{1}</Field_{2}_GridEndNumber>", numFieldsAccessed, xpxStr3, numFieldsAccessed );
							xpxStr3 = spFIGrid.GridStartNumber.ToString();
							if (xpxStr3.IndexOf("E") == -1)
								tmpStr += String.Format("<Field_{0}_GridStartNumber>{1}</Field_{2}_GridStartNumber>", numFieldsAccessed, xpxStr3 , numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_GridNAOptionText>{1}</Field_{2}_GridNAOptionText>", numFieldsAccessed, SPEncode.HtmlEncode(spFIGrid.GridNAOptionText), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_GridTextRangeLow>{1}</Field_{2}_GridTextRangeLow>", numFieldsAccessed, SPEncode.HtmlEncode(spFIGrid.GridTextRangeLow), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_GridTextRangeAverage>{1}</Field_{2}_GridTextRangeAverage>", numFieldsAccessed, SPEncode.HtmlEncode(spFIGrid.GridTextRangeAverage), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_GridTextRangeHigh>{1}</Field_{2}_GridTextRangeHigh>", numFieldsAccessed, SPEncode.HtmlEncode(spFIGrid.GridTextRangeHigh), numFieldsAccessed);

							StringCollection spFIGrid_choices = spFIGrid.Choices;

							int i3;
							for(i3=0; i3<spFIGrid_choices.Count; i3++)
							{
								tmpStr += String.Format("<Field_{0}_GridChoice_{1}>{2}</Field_{3}_GridChoice_{4}>",numFieldsAccessed, i3, SPEncode.HtmlEncode(spFIGrid_choices[i3]), numFieldsAccessed, i3);
							}
							// As with choices, the total written equals the number of GridChoice
							// elements above it.
							tmpStr += String.Format("<Field_{0}_TotalGridChoices>{1}</Field_{2}_TotalGridChoices>", numFieldsAccessed, i3++ , numFieldsAccessed);						// keeps track of # of choices following (overflow protection)
						}

						// check if Number Type        // "Number"
						if (fldTypeName == "Number")
						{
							SPFieldNumber spFInum = (SPFieldNumber)spFI;
						
							// Unlike the Currency branch, Number fields write minimum and maximum
							// without the exponent filter.
							tmpStr += String.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", numFieldsAccessed, spFInum.MinimumValue, numFieldsAccessed );
							tmpStr += String.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", numFieldsAccessed, spFInum.MaximumValue, numFieldsAccessed );
							tmpStr += String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", numFieldsAccessed, spFInum.DisplayFormat, numFieldsAccessed );

							tmpStr += String.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", numFieldsAccessed, spFInum.ShowAsPercentage.ToString(), numFieldsAccessed);
							tmpStr += String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(spFInum.DefaultFormula), numFieldsAccessed);
						}
											
						// check if Text Type             // "Text"
						if (fldTypeName == "Text" | fldTypeName == "Note")
						{
							// Text and Note share this branch; the two type checks are
							// independent, so either, both or neither property set may be added.
							if (spFI as SPFieldText != null)
							{
								SPFieldText spFItxt = (SPFieldText)spFI;
								tmpStr += String.Format("<Field_{0}_MaxLength>{1}</Field_{2}_MaxLength>", numFieldsAccessed, spFItxt.MaxLength , numFieldsAccessed);
								tmpStr += String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(spFItxt.DefaultFormula), numFieldsAccessed);

							}

							if (spFI as SPFieldMultiLineText != null)
							{
								// Appends into this field's tmpStr, so its elements carry the
								// current index.
								GetMultiLineTextFieldProperties(ref tmpStr, ref errExceptionMsg, spFI, numFieldsAccessed);
							}
				 
						}


						// check if DateTime Type      // date "DateTime"
						if (fldTypeName == "DateTime")
						{
							SPFieldDateTime spFIDate = (SPFieldDateTime)spFI;
							
							string xpxStr4 = null;
							// A failure reading DisplayFormat is caught locally, so only that
							// element is lost and the field still gets CalendarType and
							// DefaultFormula.
							try
							{
								xpxStr4 = spFIDate.DisplayFormat.ToString();
								if (xpxStr4!=null && xpxStr4.Length > 0)
									tmpStr += String.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", numFieldsAccessed, xpxStr4 , numFieldsAccessed);
							}
							catch(Exception e)
							{
								xpxStr4 = e.ToString();
							}

							tmpStr += String.Format("<Field_{0}_CalendarType>{1}</Field_{2}_CalendarType>", numFieldsAccessed, spFIDate.CalendarType.ToString(), numFieldsAccessed);
							
							tmpStr += String.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(spFIDate.DefaultFormula), numFieldsAccessed);

						}
						
						
						if (fldTypeName == "User")   
						{
							GetSPUserProperties(ref tmpStr, spFI, numFieldsAccessed);
						}

						// Write out the defaultValue
						string defValue = spFI.DefaultValue;
						// DefaultValue is written for every field type when present, after any
						// type-specific elements.
						if (defValue!=null)
						{
							tmpStr += String.Format("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", numFieldsAccessed, SPEncode.HtmlEncode(defValue), numFieldsAccessed);
						}

						

						tmpStr += String.Format("<Field_{0}_Required>{1}</Field_{2}_Required>", numFieldsAccessed, spFI.Required.ToString(), numFieldsAccessed);

						
						// The index advances only here, after the block is complete, so every
						// element in tmpStr carries the same number.
						numFieldsAccessed++;


						xmlDataString+=tmpStr;
					}


				}   // for(... i<xx ...)

				xmlDataString+="<TotalFields>";

				xmlDataString+=numFieldsAccessed.ToString();

				xmlDataString+="</TotalFields>";



				// The marker is appended only if a ContentType field was seen, and then always
				// after TotalFields.
				if (moss_listCTProps != "")
					xmlDataString+= moss_listCTProps;
		
				// check workflows for this list.. we check for ALL List types
				GetSPWorkFlows(ref errExceptionMsg, ref xmlDataString, list, listType);

				

			}
			catch
			{
				return -1;
			}
	        return 0;
		} // end of GetUserDefinedListProperties



        // to check what version it is during runtime
        protected virtual int GetSPVersion()
        { return 2; }

	}  // end SPBackup


}
