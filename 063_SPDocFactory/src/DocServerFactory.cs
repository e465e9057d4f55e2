/*
 * Loads SharePoint-version-specific backup, restore, user-scanner, direct-dip and offline helper
 * assemblies from a caller-given bin directory by file name, and creates instances of fixed type
 * names in them through reflection. A single shared factory is built by the static constructor and
 * reached through Instance. Each Load method records a version number (11, 12 or 14) in
 * m_iSharePointVer, which comes from probing the installed Microsoft.SharePoint assembly, from an
 * offline configuration database query, or from the caller. The version-neutral properties switch
 * on that number to pick the matching per-version instance. The rule factory methods create
 * objects from whichever assembly was loaded last, so they depend on the order of Load calls.
 * Errors are caught and reported only as false or null.
 */
using System;
using System.Reflection;

namespace SPDocFactory
{
	/// <summary>
	/// Sealed singleton: the constructor has no access modifier, so it is private, and the only
	/// instance is the one the static constructor stores in instance.
	/// </summary>
	public sealed class DocServerFactory
	{
		//String constant to construct assembly name
		private const string k2003DocAssembly = "SP2K3DocServer.DLL";
        private const string k2007DocAssembly = "SP2k7DocServer.DLL";
        private const string k2010DocAssembly = "SP2k10DocServer.DLL";
        private const string k2003DMAssembly = "SP2K3DMServer.DLL";
        private const string k2007DMAssembly = "MOSS2007Server.DLL";
        private const string k2010DMAssembly = "SP2k10DMServer.DLL";
        /// <summary>
        /// Direct-dip backup libraries, one per SharePoint version; the V4, V3 and V2 suffixes
        /// match versions 14, 12 and 11.
        /// </summary>
        private const string k2010DirectDipAssembly = "SPDirectDipBackupV4.DLL";
        private const string k2007DirectDipAssembly = "SPDirectDipBackupV3.DLL";
        private const string k2003DirectDipAssembly = "SPDirectDipBackupV2.DLL";      
		/// <summary>
		/// Offline libraries exist only for versions 11 and 12, which is why the offline loaders
		/// and properties have no version 14 branch.
		/// </summary>
		private const string k2003OfflineDirectDipAssembly = "SPDocOfflineV2.DLL";
		private const string k2007OfflineDirectDipAssembly = "SPDocOfflineV3.DLL";
		private const string k2003OfflineBackupAssembly = "SPV2OfflineBackupHelper.DLL";
		private const string k2007OfflineBackupAssembly = "SPV3OfflineBackupHelper.DLL";

		/// <summary>
		/// Assigned once by the static constructor; it is null if GetNewInstance caught an
		/// exception.
		/// </summary>
		private static readonly DocServerFactory instance;

        //The compatible objects returned
		private SPDocInterface.ISPBackup m_pBackupObjectV2;
		/// <summary>
		/// Each Load method fills only its own version's fields, so fields of other versions keep
		/// anything an earlier load set and several versions can be populated at once.
		/// </summary>
		private SPDocInterface.ISPBackup m_pBackupObjectV3;
        private SPDocInterface.ISPBackup m_pBackupObjectV4;
		private SPDocInterface.ISPRestore m_pRestoreObjectV2;
		private SPDocInterface.ISPRestore m_pRestoreObjectV3;
        private SPDocInterface.ISPRestore m_pRestoreObjectV4;
		private SPDocInterface.IUserScanner m_pUserScannerV2;
		private SPDocInterface.IUserScanner m_pUserScannerV3;
        private SPDocInterface.IUserScanner m_pUserScannerV4;
		private SPDirectDipInterfaces.ISPDirectDipBackup m_pDirectDipBackupObjectV4;
		private SPDirectDipInterfaces.ISPDirectDipBackup m_pDirectDipBackupObjectV3;
		private SPDirectDipInterfaces.ISPDirectDipBackup m_pDirectDipBackupObjectV2;
		private SPDirectDipInterfaces.ISPOfflineBackupHelper m_pOfflineBackupV2;
		private SPDirectDipInterfaces.ISPOfflineBackupHelper m_pOfflineBackupV3;
		private SPDirectDipInterfaces.ISPOffline m_pOfflineDirectDipV2;
		private SPDirectDipInterfaces.ISPOffline m_pOfflineDirectDipV3;		

