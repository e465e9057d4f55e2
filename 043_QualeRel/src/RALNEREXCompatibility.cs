/*
 * Runs a console tool that waits while a flag file exists, parses command-line options, and then
 * checks and/or assigns permissions for the instance named by -vm. Main stores the instance name
 * in static state, then calls CheckForUserPermissions and AssignUserPermissions. The check fills
 * the shared checkresult list with the indexes of permissions it reports as lacking. The assign
 * step reads and passes on that same list, and both print a Yes/No table aligned with checktype.
 * With -db, the last checktype row is left out of both tables.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
namespace QualeRel
{
    class RALNEREXCompatibility
    {
        /// <summary>
        /// Shared between the check and assign steps and passed to both by ref. An index i in the
        /// list makes row i of checktype print "No". The assign step acts only when the list is
        /// non-empty.
        /// </summary>
        private static List<int> checkresult = new List<int>();
        
        //Read Input /Arguments from user
        private static string sInstance = string.Empty;
        /// <summary>
        /// The order must match RALNEREXPermissionCheckType from Local (0) to SPAppPoolAccount (8),
        /// because checkresult stores those positions. Every entry from index 5 onward contains
        /// "Account", which drives the folder-rights heading.
        /// </summary>
        private static string[] checktype = { "Local Admin", "Farm Admin", "SQL Permissions", "Access To Simpana Registrykey", "Site Admin", "Simpana Services Account", "SQL Server Services Account", "SharePoint Timer Service Account", "All Web Application Pools Accounts" };

        /// <summary>
        /// Set to true once a check has run, so that -assign in the same run reuses those results
        /// instead of checking again.
        /// </summary>
        private static bool bCheckFlag = false;
        static void Main(string[] args)
        {

            bCheckFlag = false;

            //If the file exists, loop until the flag file is deleted
            //Wait for the flag file to get cleared
            do
            {
                //Do nothing
            } while (System.IO.File.Exists(@"C:\QualeRel.sleep"));

            // If the options cannot be parsed, usage text is printed and the program returns
            // before doing any check or assignment.
            RALNEREXParseOptions coptions = new RALNEREXParseOptions();
            if (coptions.ParseCommandLine(args) == false)
            {
                //There was an error passing the command line
                Console.WriteLine("\n");
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "-vm", "Simpana Instance"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "–check", "Checks the required permissions"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "-assign", "Checks and assigns the required permissions"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "[-db]", "Checks/Assigns the permissions required for DB agent alone"));
                Console.WriteLine("\n");
                Console.WriteLine(string.Format("{0,-10} : {1,10}","For Example","RALNEREXCompatibility.exe -vm Instance001 –assign"));
                Console.WriteLine(string.Format("{0,-10} : {1,10}","For Example","RALNEREXCompatibility2013.exe -vm Instance001 –assign"));
                return;
            }

            // Help is handled before the -vm requirement, so "-help" or "-?" works without an
            // instance name.
            if (coptions.CheckOption("help") || coptions.CheckOption("?"))
            {
                Console.WriteLine("\n");
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "-vm", "Simpana Instance"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "–check", "Checks the required permissions"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "-assign", "Checks and assigns the required permissions"));
                Console.WriteLine(string.Format("{0,-10} ... {1,10}", "[-db]", "Checks/Assigns the permissions required for DB agent alone"));
                Console.WriteLine("\n");
                Console.WriteLine(string.Format("{0,-10} : {1,10}", "For Example", "RALNEREXCompatibility.exe -vm Instance001 –assign"));                
                return;
            }
            #region get parameter

            //Get the instance name 
            if (coptions.CheckOption("vm"))
                coptions.GetOption("vm", out sInstance);
            else
            {
                // Without -vm nothing is checked or assigned, because the checker is built from
                // sInstance.
                Console.WriteLine("Please enter vm instance: ");
                Console.WriteLine(string.Format("{0,-25} : {1,25}","For Example","-vm instance001"));
                return;
            }

            //Check permission
            if (coptions.CheckOption("check"))
            {
                // Passing true for -db shortens the printed table by one row.
                if (coptions.CheckOption("DB"))
                    CheckForUserPermissions(true);
                else
                    CheckForUserPermissions(false);
            }

            //Assign permission
            if (coptions.CheckOption("assign"))
            {
                // When -check already ran, checkresult is filled and is reused. Otherwise a check
                // must run first, because AssignUserPermissions does nothing while the list is
                // empty.
                if (!bCheckFlag)
                {
                    if (coptions.CheckOption("DB"))
                    {
                        CheckForUserPermissions(true);
                        AssignUserPermissions(true);
                    }
                    else
                    {
                        CheckForUserPermissions(false);
                        AssignUserPermissions(false);
                    }
                }
                else
                {
                    if (coptions.CheckOption("DB"))

                        AssignUserPermissions(true);
                    else
                        AssignUserPermissions(false);
                }
            }
            // Reached after any work is done, so this hint appears only when neither -check nor
            // -assign was given.
            if (!coptions.CheckOption("check") && !coptions.CheckOption("assign"))
            {
                Console.WriteLine("Please enter parameter: ");
                Console.WriteLine(string.Format("{0,-25} : {1,25}", "-check", "check permission"));
                Console.WriteLine(string.Format("{0,-25} : {1,25}", "-assign", "assign permission"));
            }
            #endregion 
        }
        
        /// <summary>
        /// Builds a checker for sInstance, lets it fill checkresult, sets bCheckFlag, and prints
        /// one row per checktype entry. Example: if checkresult is {2, 5} and isDb is false, nine
        /// rows print, with "SQL Permissions" and "Simpana Services Account" as "No" and the rest
        /// as "Yes".
        /// </summary>
        public static void CheckForUserPermissions(bool isDb = false)
        {
            Console.WriteLine("---------------   Permission Check   ---------------");            
            Console.WriteLine();
            RALNEREXPermissionCheck cCheck = new RALNEREXPermissionCheck(sInstance);
            cCheck.CheckPermissions(ref checkresult, isDb);
            bCheckFlag = true;
            bool isAccountPrint = true;
            Console.WriteLine();
            Console.WriteLine(string.Format("{0,-35} {1,-35}", "Check Result", "Permission"));
            Console.WriteLine("\n");

            // Count is never negative, so the table is printed even when nothing failed, with
            // every row showing "Yes".
            if (checkresult.Count >= 0)
            {
                // Nine entries normally, or eight with isDb, which drops "All Web Application
                // Pools Accounts".
                int numberResult = checktype.Length;
                if (isDb)
                    numberResult--;
                for (int i = 0; i < numberResult; i++)
                {
                    string scheckReust;
                    if (checkresult.Contains(i))
                        scheckReust = "No";
                    else
                        scheckReust = "Yes";
                    // isAccountPrint makes the folder heading appear once, just before index 5,
                    // the first entry containing "Account".
                    if (checktype[i].Contains("Account") && isAccountPrint)
                    {
                        Console.WriteLine("\n");
                        Console.WriteLine("Full permissions to the Job Results and Log Files folders:");
                        Console.WriteLine("\n");
                        isAccountPrint = false;
                    }
                    Console.WriteLine(string.Format("{0,-35} {1,-35}", checktype[i], scheckReust));

                }
            }
        }      
        
        /// <summary>
        /// Does nothing, not even the header, unless the check recorded at least one failed index.
        /// Otherwise the assigner updates checkresult and the table is reprinted. Any index still
        /// in the list afterwards shows as "No".
        /// </summary>
        public static void AssignUserPermissions(bool isDB=false)
        {
            

            if (checkresult.Count > 0)
            {
                Console.WriteLine();
                Console.WriteLine("---------------   Permission Assign   ---------------");
                Console.WriteLine();
                
                bool isAccountPrint = true;
                RALNEREXPermissionAssign cAssign = new RALNEREXPermissionAssign();
                // The list is passed by ref so the assigner can change it before the result table
                // below reads it.
                cAssign.AssignPermissions(ref checkresult, false);
                
                int numberResult = checktype.Length;
                if (isDB)
                    numberResult--;
                Console.WriteLine();
                Console.WriteLine(string.Format("{0,-35} {1,-35}", "Assign Result", "Permission"));
                for (int i = 0; i < numberResult; i++)
                {
                    string scheckReust;
                    // This repeats the outer non-empty test for each row. An empty list after
                    // assignment prints every row as "Yes".
                    if (checkresult.Count > 0 && checkresult.Contains(i))
                        scheckReust = "No";
                    else
                        scheckReust = "Yes";
                    // This prints the same one-time folder heading as the check table, but without
                    // the trailing blank lines.
                    if (checktype[i].Contains("Account") && isAccountPrint)
                    {
                        Console.WriteLine("\n");
                        Console.WriteLine("Full permissions to the Job Results and Log Files folders:");
                        isAccountPrint = false;
                      
                    }
                    Console.WriteLine(string.Format("{0,-35} {1,-35}", checktype[i], scheckReust));
                }
               
               
            }           
            
        }
    }

    /// <summary>
    /// Values 0 to 8 match the positions in checktype and in checkresult. Last is set apart at
    /// 1000.
    /// </summary>
    public enum RALNEREXPermissionCheckType
    {
        Local,
        Farm,
        Sql,
        Registrykey,
        Siteadmin,
        /// <summary>
        /// StagingFolder has the value 5, which matches checktype index 5, the first of the
        /// "Account" rows.
        /// </summary>
        StagingFolder,
        SQLAccountStagingFolder,
        SPTimerAccount,
        SPAppPoolAccount,
        Last = 1000
    }
    /// <summary>
    /// The member order differs from RALNEREXPermissionCheckType, because Siteadmin comes after the
    /// folder entries here. Its values therefore cannot index checktype.
    /// </summary>
    public enum RALNEREXPermissionCheckDescription
    {
        Local,
        Farm,
        Sql,
        Registrykey,
        StagingFolder,
        SQLAccountStagingFolder,
        Siteadmin,        
        Last = 1000
    }
}
