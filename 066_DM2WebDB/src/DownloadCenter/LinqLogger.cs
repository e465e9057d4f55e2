/*
 * Collects all text written through this TextWriter in an in-memory buffer. When disposed through
 * IDisposable, it logs the whole buffer as one level-5 debug entry, tagged with the function name
 * given to the constructor.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using DM2WebLib.Utils;
using System.Text;

namespace DM2WebDB.DownloadCenter
{
    public class LinqLogger : System.IO.TextWriter, IDisposable
    {

        private LinqLogger()
        {
        }

        public override Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }

        private StringBuilder logData = new StringBuilder();
        private String function = String.Empty;
        public LinqLogger(String function)
        {
            this.function = function;
        }
        public override void Write(char[] buffer, int index, int count)
        {
            logData.Append(new String(buffer, index, count));
        }

        public override void Write(string value)
        {
            logData.Append(value);
        }
        /// <summary>
        /// Only the IDisposable route reaches this method, such as a using block or an interface
        /// cast; calling Dispose on a LinqLogger-typed variable runs TextWriter.Dispose and logs
        /// nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            LogUtil.getLogger().DebugLvl(function, 5, logData.ToString());
        }
    }
}
