/*
 * Returns null when the value is DateTime.MinValue; any other value comes back unchanged as a
 * nullable DateTime.
 */
using System;

namespace DM2WebDB
{
    public static class DateTimeExtension
    {
        public static Nullable<DateTime> ToNullableDateTime(this DateTime value)
        {
            if (value == DateTime.MinValue)
            {
                return null;
            }
                return (Nullable<DateTime>) value;
        }
    }
}