		// MOSS 2007 / MOSS 2010 Multi-version patch
		private System.Reflection.Assembly m_assembly;
        /// <summary>
        /// 11 selects the V2 objects, 12 the V3 objects and 14 the V4 objects; it stays 0 until a
        /// Load method runs, and every version-neutral property returns null for any other value.
        /// </summary>
        int m_iSharePointVer;
        /// <summary>
        /// Set to true only by GetSharePointVersion, when both the 12 and 11 SharePoint assemblies
        /// load.
        /// </summary>
        bool bMultiVersion = false;
        /// <summary>
        /// Leaves m_assembly null, so rule factory calls made before any Load method return null
        /// through their catch blocks.
        /// </summary>
        DocServerFactory()
		{
			m_assembly = null;
		}
        /// <summary>
        /// The CLR runs this once, before the first access to Instance or any other static member.
        /// </summary>
        static DocServerFactory()
		{
			instance = GetNewInstance();
		}
		public static DocServerFactory Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Detects the installed version, then dispatches to the matching loader. The result is
		/// that loader's result.
		/// </summary>
		public bool LoadAssembly(int iApptype, string sBinDir)
		{
            // The version is stored before loading. If, for example, 14 is detected but
            // Load2010Assembly fails, m_iSharePointVer stays 14, and BackupObject then returns
            // m_pBackupObjectV4, which may be null or left from an earlier load.
            m_iSharePointVer = GetSharePointVersion(this);

            bool retVal = false;
			switch ( m_iSharePointVer )
			{
				case 14:
                    retVal = Load2010Assembly(iApptype, sBinDir);
                    break;
				case 12:
					retVal = Load2007Assembly(iApptype, sBinDir);
					break;
				case 11:
					retVal = Load2003Assembly(iApptype, sBinDir);
					break;
				default:
					return false;
			}

            return retVal;

		}

		/// <summary>
		/// The document and SRM app types share one library and the data migrator type uses
		/// another. Any other type returns false before any state changes. After a successful load,
		/// three objects are created in order. If a step throws, the method returns false, but the
		/// objects created before the failure stay assigned.
		/// </summary>
		public bool Load2003Assembly(int iApptype, string sBinDir)
		{
			string loc=null;
			try
			{
				switch ( iApptype )
				{
					case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
					case SPDocInterface.CVConstants.CV_APPTYPE_SRM_SHAREPOINT:
						{							
							loc = System.IO.Path.Combine( sBinDir,k2003DocAssembly); 
							break;
						}
					case SPDocInterface.CVConstants.CV_APPTYPE_SPP_DATA_MIGRATOR:
						{
							loc = System.IO.Path.Combine( sBinDir,k2003DMAssembly);
							break;
						}
					default:
						return false;
				}
                
				// LoadFile needs a full path, so sBinDir must be absolute. Replacing m_assembly
				// also changes which library the rule factory methods search.
				m_assembly = Assembly.LoadFile(loc);
			
				// Type.GetType returns null for a missing name. Activator.CreateInstance(null)
				// then throws, so a missing type ends in the catch and the method returns false.
				Type tOfBackupObject = m_assembly.GetType("SP2K3DocServer.SPBackup");
				m_pBackupObjectV2 = (SPDocInterface.ISPBackup) Activator.CreateInstance(tOfBackupObject);
				
				Type tOfRestoreObject = m_assembly.GetType("SP2K3DocServer.SPRestore");
				m_pRestoreObjectV2 = (SPDocInterface.ISPRestore) Activator.CreateInstance(tOfRestoreObject);

				Type tOfUserScanner = m_assembly.GetType("SP2K3DocServer.UserScanner");
				m_pUserScannerV2 = (SPDocInterface.IUserScanner) Activator.CreateInstance(tOfUserScanner);

			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}

            // Reached only when all three objects were created.
            m_iSharePointVer = 11;

			return true;
		}

