/*
 * Reads each *.xml file in the configured result folder, parses it into a ResultSet page and
 * pushes each parsed page to registered listeners through a multicast delegate, flagging one page
 * as the last. WalkResults drives the walk: it sets totalPageCount to the number of files found,
 * opens each file and hands the stream to TransformXMLToResultPage. That method parses the file,
 * increments currResultPageCount and marks the page last when the two counts meet. Files that fail
 * to load or parse are logged and skipped without being counted. Listeners must be registered
 * before WalkResults runs, because notifications are raised during the walk.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using DM2WebLib;
using Diagnostics;
using DM2WebLib.Result_XML_Classes;

namespace CVSearchAndDBWrapper
{
    class ResultsReader
    {
        #region Member Variables
        /// <summary>
        /// Supplies the result folder path, which is read only once, in the constructor.
        /// </summary>
        private CVSearchAndDBParams m_Params = null;
        /// <summary>
        /// Multicast delegate holding every registered listener; it is combined and reduced through
        /// the Register and Unregister methods.
        /// </summary>
        private Utils.ResultPageFetchNotification ResPageNotfnPublisher;
        /// <summary>
        /// Most recently parsed page; set to null when the walk ends without a page flagged last.
        /// </summary>
        private IdmResultSetBase currentResultPage;
        private string resultXMLPath;
        /// <summary>
        /// Counts only files that parsed successfully, and is compared against totalPageCount to
        /// decide which page is last.
        /// </summary>
        private int currResultPageCount;
        /// <summary>
        /// Starts as the number of xml files found, then is lowered to currResultPageCount when
        /// some files gave no page, so it ends up as the real page count.
        /// </summary>
        private int totalPageCount;
        #endregion
        #region Constructor
        public ResultsReader(CVSearchAndDBParams p_Params)
        {
            m_Params = p_Params;
            // The path string is copied here, so later changes to m_Params.ResultXMLFolder are not
            // seen by WalkResults.
            resultXMLPath = m_Params.ResultXMLFolder;
            currResultPageCount = 0;
            currentResultPage = null;
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// A null handler is ignored; otherwise it is added to the publisher.
        /// </summary>
        public void RegisterForResultPageNotification(Utils.ResultPageFetchNotification resPageNotfn)
        {
            string _methodName = MethodTrace.GetFullyQualifiedMethodName();
            StringBuilder logBuilder = new StringBuilder();
            logBuilder.AppendFormat(" Registering For Result Page Notification using [{0}].", resPageNotfn != null ? resPageNotfn.Method.Name : "null");
            Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_3, logBuilder.ToString());
            logBuilder = null;
            if (resPageNotfn != null)
            {
                if (ResPageNotfnPublisher == null)
                {
                    ResPageNotfnPublisher = resPageNotfn;
                }
                else
                {
                    // Delegate combination appends the handler, so handlers run in registration
                    // order.
                    ResPageNotfnPublisher += resPageNotfn;
                }
            }
        }
        /// <summary>
        /// Delegate subtraction removes the handler; removing a handler that was never added leaves
        /// the publisher unchanged, and removing the only one leaves it null.
        /// </summary>
        public void UnregisterForResultPageNotification(Utils.ResultPageFetchNotification resPageNotfcn)
        {
            string _methodName = MethodTrace.GetFullyQualifiedMethodName();
            StringBuilder logBuilder = new StringBuilder();
            logBuilder.AppendFormat(" UnRegistering {0}From Result Page Notification ", resPageNotfcn.Method.Name);
            Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_3, logBuilder.ToString());
            logBuilder = null;
            if (ResPageNotfnPublisher != null)
            {
                ResPageNotfnPublisher -= resPageNotfcn;
            }
        }

        /// <summary>
        /// Returns true when the folder exists and the walk finishes, and false when the folder is
        /// missing or an exception escapes. For example, with 3 files where the second fails to
        /// parse, pages 1 and 3 bring the count to 2, so neither is flagged last. After the loop,
        /// totalPageCount becomes 2 and a null page is sent as last. An empty folder sends no
        /// notification and still returns true.
        /// </summary>
        public bool WalkResults()
        {
            string _methodName = MethodTrace.GetFullyQualifiedMethodName();
            bool _retStatus = false;
            Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_3, "Beginning Results XML Directory Walking");
            try
            {
                DirectoryInfo tmpResultsDirInfo = new DirectoryInfo(resultXMLPath);
                // A missing folder raises no notification and leaves the result false.
                if (tmpResultsDirInfo.Exists)
                {
                    FileInfo[] tmpResultXmlFileInfoLst = tmpResultsDirInfo.GetFiles("*.xml");
                    totalPageCount = tmpResultXmlFileInfoLst.Length;
                    if (tmpResultXmlFileInfoLst.Length > 0)
                    {
                        foreach (FileInfo tmpResultXMLFileinfo in tmpResultXmlFileInfoLst)
                        {
                            FileInfo tmpFileInfo = tmpResultXMLFileinfo;
                            if (tmpFileInfo != null)
                            {
                                using (System.IO.FileStream tmpResultFileStream = tmpFileInfo.OpenRead())
                                {
                                    StringBuilder logBuilder = new StringBuilder();
                                    logBuilder.AppendFormat("Results XML File read was \n{0}\n ", tmpFileInfo.FullName);
                                    Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_3, logBuilder.ToString());
                                    logBuilder = null;
                                    TransformXMLToResultPage(tmpResultFileStream);
                                }
                            }
                        }
                        // Some files gave no page, so no page was flagged last; tell listeners the
                        // results have ended.
                        if (currResultPageCount < totalPageCount)
                        {
                            totalPageCount = currResultPageCount;
                            currentResultPage = null;
                            // A null page with isLastPage true is the end-of-results signal.
                            OnResultPageFetch(currentResultPage, true);
                        }
                    }
                    _retStatus = true;
                }
            }
            catch(Exception ex)
            {
                StringBuilder logBuilder = new StringBuilder();
                logBuilder.AppendFormat(" Results walking failed with error [{0}]. ", ex.Message);
                Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_1, logBuilder.ToString());
                logBuilder = null;
                // Listeners still get an end signal on failure, with the page count reduced to the
                // pages actually delivered.
                totalPageCount = currResultPageCount;
                currentResultPage = null;
                OnResultPageFetch(currentResultPage,true);
            }
            Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_2, "Results XML Directory Walking", _retStatus);
            return _retStatus;
        }

        #endregion
        #region Helper Functions

        /// <summary>
        /// Loads the stream into an XmlDocument, then writes it back out to a string, because
        /// ResultSet.ParseXML is called with text.
        /// </summary>
        private void TransformXMLToResultPage(FileStream xmlFileStream)
        {
            string _methodName = MethodTrace.GetFullyQualifiedMethodName();
            if (xmlFileStream != null)
            {
                try
                {
                    XmlDocument infoDoc = new XmlDocument();
                    infoDoc.Load(xmlFileStream);
                    StringWriter writer = new StringWriter();
                    XmlTextWriter xWriter = new XmlTextWriter(writer);
                    infoDoc.WriteTo(xWriter);
                    string currentResultXMLStr = writer.ToString();
                    StringBuilder logBuilder = new StringBuilder();
                    logBuilder.AppendFormat("Results XML from result File [{0}] [{1}].", xmlFileStream.Name, currentResultXMLStr);
                    Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_5, logBuilder.ToString());
                    logBuilder = null;
                    if (!string.IsNullOrEmpty(currentResultXMLStr))    //if file is empty it indicates no result page
                    {
                        ResultSet tmpResultPage = new ResultSet();
                        if (tmpResultPage.ParseXML(currentResultXMLStr))
                        {
                            bool isLastPage = false;
                            currentResultPage = tmpResultPage;
                            // The counter is incremented before the comparison, so with 3 files
                            // the third successful page gives 3 == 3 and is flagged last.
                            currResultPageCount++;
                            if (totalPageCount == currResultPageCount)
                            {
                                isLastPage = true;
                            }
                            OnResultPageFetch(tmpResultPage, isLastPage);
                        }
                        else
                        {
                            logBuilder = new StringBuilder();
                            logBuilder.AppendFormat("Results XML Parsing from result XML File:[{0}] FAILED ", xmlFileStream.Name);
                            Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_2, logBuilder.ToString());
                            logBuilder = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder logBuilder = new StringBuilder();
                    logBuilder.AppendFormat("Transforming XML File {0} to ResultItem Failed due to [{1}].",xmlFileStream.Name,ex.Message);
                    Logger.instance().DebugLvl(_methodName, (int)Utils.TraceLvl.TRACE_LVL_2, logBuilder.ToString());
                    logBuilder = null;
                }
            }
        }
        /// <summary>
        /// Runs all registered handlers synchronously on the walking thread, in registration order.
        /// </summary>
        private void OnResultPageFetch(IdmResultSetBase currResultPage, bool isLastPage)
        {
            ResPageNotfnPublisher(currResultPage, isLastPage);
        }
        #endregion
    }
}
