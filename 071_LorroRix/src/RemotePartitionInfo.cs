/*
 * Plain data holder with three public string fields that callers assign directly after
 * constructing it.
 */
using System;

using Microsoft.AnalysisServices;


using System.Resources;  // resource file
using System.Text.RegularExpressions;    // regular expression library


[assembly: System.CLSCompliant(false)]
namespace LorroRix
{
    public class RemotePartitionInfo
    {
        public string sDataSource;
        public string sServerName;
        public string sPartitionName;

        /// <summary>
        /// Sets nothing, so each of the three fields stays null until a caller assigns it.
        /// </summary>
        public RemotePartitionInfo()
        {

        }
    }


}
