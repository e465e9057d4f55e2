/*
 * An empty dbBase subclass, used as a plain key-value parameter holder.
 */
using DM2WebLib;

namespace DM2WebDB
{
	public class dbParam : dbBase
	{
		public dbParam()
		{
		}
	}
}
