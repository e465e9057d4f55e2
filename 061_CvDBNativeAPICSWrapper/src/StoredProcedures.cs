/*
 * SQL CLR stored procedures for native password and license encryption, license validation and
 * rewriting, running an executable from the path Utils returns, file logging through DBLog_Base,
 * expanding a subtask's XML options into option rows, listing local IPv4 addresses, and exporting
 * a query to CSV. Most procedures catch exceptions and report them on SqlContext.Pipe or through
 * out parameters instead of raising SQL errors. The license procedures share one pattern: Decrypt,
 * CvLicenseUsage.Parse, change fields, ToString, Encrypt, returning early when a step fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Xml;
using System.Net.Sockets;
using System.Net;

public class StoredProcedures
{
    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void UnLoadNativeDlls()
    {
        try
        {
            // Clears the wrapper's static state, so the next password call loads the DLL again.
            CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.UnLoadDll();
        }
        catch (Exception ex)
        {
            SqlContext.Pipe.Send(ex.ToString());
        }
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void pswEncryption(string plainText, out string encryptedText)
    {
        // Set first so the caller gets an empty string if Encrypt throws; otherwise, whatever
        // Encrypt writes is returned regardless of its status.
        encryptedText = string.Empty;

        try
        {
            CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Encrypt(plainText, ref encryptedText);
        }
        catch (Exception ex)
        {
            SqlContext.Pipe.Send(ex.ToString());
        }        
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void pswDecryption(string encryptedText, out string decryptedText)
    {
        // Same pattern as pswEncryption: empty on exception, and the Decrypt status is not
        // checked.
        decryptedText = string.Empty;

        try
        {
            CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(encryptedText, ref decryptedText);
        }
        catch (Exception ex)
        {
            SqlContext.Pipe.Send(ex.ToString());
        }       
    }

    [Microsoft.SqlServer.Server.SqlProcedure]   
    public static int cv_cmdshell(
       SqlString cmdString,         
       out SqlString response
    )
    {
        // Runs the first whitespace-separated word of cmdString as an executable in the Utils
        // path, passes the rest as arguments, and returns the exit code with the output in
        // response.
        Process cmdProcess = new Process();
        try
        {
            int returnCode = 0;
            string output = "";
            string cvPath = Utils.GetPelveVelPath();

            // An empty path gives "Operation failed." and code 1, while a blank cmdString skips
            // the inner block and returns 0 with empty output.
            if (cvPath != "")
            {
                string pelvevelExe = "";

                Regex regex = new Regex(@"\s+");

                if (cmdString.Value.Trim() != string.Empty && regex.Split(cmdString.Value).Length >= 1)
                {
                    // With leading whitespace, Split returns an empty first element, so the name
                    // is empty and only cvPath + ".exe" is checked.
                    pelvevelExe = regex.Split(cmdString.Value)[0];
                    DirectoryInfo dir = new DirectoryInfo(cvPath);
                    // This is plain concatenation, so cvPath must already end with a separator.
                    // Example: "tool -x" runs cvPath + "tool.exe" with the arguments "-x".
                    string exeName = cvPath + pelvevelExe;
                    if (pelvevelExe.IndexOf(".exe") == -1)
                    {
                        exeName += ".exe";
                    }

                    FileInfo test = new FileInfo(exeName);

                    // Throws when the file is absent or the name contains characters invalid in a
                    // file name, such as path separators; the catch turns this into response text
                    // and code 1.
                    if (!test.Exists || pelvevelExe.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                    {
                        throw new FileNotFoundException(string.Format("Operation {0} not Found. ", pelvevelExe));
                    }

                    ProcessStartInfo psi = new ProcessStartInfo(exeName);
                    psi.Arguments = cmdString.Value.Substring(pelvevelExe.Length).Trim();
                    psi.RedirectStandardOutput = true;
                    psi.RedirectStandardError = true;
                    psi.WorkingDirectory = cvPath;
                    psi.UseShellExecute = false;
                    cmdProcess.StartInfo = psi;
                    cmdProcess.Start();

                    // Stdout is read to the end before WaitForExit, and stderr is read only when
                    // stdout was empty.
                    output = cmdProcess.StandardOutput.ReadToEnd();

                    if (output == "")
                    {
                        output = cmdProcess.StandardError.ReadToEnd();
                    }

                    cmdProcess.WaitForExit();
                    returnCode = cmdProcess.ExitCode;
                    cmdProcess.Close();
                }                
            }
            else
            {
                output = "Operation failed.";
                returnCode = 1;
            }

            response = output;
            return returnCode;
        }
        catch (Exception ex)
        {
            // A null cmdString also ends up here, because reading Value on a null SqlString
            // throws.
            response = "Operation failed with error: " + ex.Message;
            cmdProcess.Close();
            return 1;
        }
    }

    private static void PrintMessage(string message)
    {
        // Sends a one-column NText row named ErrorCode, and an empty message is sent as "0".
        message = (message == "" ? "0" : message);
        SqlMetaData[] columns = new SqlMetaData[1];
        columns[0] = new SqlMetaData("ErrorCode", SqlDbType.NText);
        SqlDataRecord record = new SqlDataRecord(columns);
        record.SetSqlString(0, message);
        SqlContext.Pipe.Send(record);
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void WriteToDBLog(int connectionID, int loggingLevel_in, String procName, String Message)
    {
        try
        {
            // Errors from logMessage, such as registry or file failures, are reported on the pipe
            // together with source, stack trace and inner exception.
            DBLog_Base db = new DBLog_Base();
            db.logMessage(connectionID, loggingLevel_in, procName, Message);
        }

        catch (Exception ex)
        {
            SqlContext.Pipe.Send(ex.Message);
            SqlContext.Pipe.Send(ex.Source);
            SqlContext.Pipe.Send(ex.StackTrace);
            if (ex.InnerException != null)
            {
                SqlContext.Pipe.Send(ex.InnerException.ToString());
            }
        }

    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void GenerateSubTaskOptions(int taskId, int subTaskId)
    {
        // Reads the subtask's XML options, then walks every node and inserts option rows for each
        // attribute whose XPath matches a TM_StaticTaskOption row.
        using (SqlConnection oConn = new SqlConnection("context connection=true"))
        {
            oConn.Open();
            using (SqlCommand cmd = new SqlCommand("SELECT xmlvalue FROM [TM_SubTaskXMLOptions] WHERE taskId =  @TASKID and subTaskId =  @SUBTASKID ", oConn))
            {
                cmd.Parameters.Add("@TASKID", SqlDbType.Int).Value = taskId;
                cmd.Parameters.Add("@SUBTASKID", SqlDbType.Int).Value = subTaskId;

                System.Xml.XmlReader oXmlReader = cmd.ExecuteXmlReader();

                System.Xml.XmlDocument oXmlDoc = new System.Xml.XmlDocument();
                // Only the first node the reader yields is processed.
                XmlNode xnResult = oXmlDoc.ReadNode(oXmlReader);
                oXmlReader.Close();

                string path = "";
                readNodeChilds(xnResult, path, taskId, subTaskId, oConn);
            }

            oConn.Close();
        }
    }

    private static void readNodeChilds(XmlNode root, string path, int taskId, int subTaskId, SqlConnection oConn)
    {
        if (path == "")
        {
            path = "options[1]/";
        }
        else
        {
            path = path + root.Name + "[1]/";
        }

        foreach (XmlNode oXmlNode in root.Attributes)
        {
            string xpath = path + "@" + oXmlNode.Name;
            string value = oXmlNode.Value;

            // An insert-select: an XPath with no match inserts nothing, and several matches insert
            // several rows, with the constant 0 filling the fourth column.
            SqlCommand insertCmd = new SqlCommand(@"INSERT INTO TM_SubTaskOptions SELECT @TASKID, @SUBTASKID, optionId , 0, @VALUE " +
            " FROM [TM_StaticTaskOption] WHERE  xpath = @XPATH", oConn);
            try
            {
                insertCmd.Parameters.Add("@TASKID", SqlDbType.Int).Value = taskId;
                insertCmd.Parameters.Add("@SUBTASKID", SqlDbType.Int).Value = subTaskId;
                insertCmd.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value;
                insertCmd.Parameters.Add("@XPATH", SqlDbType.NVarChar).Value = xpath;

                // Runs on the shared context connection and passes the command's results to the
                // client.
                SqlContext.Pipe.ExecuteAndSend(insertCmd);
            }
            finally
            {
                if (insertCmd != null) ((IDisposable)insertCmd).Dispose();
            }
        }

        foreach (XmlNode oXmlNode in root.ChildNodes)
        {
            readNodeChilds(oXmlNode, path, taskId, subTaskId, oConn);
        }
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void GetLocalIP(ref string ipAddress, int bIsStringIP)
    {
        // Get localhost ip address
        // step 1 - get host name
        string HostName = Dns.GetHostName();
        // step 2 - get host IP addresses
        IPHostEntry IPHost = Dns.GetHostEntry(HostName);
        // step 3 - get all IP addresses of the host
        IPAddress[] Addresses = IPHost.AddressList;
        // Stays empty when the host has no IPv4 address.
        ipAddress = "";

        // step 4 - join the IPv4 addresses into a comma-separated list
        for (int i = 0; i < Addresses.Length; i++)
        {
            if (Addresses[i].AddressFamily == AddressFamily.InterNetwork)
            {
                string szIP;
                if (bIsStringIP > 0)
                {
                    szIP = Addresses[i].ToString();
                }
                else
                {
                    byte[] arrayIp = Addresses[i].GetAddressBytes();
                    int curArrayLength = Addresses[i].GetAddressBytes().Length;
                    if (curArrayLength < 4)
                    {
                        continue;
                    }
                    // Packs the last four bytes big-endian; for example, bytes 1, 2, 3, 4 give
                    // 16909060. A first byte of 128 or more sets bit 31, so the printed int is
                    // negative.
                    szIP = ((arrayIp[curArrayLength - 4] << 24)
                    + (arrayIp[curArrayLength - 3] << 16)
                    + (arrayIp[curArrayLength - 2] << 8)
                    + arrayIp[curArrayLength - 1]).ToString();
                }

                if (String.IsNullOrEmpty(ipAddress))
                {
                    ipAddress = szIP;
                }
                else
                {
                    ipAddress = ipAddress + "," + szIP;
                }
            }
        }      
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void ValidateLicense(string encryptedLicense, out long expireTime, out int isValid, out string strError)
    {
        try
        {
            // The defaults mean invalid until the checks below pass.
            isValid = 0;
            expireTime = 0;
            strError = string.Empty;
            bool bValid = false;
            string decryptedLicense = "";
            // Unix time 0 serves as the "no expiry" marker that non-evaluation licenses may carry.
            DateTime NullExpiryTime = Utils.ConvertFromUnixTime(0);
            DateTime ctimeUTC = DateTime.UtcNow;

            // Decrypt License
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(encryptedLicense, ref decryptedLicense))
            {
                strError = "Could not decrypt license";
                return;
            }

            // Parse Decrypted license
            CvLicenseUsage CvLic = null;
            CvLic = CvLicenseUsage.Parse(decryptedLicense);

            // Validate License
            if (CvLic != null)
            {
                // Valid only for an Install whose operation time is not in the future: an
                // evaluation license needs an expiry after now, and any other license needs either
                // the zero marker or an expiry after now.
                if (CvLic.OpType == CvLicenseUsage_OpType.Install)
                {
                    if (CvLic.tOpTimeUTC <= ctimeUTC)
                    {
                        if (CvLic.Eval == true)
                        {
                            bValid = (CvLic.tExpiryDateUTC > ctimeUTC);
                        }
                        else
                        {
                            bValid = (NullExpiryTime == CvLic.tExpiryDateUTC || CvLic.tExpiryDateUTC > ctimeUTC);
                        }
                    }
                }
                isValid = (bValid) ? 1 : 0;
                // Reports the expiry as Unix time only for evaluation licenses, and 0 otherwise.
                expireTime = (CvLic.Eval) ? (long)Utils.ConvertToUnixTime(CvLic.tExpiryDateUTC) : 0;
            }    

            // Covers both a failed parse and a failed check, since a decrypt failure has already
            // returned with its own message.
            if(isValid == 0)
            {
                strError = "Invalid License";
            }
        }
        catch (Exception ex)
        {
            isValid = 0;
            expireTime = 0;
            strError = ex.Message;
        }
    }


    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void ExtendLicUsageExpDate(string encryptedLicense,
        int newExpDate,
        out string newEncryptedLic)
    {
        // Stays empty when decrypting or parsing fails or when an exception occurs.
        newEncryptedLic = string.Empty;
        string strError = string.Empty;
        
        try
        {
            string strLicense = string.Empty;
            string decryptedLicense = string.Empty;

            //decrypt
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(encryptedLicense, ref decryptedLicense))
            {
                return;
            }

            //deserialize
            CvLicenseUsage CvLic = CvLicenseUsage.Parse(decryptedLicense);

            if (CvLic == null)
            {
                return;
            }

            //set license new expiration date
            CvLic.tExpiryDateUTC = Utils.ConvertFromUnixTime(newExpDate);

            // Zero converts to Unix time 0, the marker that ValidateLicense accepts as "no expiry"
            // only for non-evaluation licenses, so the license is also made non-evaluation.
            if (newExpDate == 0)
            {
                CvLic.Eval = false;
            }
            

            //serialize. 
            strLicense = CvLic.ToString();
                        
            //encrypt.
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Encrypt(strLicense, ref newEncryptedLic))
            {
                return;
            }  
        }
        catch (Exception ex)
        {
            strError = ex.Message;
        }
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void UpdateLicUsage(string encryptedLicense,
        int newOpType,
        int newOpTime,
        int newExpDate,
        int newEval,
        out string newEncryptedLicense)
    {
        // Overwrites four license fields from the arguments: newOpType 1 means Install and any
        // other value Uninstall, a nonzero newEval means evaluation, and both times are Unix
        // seconds converted through Utils.
        newEncryptedLicense = string.Empty;
        string strError = string.Empty;

        try
        {
            string strLicense = string.Empty;
            string decryptedLicense = string.Empty;

            //decrypt
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(encryptedLicense, ref decryptedLicense))
            {
                return;
            }

            //deserialize
            CvLicenseUsage CvLic = CvLicenseUsage.Parse(decryptedLicense);

            if (CvLic == null)
            {
                return;
            }
                        
            //set license Operation Type.
            CvLic.OpType = (newOpType == 1) ? CvLicenseUsage_OpType.Install : CvLicenseUsage_OpType.Uninstall;

            //set license Operation Time.                    
            CvLic.tOpTimeUTC = Utils.ConvertFromUnixTime(newOpTime);
            
            //set license new expiration date
            CvLic.tExpiryDateUTC = Utils.ConvertFromUnixTime(newExpDate);

            //set license evaluation or not.
            CvLic.Eval = (newEval == 0) ? false : true;
            
            //serialize. 
            strLicense = CvLic.ToString();
                        
            //encrypt.
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Encrypt(strLicense, ref newEncryptedLicense))
            {
                return;
            }            
        }
        catch (Exception ex)
        {
            strError = ex.Message;
        }
    }


    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void ValidateUser(string strTablePswd, string strUserPswd, ref int isValid, ref string strError)
    {
        // Set before the try so that every exit path reports invalid unless the comparison
        // succeeds.
        isValid = 0;

        try
        {
            strError = "";
            string strUnEncPadPswd = "";
            string strEncUserPswd = "";

            // Decrypt Table Password
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(strTablePswd, ref strUnEncPadPswd))
            {
                strError = "Could not decrypt Table Password. " + strError;
                return;
            }
            
            // Decrypt User Password
            if (!CvDBNativeAPICSWrapper.CvDBNativeAPIWrapper.Decrypt(strUserPswd, ref strEncUserPswd))
            {
                strError = "Could not decrypt user Password";
                return;
            }
            
            // Compare Password
            isValid = ((strUnEncPadPswd.ToString().CompareTo(strEncUserPswd.ToString()) == 0)? 1 : 0);
        }
        catch (Exception ex)
        {
            isValid = 0;
            strError = ex.Message.ToString();
        }
    }

    [Microsoft.SqlServer.Server.SqlProcedure]
    public static void WriteResultsToCsvFile(string sqlcmd, string filename, bool includeheaders, bool quoteall, bool provideoutput)
    {
        // Runs sqlcmd on the context connection and writes each row to filename, overwriting it in
        // ASCII, so characters outside ASCII become "?".
        int rowswritten = 0;
        // "None" is the Errors value reported when nothing failed.
        Exception exception = new Exception("None");

        try
        {
            using (SqlConnection cnn = new SqlConnection("context connection=true;"))
            using (SqlCommand cmd = new SqlCommand(sqlcmd, cnn))
            {
                cnn.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                using (TextWriter writer = new StreamWriter(filename, false, Encoding.ASCII))
                {
                    if (includeheaders)
                    {
                        DelimitedFileWriter.WriteHeadersToStream(writer, dr, ",", quoteall);
                    }
                    while (dr.Read())
                    {
                        rowswritten++;
                        DelimitedFileWriter.WriteRowToStream(writer, dr, ",", quoteall);
                    }
                    dr.Close();
                    cnn.Close();
                    writer.Flush();
                    writer.Close();
                }
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {

            // Placed in finally so the summary row is sent even after an error, with the count of
            // rows written so far.
            if (provideoutput == true)
            {
                SqlMetaData[] columns = new SqlMetaData[3];
                columns[0] = new SqlMetaData("RowsWritten", SqlDbType.Int);
                columns[1] = new SqlMetaData("FileName", SqlDbType.NVarChar, 480);
                columns[2] = new SqlMetaData("Errors", SqlDbType.NVarChar, 4000);
                SqlDataRecord record = new SqlDataRecord(columns);
                record.SetValue(0, rowswritten);
                record.SetValue(1, filename);
                record.SetValue(2, exception.Message);
                SqlContext.Pipe.Send(record);
            }
        }
    }
}