		/// <summary>
		/// Same flow as Load2003Assembly, with the 2007 library names and the V3 fields; the
		/// scanner type name is looked up in the newly loaded library.
		/// </summary>
		public bool Load2007Assembly(int iApptype, string sBinDir)
		{
			string loc=null;
			try
			{
				switch ( iApptype )
				{
					case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
					case SPDocInterface.CVConstants.CV_APPTYPE_SRM_SHAREPOINT:
					{							
							loc = System.IO.Path.Combine( sBinDir,k2007DocAssembly); 
							break;
					}
					case SPDocInterface.CVConstants.CV_APPTYPE_SPP_DATA_MIGRATOR:
					{
							loc = System.IO.Path.Combine( sBinDir,k2007DMAssembly);
							break;
					}
					default:
						return false;
				}

				m_assembly = Assembly.LoadFile(loc);

				Type tOfBackupObject = m_assembly.GetType("MOSS2007.SPBackupV3");
				m_pBackupObjectV3 = (SPDocInterface.ISPBackup) Activator.CreateInstance(tOfBackupObject);

				Type tOfRestoreObject = m_assembly.GetType("MOSS2007.SPRestoreV3");
				m_pRestoreObjectV3 = (SPDocInterface.ISPRestore) Activator.CreateInstance(tOfRestoreObject);

				Type tOfUserScanner = m_assembly.GetType("SP2K3DocServer.UserScanner");
				m_pUserScannerV3 = (SPDocInterface.IUserScanner) Activator.CreateInstance(tOfUserScanner);

			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
            // Set only on success; a failed call keeps whatever value LoadAssembly or an earlier
            // load stored.
            m_iSharePointVer = 12;

			return true;
		}

        /// <summary>
        /// Same flow as Load2007Assembly, filling the V4 fields and recording version 14.
        /// </summary>
        public bool Load2010Assembly(int iApptype, string sBinDir)
        {
            string loc = null;
            try
            {
                switch (iApptype)
                {
                    case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
                    case SPDocInterface.CVConstants.CV_APPTYPE_SRM_SHAREPOINT:
                        {
                            loc = System.IO.Path.Combine(sBinDir, k2010DocAssembly);
                            break;
                        }
                    case SPDocInterface.CVConstants.CV_APPTYPE_SPP_DATA_MIGRATOR:
                        {
                            loc = System.IO.Path.Combine(sBinDir, k2010DMAssembly);
                            break;
                        }
                    default:
                        return false;
                }

                m_assembly = Assembly.LoadFile(loc);

                Type tOfBackupObject = m_assembly.GetType("MOSS2010.SPBackupV4");
                m_pBackupObjectV4 = (SPDocInterface.ISPBackup)Activator.CreateInstance(tOfBackupObject);

                Type tOfRestoreObject = m_assembly.GetType("MOSS2010.SPRestoreV4");
                m_pRestoreObjectV4 = (SPDocInterface.ISPRestore)Activator.CreateInstance(tOfRestoreObject);

                Type tOfUserScanner = m_assembly.GetType("SP2K3DocServer.UserScanner");
                m_pUserScannerV4 = (SPDocInterface.IUserScanner)Activator.CreateInstance(tOfUserScanner);

            }
            catch (Exception e)
            {
                string message = e.ToString();
                return false;
            }
            m_iSharePointVer = 14;

            return true;
        }
        

		////////////Direct Dip BackupFactory methods///////////////////////
		public bool LoadDirectDipAssembly(int iApptype, string sBinDir)
		{
			// Same detection as LoadAssembly, so a direct-dip load after a normal load probes the
			// SharePoint assemblies again and can reset bMultiVersion on the instance.
			m_iSharePointVer = GetSharePointVersion( this );

			bool retVal = false;
			switch ( m_iSharePointVer )
			{
                case 14:
                    retVal = Load2010DirectDipAssembly(iApptype, sBinDir);
                    break;
				case 12:
					retVal = Load2007DirectDipAssembly(iApptype, sBinDir);
					break;
				case 11:
					retVal = Load2003DirectDipAssembly(iApptype, sBinDir);
					break;
				default:
					return false;
			}

			return retVal;

		}
        /// <summary>
        /// Only the document app type has a direct-dip library. SRM and data migrator types return
        /// false with no state change.
        /// </summary>
        public bool Load2010DirectDipAssembly(int iApptype, string sBinDir)
        {
            string loc = null;
            try
            {
                switch (iApptype)
                {
                    case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
                        {
                            loc = System.IO.Path.Combine(sBinDir, k2010DirectDipAssembly);
                            break;
                        }

                    default:
                        return false;
                }

                // Replaces m_assembly, so rule factory calls made after this search the direct-dip
                // library instead of the document library.
                m_assembly = Assembly.LoadFile(loc);

                Type tOfDirectDipBackupObject = m_assembly.GetType("SPDirectDipBackupV4.CSPDirectDipBackupV4");
                m_pDirectDipBackupObjectV4 = (SPDirectDipInterfaces.ISPDirectDipBackup)Activator.CreateInstance(tOfDirectDipBackupObject);

            }
            catch (Exception e)
            {
                string message = e.ToString();
                return false;
            }
            m_iSharePointVer = 14;

            return true;
        }

		/// <summary>
		/// Version 12 counterpart of Load2010DirectDipAssembly, filling m_pDirectDipBackupObjectV3.
		/// </summary>
		public bool Load2007DirectDipAssembly(int iApptype, string sBinDir)
		{
			string loc=null;
			try
			{
				switch ( iApptype )
				{
					case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
					{							
						loc = System.IO.Path.Combine( sBinDir,k2007DirectDipAssembly); 
						break;
					}
					
					default:
						return false;
				}

				m_assembly = Assembly.LoadFile(loc);

				Type tOfDirectDipBackupObject = m_assembly.GetType("SPDirectDipBackupV3.CSPDirectDipBackupV3");
				m_pDirectDipBackupObjectV3 = (SPDirectDipInterfaces.ISPDirectDipBackup) Activator.CreateInstance(tOfDirectDipBackupObject);

			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
            m_iSharePointVer = 12;

			return true;
		}

		/// <summary>
		/// Version 11 counterpart, filling m_pDirectDipBackupObjectV2.
		/// </summary>
		public bool Load2003DirectDipAssembly(int iApptype, string sBinDir)
		{
			string loc=null;
			try
			{
				switch ( iApptype )
				{
					case SPDocInterface.CVConstants.CV_APPTYPE_MS_SHAREPOINTV2_DOC:
					{							
						loc = System.IO.Path.Combine( sBinDir,k2003DirectDipAssembly); 
						break;
					}
					
					default:
						return false;
				}
                
				m_assembly = Assembly.LoadFile(loc);
			
                
				Type tOfDirectDipBackupObject = m_assembly.GetType("SPDirectDipBackupV2.CSPDirectDipBackupV2");
				m_pDirectDipBackupObjectV2 = (SPDirectDipInterfaces.ISPDirectDipBackup) Activator.CreateInstance(tOfDirectDipBackupObject);

                         
			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
            m_iSharePointVer = 11;
            
			return true;
		}


		////// Offline Direct Dip///
		public bool LoadOfflineDirectDipAssembly(string sBinDir, string sSQLServerInstance, string sConfigDB )
		{
			string sSQLInstanceUserOption="";
			// The V2 offline library is always loaded first, because its object is what reads the
			// version from the configuration database. For example, if the query returns 12, the
			// V3 library is loaded too, both offline fields are set and m_assembly ends on the V3
			// library. The query call is outside any try block, so its exceptions reach the
			// caller.
			if ( Load2003OfflineDirectDipAssembly(sBinDir))
			{
				m_iSharePointVer = m_pOfflineDirectDipV2.GetOfflineDBVersion(sSQLInstanceUserOption, sSQLServerInstance, sConfigDB);
				// Any other result, 14 included, returns false, and m_iSharePointVer keeps that
				// unsupported value, so OfflineDirectDip returns null.
				switch ( m_iSharePointVer )
				{
					case 11:
						return true;
					case 12:
						return Load2007OfflineDirectDipAssembly(sBinDir);
					default:
						return false;

				}
			}
			return false;

		}
		/// <summary>
		/// Loads the V3 offline library with no app-type check.
		/// </summary>
		public bool Load2007OfflineDirectDipAssembly(string sBinDir)
		{
			string loc=null;
			try
			{
				loc = System.IO.Path.Combine( sBinDir,k2007OfflineDirectDipAssembly); 
				
				m_assembly = Assembly.LoadFile(loc);
			
                
				Type tOfDirectDipBackupObject = m_assembly.GetType("SPDocOfflineV3.CSPDocOfflineV3");
				m_pOfflineDirectDipV3 = (SPDirectDipInterfaces.ISPOffline) Activator.CreateInstance(tOfDirectDipBackupObject);
				// Set inside the try after the object is created, so a failure leaves the version
				// unchanged.
				m_iSharePointVer = 12;
			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
            
			return true;
		}
		/// <summary>
		/// Records 11 on success. LoadOfflineDirectDipAssembly then overwrites that with the
		/// database-reported version.
		/// </summary>
		public bool Load2003OfflineDirectDipAssembly(string sBinDir)
		{
			string loc=null;
			try
			{
				loc = System.IO.Path.Combine( sBinDir,k2003OfflineDirectDipAssembly); 
				
				m_assembly = Assembly.LoadFile(loc);
			
                
				Type tOfDirectDipBackupObject = m_assembly.GetType("SPDocOfflineV2.CSPDocOfflineV2");
				m_pOfflineDirectDipV2 = (SPDirectDipInterfaces.ISPOffline) Activator.CreateInstance(tOfDirectDipBackupObject);
			
				m_iSharePointVer = 11;
			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
            
			return true;
		}

		///// Load for Raw Read Offline Files ///

		public bool LoadOfflineBackupAssembly(string sBinDir, int nSPVersion)
		{
			// The caller supplies the version here instead of a probe; only 11 and 12 are
			// supported, and any other value returns false without touching state.
			if ( nSPVersion == 11 )
			{
				return Load2003OfflineBackupAssembly(sBinDir);
			}
			else if ( nSPVersion == 12 )
			{
				return Load2007OfflineBackupAssembly(sBinDir);
			}
			return false;
		
		}

		/// <summary>
		/// Raw-read helper for version 12; it sets m_pOfflineBackupV3, m_assembly and
		/// m_iSharePointVer only on the path that reaches each assignment.
		/// </summary>
		public bool Load2007OfflineBackupAssembly(string sBinDir)
		{
			string loc=null;
			try
			{
				loc = System.IO.Path.Combine( sBinDir,k2007OfflineBackupAssembly);
				
				m_assembly = Assembly.LoadFile(loc);
			
                
				Type tOfBackupObjectV3 = m_assembly.GetType("SPV3OfflineBackupHelper.CSPV3OfflineBackupHelper");
				m_pOfflineBackupV3 = (SPDirectDipInterfaces.ISPOfflineBackupHelper) Activator.CreateInstance(tOfBackupObjectV3);
				m_iSharePointVer = 12;				
			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
           
			return true;
		}
		/// <summary>
		/// Version 11 counterpart, filling m_pOfflineBackupV2.
		/// </summary>
		public bool Load2003OfflineBackupAssembly(string sBinDir)
		{
			string loc=null;
			try
			{
				loc = System.IO.Path.Combine( sBinDir,k2003OfflineBackupAssembly); 
				
				m_assembly = Assembly.LoadFile(loc);
			
                
				Type tOfBackupObject = m_assembly.GetType("SPV2OfflineBackupHelper.CSPV2OfflineBackupHelper");
				m_pOfflineBackupV2 = (SPDirectDipInterfaces.ISPOfflineBackupHelper) Activator.CreateInstance(tOfBackupObject);
				m_iSharePointVer = 11;
				
			}
			catch( Exception e)
			{				
				string message = e.ToString();
				return false;
			}
           
			return true;
		}

        /// <summary>
        /// The version recorded by the most recent Load call, successful or not in the cases noted
        /// above; 0 before any load.
        /// </summary>
        public int SharePointVersion
        {
            get
            {
                return m_iSharePointVer;
            }
        }
		/// <summary>
		/// Turns a constructor exception into a null instance instead of a type initialization
		/// failure.
		/// </summary>
		private static DocServerFactory GetNewInstance()
		{
			try
			{
				return new DocServerFactory();
			}
			catch( Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}
		//Method to detect the SharePoint version
		public static int GetSharePointVersion(DocServerFactory pObj)
		{
			// Returned when neither the 14 nor the 12 probe succeeds; the 11 assembly is only
			// probed after 12 loads.
			int retVal = 11;
			try
			{
				//Any code that triggers an exception and does nothing if the exception is triggered
				Assembly assembly = Assembly.Load("Microsoft.SharePoint, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                // Reached only if the load above did not throw; it returns at once without probing
                // older versions and leaves bMultiVersion as it was.
                retVal = 14;
                return retVal;

			}
			catch
			{
				
			}

            // Reached only when the version 14 probe threw.
            try
            {
                //Any code that triggers an exception and does nothing if the exception is triggered
                Assembly assembly = Assembly.Load("Microsoft.SharePoint, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                // Set before the 11 probe. If that probe throws, the catch falls through and 12 is
                // still returned, with bMultiVersion unchanged.
                retVal = 12;

                assembly = Assembly.Load("Microsoft.SharePoint, Version=11.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                // Sets the flag on the object passed in; the Load methods pass this, so it lands
                // on the instance that is loading.
                pObj.bMultiVersion = true;

                return retVal;
            }
            catch (Exception e)
            {
                string message = e.ToString();
            }

			return retVal;
		}

		#region Factory method for creating boolean user rule instances
		/// <summary>
		/// Uses m_assembly, so the rule comes from the library of the last Load call. With no load
		/// yet, the null reference is caught and null is returned. The argument is boxed as uint,
		/// so the constructor chosen must accept that type.
		/// </summary>
		public SPDocInterface.IRule CreateAgeRule(uint nAge)
		{
			try
			{
				Type t = m_assembly.GetType("Rules.AgeRule");
				object[] paramsArray = new object[1];
				paramsArray[0] = nAge;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}

		//Method for creating document type rule
		public SPDocInterface.IRule CreateDocumentTypeRule(string sDocumentType)
		{
			// Same pattern with one string argument; a missing type or constructor returns null.
			try
			{
				Type t = m_assembly.GetType("Rules.DocumentTypeRule");
				object[] paramsArray = new object[1];
				paramsArray[0] = sDocumentType;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}

		// create ANDRule
		public SPDocInterface.ILogicalOperation CreateLogicalANDRule()
		{
			// Takes no arguments; it uses the default constructor of the type in the last loaded
			// library.
			try
			{
				Type t = m_assembly.GetType("Rules.LogicalANDRule");
				return (SPDocInterface.ILogicalOperation) Activator.CreateInstance(t);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}

		// create ORRule
		public SPDocInterface.ILogicalOperation CreateLogicalORRule()
		{
			// Same as CreateLogicalANDRule for the OR type.
			try
			{
				Type t = m_assembly.GetType("Rules.LogicalORRule");
				return (SPDocInterface.ILogicalOperation) Activator.CreateInstance(t);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}

		//Method for creating owner of group rule
		public SPDocInterface.IRule CreateOwnerOfGroupRule(string sGroup)
		{
			// One string argument; a failure returns null.
			try
			{
				Type t = m_assembly.GetType("Rules.OwnerOfGroupRule");
				object[] paramsArray = new object[1];
				paramsArray[0] =  sGroup;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;

		}

		//Method for creating owner rule
		public SPDocInterface.IRule CreateOwnerRule(string sOwner)
		{
			// One string argument; a failure returns null.
			try
			{
				Type t = m_assembly.GetType("Rules.OwnerRule");
				object[] paramsArray = new object[1];
				paramsArray[0] =  sOwner;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}

		// createSize 

		public SPDocInterface.IRule CreateSizeRule(long nSize)
		{
			// The argument is boxed as long, so the constructor must accept a long.
			try
			{
				Type t = m_assembly.GetType("Rules.SizeRule");
				object[] paramsArray = new object[1];
				paramsArray[0] =  nSize;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}
		//create VersionRule
		public SPDocInterface.IRule CreateVersionRule(uint nVersions)
		{
			// The argument is boxed as uint, like the age rule.
			try
			{
				Type t = m_assembly.GetType("Rules.VersionRule");
				object[] paramsArray = new object[1];
				paramsArray[0] = nVersions;
				return (SPDocInterface.IRule) Activator.CreateInstance(t, paramsArray);
			}
			catch (Exception e)
			{
				string message = e.ToString();
			}
			return null;
		}




		#endregion
		
		#region properties
		/// <summary>
		/// this method return the most compatible User scanner object given the
		/// sharepoint version
		/// </summary>
		public SPDocInterface.IUserScanner UserScanner
		{
			// Picks the scanner for the recorded version; it can be null if that version's load
			// failed or never ran.
			get
			{
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pUserScannerV2;						
					case 12:
						return m_pUserScannerV3;

                    case 14:
                        return m_pUserScannerV4;

				}

				return null;
			}
		}

		/// <summary>
		/// Returns the field directly whatever the recorded version; null until Load2003Assembly
		/// creates the scanner.
		/// </summary>
		public SPDocInterface.IUserScanner UserScannerV2
		{
			get
			{
				return m_pUserScannerV2;
			}
			
		}

		/// <summary>
		/// V3 field, filled by Load2007Assembly.
		/// </summary>
		public SPDocInterface.IUserScanner UserScannerV3
		{
			get
			{
				return m_pUserScannerV3;
			}
		}

        /// <summary>
        /// V4 field, filled by Load2010Assembly.
        /// </summary>
        public SPDocInterface.IUserScanner UserScannerV4
        {
            get
            {
                return m_pUserScannerV4;
            }

        }
		//Backup objects

		public SPDocInterface.ISPBackup BackupObjectV2
		{
			// Set only by Load2003Assembly.
			get
			{
				return m_pBackupObjectV2;
			}
		}

		/// <summary>
		/// Set only by Load2007Assembly.
		/// </summary>
		public SPDocInterface.ISPBackup BackupObjectV3
		{
			get
			{
				return m_pBackupObjectV3;
			}
		}

        /// <summary>
        /// Set only by Load2010Assembly.
        /// </summary>
        public SPDocInterface.ISPBackup BackupObjectV4
        {
            get
            {
                return m_pBackupObjectV4;
            }
        }

		/// <summary>
		/// Set only by Load2007DirectDipAssembly.
		/// </summary>
		public SPDirectDipInterfaces.ISPDirectDipBackup DirectDipBackupObjectV3
		{
			get
			{
				return m_pDirectDipBackupObjectV3;
			}
		}

		/// <summary>
		/// Set only by Load2003DirectDipAssembly.
		/// </summary>
		public SPDirectDipInterfaces.ISPDirectDipBackup DirectDipBackupObjectV2
		{
			get
			{
				return m_pDirectDipBackupObjectV2;
			}

		}

		/// <summary>
		/// Set only by Load2007OfflineBackupAssembly.
		/// </summary>
		public SPDirectDipInterfaces.ISPOfflineBackupHelper OfflineBackupObjectV3
		{
			get
			{
				return m_pOfflineBackupV3;
			}
		}
		/// <summary>
		/// Set only by Load2003OfflineBackupAssembly.
		/// </summary>
		public SPDirectDipInterfaces.ISPOfflineBackupHelper OfflineBackupObjectV2
		{
			get
			{
				return m_pOfflineBackupV2;
			}
		}

		/// <summary>
		/// this method return the most compatible backup object given the
		/// sharepoint version
		/// </summary>
		public SPDocInterface.ISPBackup BackupObject
		{
			get
			{
				// For example, after a successful Load2007Assembly the version is 12 and
				// m_pBackupObjectV3 is returned.
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pBackupObjectV2;					
					case 12:
						return m_pBackupObjectV3;
                    
                    case 14:
                        return m_pBackupObjectV4;

				}

				return null;
			}
		}

		/// <summary>
		/// this method return the most compatible direct dip backup object given the
		/// sharepoint version
		/// </summary>
		public SPDirectDipInterfaces.ISPDirectDipBackup DirectDipBackupObject
		{
			get
			{
				// Version 14 maps to m_pDirectDipBackupObjectV4, which only
				// Load2010DirectDipAssembly sets.
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pDirectDipBackupObjectV2;					
					case 12:
						return m_pDirectDipBackupObjectV3;

                    case 14:
                        return m_pDirectDipBackupObjectV4;

				}

				return null;
			}
		}

		/// <summary>
		/// this method return the offline backup object given the sharepoint version
		/// </summary>
		public SPDirectDipInterfaces.ISPOfflineBackupHelper OfflineBackupObject
		{
			get
			{
				// Only versions 11 and 12 have offline helpers, so when the recorded version is 14
				// the result is null.
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pOfflineBackupV2;					
					case 12:
						return m_pOfflineBackupV3;
				}

				return null;
			}
		}

		///this method returns offline direct dip object

		public SPDirectDipInterfaces.ISPOffline OfflineDirectDip
		{
			get
			{
				// After LoadOfflineDirectDipAssembly returns true for version 12, this returns the
				// V3 object even though the V2 object is loaded too.
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pOfflineDirectDipV2;					
					case 12:
						return m_pOfflineDirectDipV3;
				}

				return null;

			}

		}
		/// <summary>
		/// Also set whenever LoadOfflineDirectDipAssembly succeeds, since that method always loads
		/// the V2 library first.
		/// </summary>
		public SPDirectDipInterfaces.ISPOffline OfflineDirectDipV2
		{
			get
			{
				return m_pOfflineDirectDipV2;
			}

		}

		/// <summary>
		/// Set only when the offline database reports version 12.
		/// </summary>
		public SPDirectDipInterfaces.ISPOffline OfflineDirectDipV3
		{
			get
			{
				return m_pOfflineDirectDipV3;
			}

		}

		//restore objects
		public SPDocInterface.ISPRestore RestoreObjectV2
		{
			// Set only by Load2003Assembly.
			get
			{
				return m_pRestoreObjectV2;
			}
		}

		/// <summary>
		/// Set only by Load2007Assembly.
		/// </summary>
		public SPDocInterface.ISPRestore RestoreObjectV3
		{
			get
			{
				return m_pRestoreObjectV3;
			}
		}

        /// <summary>
        /// Set only by Load2010Assembly.
        /// </summary>
        public SPDocInterface.ISPRestore RestoreObjectV4
        {
            get
            {
                return m_pRestoreObjectV4;
            }
        }

		/// <summary>
		/// this method return the most compatible restore object given the
		/// sharepoint version
		/// </summary>
		public SPDocInterface.ISPRestore RestoreObject
		{
			get
			{
				// Same version mapping as BackupObject; any value other than 11, 12 or 14 gives
				// null.
				switch (m_iSharePointVer)
				{
					case 11:
						return m_pRestoreObjectV2;					
					case 12:
						return m_pRestoreObjectV3;

                    case 14:
                        return m_pRestoreObjectV4;
				}

				return null;
			}
		}

        /// <summary>
        /// True only after a version probe in which the 14 probe failed and both the 12 and 11
        /// probes succeeded.
        /// </summary>
        public bool MultiVersion
        {
            get
            {
                return bMultiVersion; 
            }
        }
        #endregion

	}
}
