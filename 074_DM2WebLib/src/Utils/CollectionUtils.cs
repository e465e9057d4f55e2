using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using IMWSDataContract;

namespace DM2WebLib.Utils
{
  /// <summary>
  /// Utils for listing manipulation
  /// </summary>
  public class CollectionUtils
  {

    /// <summary>
    /// Add an item to a iterable container and return true if the insert result in
    /// sucessfully adding new item.
    /// </summary>
    /// <typeparam name="T">Type stored in list/container</typeparam>
    /// <typeparam name="U">Type of comparer</typeparam>
    /// <param name="container">Given container to add the item</param>
    /// <param name="item">Item to add</param>
    /// <param name="comparer">Comparer to use [it **must** know the type!]</param>
    /// <returns>True if new item is added</returns>
    public static bool Insert<T,U>(ICollection<T> container, T item, U comparer)
    where U : IEqualityComparer<T>
    {
      bool bAdded =false;
      // Linear scan, so each insert costs O(n) in the container size.
      if (!CheckItemInList(container, item, comparer))
      {
        container.Add(item);
        bAdded = true;
      }
      return bAdded;
    }

    /// <summary>
    /// Return true if an item is found in the ICollection
    /// </summary>
    /// <typeparam name="T">Type stored in list/container</typeparam>
    /// <typeparam name="U">Type of comparer</typeparam>    
    /// <param name="container">Given container to add the item</param>
    /// <param name="itemToCheck">Item to add</param>
    /// <param name="comparer">Comparer to use [it **must** know the type!]</param>
    /// <returns>True if item is found in the container</returns>
    public static bool CheckItemInList<T, U>(ICollection<T> container, T itemToCheck, U comparer)
    where U : IEqualityComparer<T>
    {
      bool bFound = false;
      foreach (T item in container)
      {
        if (comparer != null)
        {
          // A null comparer falls back to item.Equals, which throws if the container holds a null.
          if (comparer.Equals(item, itemToCheck))
          {
            bFound = true;
            break;
          }
        }
        else
        {
          
           if (item.Equals(itemToCheck))
           {
             bFound = true;
             break;
           }
        }
      }

      return bFound;
    }

    public delegate bool GenericOperation<T>(T attrValue);
    public delegate T TypeConvertor<T, U>(U uType);


    /// <summary>
    /// Extracts tokens based on the separator. [order is not guaranteed]. Caller would pass the generic operation to extract data as needed.
    /// </summary>
    /// <typeparam name="T">Generic type used in container</typeparam>
    /// <param name="tokens">Container of tokens delimited by separator</param>
    /// <param name="separator">Delimiter</param>
    /// <param name="operation">Operation callee would like to perform</param>
    /// <param name="t">Type conversion</param>
    public static void ExtractTokens<T>(string tokens, string separator, GenericOperation<T> operation, TypeConvertor<T, string> t)
    {
      if (operation != null && t != null)
      {
        if( !string.IsNullOrEmpty(tokens))
        {
          // Each separator character splits on its own and empty tokens are dropped, so "a,,b"
          // with "," yields a and b.
          string[] tokenArray = tokens.Split(separator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
          for (int i = 0; i < tokenArray.Length; i++)
          {
            // Every token goes through the converter and then the operation, in split order.
            operation(t(tokenArray[i]));
          }
        }
      }
    }


    /// <summary>
    /// Converts the items in a ICollection to a delimiter spearated string. caller needs to convert the item to
    /// a string.
    /// </summary>
    /// <typeparam name="T">The type stored in container</typeparam>
    /// <param name="collection">The collection of things stored</param>
    /// <param name="delimiter">[optional] The separator used</param>
    /// <param name="conv">Lamda function to convert specific type to string</param>
    /// <returns></returns>
    public static string ConvertItemsToDelimiterSeparatedString<T>( ICollection<T> collection, 
                       string delimiter, TypeConvertor<string, T> conv)
    {
      StringBuilder queryString = new StringBuilder();
      if (collection != null)
      {
        // Counts the position of the current item from 1, so the last item is where it equals
        // Count.
        int itemsRemaining = 1;
        foreach (T attribute in collection)
        {
          string value = conv(attribute);
          if(!string.IsNullOrEmpty(value))
          {
            queryString.Append(value);
            // Delimiter follows every non-empty value except the last item.
            if (collection.Count != itemsRemaining)
            {
                queryString.Append(delimiter);
            }
          }
          else
          {
            // When the last value is empty, the delimiter left by the previous item is removed.
            if (collection.Count == itemsRemaining && queryString.Length >= delimiter.Length)
            {
              queryString.Remove(queryString.Length - delimiter.Length, delimiter.Length);
            }
          }
          itemsRemaining++;
        }// for each
      }

      return queryString.ToString();
    }
    
    public static ulong StringToUlong(string num)
    {
      ulong val = 0;
      // Unparsable, negative or null input yields 0.
      ulong.TryParse(num, out val);
      return val;
    }

    /// <summary>
    /// Identity converter for use as a TypeConvertor with string tokens.
    /// </summary>
    public static string StringConvertor(string str)
    {
      return str;
    }
  }



  public class CustomStringComparer : IEqualityComparer<string>
  {
    private StringComparison stringComparison;
    public CustomStringComparer(StringComparison scomparison)
    {
      this.stringComparison = scomparison;
    }

    public bool Equals(string lhsString, string rhsString)
    {
      bool bRet = false;
      if (string.Compare(lhsString, rhsString, stringComparison) == 0)
      {
        bRet = true;
      }

      return bRet;
    }

    /// <summary>
    /// Hash uses the same comparison as Equals.
    /// </summary>
    public int GetHashCode(string obj)
    {
      int nHash = 0;
      if (obj != null)
      {
        nHash = GetComparer().GetHashCode(obj);
      }


      return nHash;
    }

    private StringComparer GetComparer()
    {
      switch (stringComparison)
      {
        case StringComparison.CurrentCulture: return StringComparer.CurrentCulture;
        case StringComparison.CurrentCultureIgnoreCase: return StringComparer.CurrentCultureIgnoreCase;
        case StringComparison.InvariantCulture: return StringComparer.InvariantCulture;
        case StringComparison.InvariantCultureIgnoreCase: return StringComparer.InvariantCultureIgnoreCase;
        case StringComparison.OrdinalIgnoreCase: return StringComparer.OrdinalIgnoreCase;
        default: return StringComparer.Ordinal;
      }
    }
  }
}
