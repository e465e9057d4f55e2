using System;

namespace Pelvevel.Utils
{
	public class Helpers
	{
        public static DateTime MinimumUnixTime()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        public static int DateTimeToUnixTime(DateTime argTime)
        {
            DateTime unixTimeStart = MinimumUnixTime();
            // ToUniversalTime treats an Unspecified kind as local, so the subtraction is always
            // against the UTC epoch.
            TimeSpan timeSinceStart = argTime.ToUniversalTime() - unixTimeStart;
            // The cast truncates toward zero: 1.9 s after the epoch gives 1, and 1.9 s before it
            // gives -1.
            return (int)timeSinceStart.TotalSeconds;
        }

        public static DateTime UnixTimeToDateTime(int unixTime)
        {
            DateTime unixTimeStart = MinimumUnixTime();
			// Widening to long before multiplying keeps 86400 seconds from overflowing int; it
			// becomes 864,000,000,000 ticks, one day.
			long ticksSinceStarT = (long)unixTime * Pelvevel.Utils.Constants.SECONDTOTICKSCONVERTOR;
            TimeSpan timeSpanSinceStart = new TimeSpan(ticksSinceStarT);
            return new DateTime( unixTimeStart.Add(timeSpanSinceStart).Ticks, DateTimeKind.Utc);
        }

        public static string DateTimeToUnixTimeAsString(DateTime argTime)
        {
            return DateTimeToUnixTime(argTime).ToString();
        }

        public static DateTime UnixTimeToDateTime(string unixTime)
        {
            int unixTimeAsInt = 0;
            // A null or unparsable string leaves 0, so the result is the epoch itself.
            int.TryParse(unixTime, out unixTimeAsInt);
			return Pelvevel.Utils.Helpers.UnixTimeToDateTime(unixTimeAsInt);
        }

		public static string getFilePath(string filepath) {
            string returnValue = filepath;
            if (!string.IsNullOrEmpty(filepath))
            {
                int index = returnValue.LastIndexOf("HTTP://", returnValue.Length-1, returnValue.Length, StringComparison.OrdinalIgnoreCase);
                if (index > -1)
                {
                  returnValue = returnValue.Substring(index);
                }
            }
            return returnValue;
        }

		public static string getFolderPath(string filePath) {
			string returnValue = String.Empty;
			if (filePath !=null && filePath.Length > 0)
			{
				int index = 0;
				// "/a/b.txt" gives "/a", and "/b.txt" gives "".
				if (filePath[0] == '/') 
				{   //Linux Path
					index = filePath.LastIndexOf('/');					
                    returnValue = filePath.Substring(0, (index == -1) ? 0 : index);
				}
				else {
					index = filePath.LastIndexOf("HTTP://",
						filePath.Length-1, filePath.Length,
						StringComparison.OrdinalIgnoreCase);
					// "C:\a\b.txt" gives "C:\a", and a name without a backslash gives "".
					if (index == -1) 
					{
						index = filePath.LastIndexOf('\\');					
						returnValue = filePath.Substring(0, (index==-1)?0:index);
					}
					else 
					{
						returnValue = "";
					}
				}
			}
			return returnValue;
		}

		public static void getPaths(ref string filePath, ref string folderPath){
			if(filePath != null && filePath.Length > 0){
				int index = 0;
				if(filePath[0] == '/'){ // Linux Path
					index = filePath.LastIndexOf('/');					
					folderPath = filePath.Substring(0, (index == -1) ? 0 : index);
				}else{
					index = filePath.LastIndexOf("HTTP://",
												filePath.Length-1,
												filePath.Length,
												StringComparison.OrdinalIgnoreCase);
					if (index == -1) 
					{
						index = filePath.LastIndexOf('\\');					
						folderPath = filePath.Substring(0, (index == -1) ? 0 : index);
					}
					else 
					{
						// HTTP URL -- Leave filePath as it already is. Just erase the
						// HTTP portion of the string.
						filePath = filePath.Substring(index);
						folderPath = "";
					}
				}
			}else{
				// Null or empty input clears folderPath and leaves filePath unchanged.
				folderPath = String.Empty;
			}
		}
	}
}
