/*
 * Reads and appends named string properties on a GResultItem's customProperties list, taking
 * values from a DataRow column or from a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingDataContract;
using System.Data;

namespace DM2WebLib.CustomGen
{
  public class CustomPropertyHelper
  {
    public static string getProp(GResultItem item, string propName, string defaultValue = null)
    {
      string val;
      try
      {
        if (item != null && item.customProperties != null && item.customProperties.nameValues != null)
        {
          // First throws when no name matches, and the empty catch turns that into a return of
          // defaultValue. Matching is ordinal and case-sensitive, and with duplicate names the
          // first one wins.
          val = item.customProperties.nameValues.Where(target => string.Equals(target.name, propName)).Select(t => t.value).First();
          return val;
        }
      }
      catch
      { }
      return defaultValue;

    }

    public static void setProp(ref NameValueMaps customProps, string propName, DataRow row, object defaultValue, GResultItem item)
    {
      System.Object val = null;
      // A DBNull column falls back to defaultValue. Because val.ToString() runs unconditionally,
      // defaultValue must be non-null whenever the column can hold DBNull.
      if (row[propName] != System.DBNull.Value)
      {
        val = row[propName];
      }

      if (val == null)
      {
        val = defaultValue;
      }

      if (item.customProperties == null)
        item.customProperties = new NameValueMaps();
      if (item.customProperties.nameValues == null)
        item.customProperties.nameValues = new List<NameValueMap>();

      NameValueMap nv = new NameValueMap();
      nv.name = propName;
      nv.value = val.ToString();
      // Appends without checking for an existing entry of the same name.
      item.customProperties.nameValues.Add(nv);
    }

  }
}
