/*
 * Installs or removes a SharePoint solution package from the command line. Main fills the shared
 * m_Arguments dictionary through ParseArguments and then runs either InstallWebParts or
 * UninstallWebParts. Installing finds the solution in the local farm or adds it, optionally
 * deploys it and polls until the farm reports it deployed. It then restarts the SharePoint timer
 * service and recycles or starts the Central Administration application pool. Uninstalling
 * retracts the solution, polls until it is no longer deployed, removes it and deletes two fixed
 * feature definitions.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.DirectoryServices;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;

namespace CVSPWebPartInstallerNamespace
{
    /// <summary>
    /// Integer states compared against the value read from the IIS AppPoolState property.
    /// RestartApplicationpool recycles on 1 or 2, starts on 3 or 4, and does nothing for any other
    /// value.
    /// </summary>
    internal enum ApplicationPoolStates
    {
        Starting = 1,
        Running = 2,
        Stopping = 3,
        Stopped = 4
    }

    class CVSPWebPartInstaller
    {   
        /// <summary>
        /// Switch values keyed by "path", "uninstall" and "activate", filled by ParseArguments and
        /// read by Main. "activate" carries an empty value because only its presence is checked.
        /// </summary>
        public static  Dictionary<string, string> m_Arguments = new Dictionary<string,string>();
        


        static void Main(string[] args)
        {
            
            bool bActivate = false;
            ParseArguments(args);
            
            // -path is checked first, so when both -path and -uninstall are given only the install
            // runs. Main discards the bool results of both operations.
            if (m_Arguments.ContainsKey("path"))
            {
                if (m_Arguments.ContainsKey("activate"))
                {
                    bActivate = true;
                }
                InstallWebParts(m_Arguments["path"], bActivate);
            }
            else if (m_Arguments.ContainsKey("uninstall"))
            {
                UninstallWebParts(m_Arguments["uninstall"]);
            }
            else
            {
                Console.WriteLine("Usage : cvspwebpartInstaller.exe -path path to wspfile -activate\n");
                Console.WriteLine("or Usage : cvspwebpartInstaller.exe -Uninstall wspfileName \n");
            }
        }

        public static void ParseArguments(string[] args)
        {
            int x =0;
            int n = args.Length;
            for (x= 0 ; x < n ; x++)
            {
                // Switches compare case-insensitively, so the "-Uninstall" shown in the usage text
                // matches. The value is the next argument, and a value switch given last with
                // nothing after it is ignored. A repeated switch makes Dictionary.Add throw an
                // ArgumentException before any work starts.
                if (args[x].ToLower() == "-path" && x + 1 < n)
                {
                    m_Arguments.Add("path", args[x + 1]);
                }
                if (args[x].ToLower() == "-uninstall" && x + 1 < n)
                {
                    m_Arguments.Add("uninstall", args[x + 1]);
                }
                if (args[x].ToLower() == "-activate")
                {
                    m_Arguments.Add("activate", "");
                }

                
            }
        }

        /// <summary>
        /// Returns false for an empty path, a missing file or any exception during lookup and
        /// deploy. Only the true path restarts the timer service and application pool, and it does
        /// so even when bActivate is false.
        /// </summary>
        public static  bool InstallWebParts(string sPath, bool bActivate)
        {
            if (String.IsNullOrEmpty(sPath))
            {
                Console.WriteLine("Please Enter a Path");
                
                return false;
            }
            if (!System.IO.File.Exists(sPath))
            {
                Console.WriteLine("File doesnt Exist in the path provided.");
                return false;
            }

        
            
            SPSolution solutionX = new SPSolution();
            try
            {
                // If GetSpSolution caught an error and returned null, the Deploy call below throws
                // and the catch returns false.
                solutionX = GetSpSolution(sPath);
                if (bActivate)
                {
                    // Deployment is scheduled for now. The flag is then re-read from SPFarm.Local
                    // each second with no timeout, so the loop ends only when the farm marks the
                    // solution deployed.
                    solutionX.Deploy(System.DateTime.Now, true, true);
                    bool Deployed = solutionX.Deployed;
                    while (!Deployed)
                    {
                        Thread.Sleep(1000);
                        Deployed = SPFarm.Local.Solutions[solutionX.Id].Deployed;

                    }
                }
            
            }
            catch (Exception caught)
            {
                Console.WriteLine("Exception {0}", caught.ToString());
                return false;
            
            }
            // These restarts sit outside the try, so their exceptions propagate out of Main.
            RestartTimerService();
            RestartApplicationpool();
            return true;
        }

        /// <summary>
        /// Reuses a farm solution whose name matches the file name ignoring case, and otherwise
        /// adds the file to the farm. Errors are printed instead of thrown, and the method then
        /// returns whatever solutionX held, which can be null.
        /// </summary>
        public static SPSolution GetSpSolution(string sPath)
        {
            SPSolution solutionX = null;
            string sName = "";
            // Keeps the text after the last backslash, e.g. "C:\pkg\Parts.wsp" gives "Parts.wsp".
            // With no backslash, LastIndexOf returns -1 and Substring(0) keeps the whole path.
            int nLastSlash = sPath.LastIndexOf("\\");
            sName = sPath.Substring(nLastSlash + 1);
            try
            {
                // The loop has no break, so if several names match ignoring case, the last one
                // wins.
                foreach (SPSolution tempSolution in SPFarm.Local.Solutions)
                {
                    if (tempSolution.Name.ToLower() == sName.ToLower())
                    {
                        solutionX = tempSolution;
                    }
                }
                if (solutionX == null)
                {
                    solutionX = SPFarm.Local.Solutions.Add(sPath);
                }

            }
            catch (Exception caught)
            {
                Console.WriteLine("Exception {0}", caught.ToString());
            }
            return solutionX;
        }



        
        /// <summary>
        /// A solution that isn't found is not an error, and the feature definitions are still
        /// deleted. Returns false only for an empty name or an exception.
        /// </summary>
        public static bool UninstallWebParts(string sName)
        {
            if (String.IsNullOrEmpty(sName))
            {
                Console.WriteLine("Please Enter Name");
                return false;
            }
            SPSolution solutionX = null;
            try
            {
                solutionX = SPFarm.Local.Solutions[sName];
                if (solutionX != null)
                {
                    if (solutionX.Deployed)
                        solutionX.Retract(System.DateTime.Now);

                    // Deployed is re-read from the farm's solution collection every second with no
                    // timeout, so the tool waits here until retraction clears the flag, or forever
                    // if it never does.
                    while (SPFarm.Local.Solutions[solutionX.Id].Deployed)
                    {
                        Thread.Sleep(1000);
                    }

                    try
                    {
                        // If removal by Id throws, removal by name is tried instead. An exception
                        // from that second attempt reaches the outer catch.
                        SPFarm.Local.Solutions.Remove(solutionX.Id);
                    }
                    catch (Exception)
                    {
                        SPFarm.Local.Solutions.Remove(sName);
                    }
                }

                SPFarm currentFarm = SPFarm.Local;
                SPFeatureDefinitionCollection featureDefinitions = currentFarm.FeatureDefinitions;
                // Each definition is looked up by a fixed Guid and deleted only when present, so a
                // rerun after deletion skips it.
                string str = "1faf2e82-f725-45ce-b4d9-cf95609472d7";
                SPFeatureDefinition definition = featureDefinitions[new Guid(str)];
                if (definition != null)
                {
                    definition.Delete();
                }

                str = "c5112560-56dd-4cbd-af84-7a186fa27610";
                definition = featureDefinitions[new Guid(str)];
                if (definition != null)
                {
                    definition.Delete();
                }


            }
            catch (Exception caught)
            {
                Console.WriteLine("Exception {0}", caught.ToString());
                return false;
            }
            
            return true;
        }

        public static void RestartApplicationpool()
        {
            SPFarm farm = SPFarm.Local;
            // The pool handled here is that of the Central Administration web application, not a
            // content web application.
            SPWebApplication thisWebApp = SPAdministrationWebApplication.Local;
            SPWebService svc = farm.Services.GetValue<SPWebService>();
            string sPath = "";
            SPServerCollection SPservers = svc.Farm.Servers;
            foreach (SPServer server in SPservers)
            {
                // Only the first web front end, application or single server is used. If none
                // matches, sPath stays empty and the ADSI path has no host.
                if (server.Role == SPServerRole.WebFrontEnd || server.Role == SPServerRole.Application || server.Role == SPServerRole.SingleServer)
                {
                    sPath = server.Name;
                    Console.WriteLine(server.Name);
                    break;
                }
            }
            Console.WriteLine(sPath);

            string appPoolPath = "IIS://"+ sPath +"/W3SVC/AppPools/" + thisWebApp.ApplicationPool.Name;
            using (DirectoryEntry appPoolObject = new DirectoryEntry(appPoolPath))
            {

                int state = (int)appPoolObject.InvokeGet("AppPoolState");
                if (state == (int)ApplicationPoolStates.Running || state == (int)ApplicationPoolStates.Starting)
                {
                    appPoolObject.Invoke("Recycle", new object[] { }); //IIS Recycles correcly using "Recycle", does not do full when using "Stop" and "Start"
                }
                else if (state == (int)ApplicationPoolStates.Stopped || state == (int)ApplicationPoolStates.Stopping)
                {
                    appPoolObject.Invoke("Start", new object[] { });
                }


            }

        }

        /// <summary>
        /// Runs iisreset through cmd /C without a window and blocks until it exits. A failure to
        /// start the process is printed rather than thrown.
        /// </summary>
        public static void RestartIIS()
        {
            try
            {

                Process proc = new Process();
                proc.StartInfo.FileName = "cmd";
                proc.StartInfo.Arguments = "/C iisreset /RESTART /NOFORCE";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();
                proc.WaitForExit();




            }
            catch (Exception caught)
            {
                Console.WriteLine("Exception {0}", caught.ToString());
            }

        }

        public static void RestartTimerService()
        {
            Console.WriteLine("Restarting Timer Service.");
            TimerStop();
            // A fixed 30 second pause separates the stop from the start.
            Thread.Sleep(30 * 1000);
            TimerStart();
            Console.WriteLine("Completed Restarting Timer Service.");
            
        }


        /// <summary>
        /// Stops SPTimerV4 only when it is running, then waits up to 1 minute 30 seconds for
        /// Stopped. WaitForStatus throws System.ServiceProcess.TimeoutException if that state isn't
        /// reached in time.
        /// </summary>
        public static void TimerStop()
        {
            //SPTimerV4
            ServiceController myTimerSvc = new ServiceController("SPTimerV4");

            if (myTimerSvc.Status == ServiceControllerStatus.Running)
            {
                myTimerSvc.Stop();
                myTimerSvc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 30));

            }


        }
        /// <summary>
        /// Starts the service only from Stopped, so nothing is started if it is still stopping.
        /// Waits up to 90 seconds for Running, with the same timeout exception.
        /// </summary>
        public static void TimerStart()
        {


            //SPTimerV4
            ServiceController myTimerSvc = new ServiceController("SPTimerV4");

            if (myTimerSvc.Status == ServiceControllerStatus.Stopped)
            {

                myTimerSvc.Start();
                myTimerSvc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 30));
            }


        }




    }
}
