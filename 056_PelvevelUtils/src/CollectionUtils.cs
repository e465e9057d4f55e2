using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelvevel.Utils
{

    public class CollectionUtils
    {
        /// <summary>
        /// Use this for only one delegate method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="attrValue"></param>
        /// <returns></returns>
        public delegate U CustomOperation<T, U>(T attrValue);

        /// <summary>
        /// Use this for conversion delegate.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="uType"></param>
        /// <returns></returns>
        public delegate T TypeConvertor<T, U>(U uType);

        public delegate T ItemProcessor<T>(T item);

        public delegate bool GenericOperation<T>(T attrValue);

        /// <summary>
        /// This adds the item only when it is absent, using comparer or Equals. It returns false
        /// when the item is already present or the container is null.
        /// </summary>
        public static bool Insert<T,U>(System.Collections.Generic.ICollection<T> container, T item, U comparer) where U:System.Collections.Generic.IEqualityComparer<T>
        {
            bool result = false;

            if (container == null)
                return result;

            if(!CheckItemInList(container, item, comparer))
            {
                container.Add(item);
                result = true;
            }

            return result;
        }
        

        public static void EnumerateAndOperate<Item, Result>(System.Collections.Generic.IEnumerator<Item> traverser, CustomOperation<Item, Result> operation)
        {
            if (traverser == null)
                return;

            // Null elements are skipped and the operation's result is dropped. The enumerator is
            // not reset or disposed here.
            while (traverser.MoveNext())
            {
                Item item = traverser.Current;
                if (item == null)
                    continue;
                //no need for the result
                operation(traverser.Current);
            }
        }

        public static bool CheckItemInList<T, U>(System.Collections.Generic.ICollection<T> container, T itemToCheck, U comparer) where U : System.Collections.Generic.IEqualityComparer<T>
        {
            bool itemInList = false;

            if (container == null)
                return itemInList;


            foreach (T item in container)
            {
                // Without a comparer the check calls item.Equals, which throws if the collection
                // holds a null element.
                if (comparer == null)
                {
                    if (item.Equals(itemToCheck))
                    {
                        itemInList = true;
                        break;
                    }
                    continue;
                }

                if (!comparer.Equals(item, itemToCheck))
                    continue;

                itemInList = true;

                break;
            }

            return itemInList;
        }



        /// <summary>
        /// RemoveEmptyEntries drops empty pieces, so "1,,2" with separator "," yields two tokens.
        /// Each character in separator counts as its own delimiter.
        /// </summary>
        public static void ExtractTokens<T>(string tokens, string separator, CollectionUtils.GenericOperation<T> operation, CollectionUtils.TypeConvertor<T, string> t)
        {
            if (operation == null || t == null || string.IsNullOrEmpty(tokens))
                return;

            string[] tokenArray = tokens.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < tokenArray.Length; index++)
            {
                operation(t(tokenArray[index]));
            }
        }

        /// <summary>
        /// Convert the input valueList of type ICollection to a List of Size(T
        /// There can be just one operation that must be applied for each item in the list.
        /// So don't pass any other type or stuff to operate.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="collection"></param>
        /// <param name="typeConvertor"></param>
        /// <returns></returns>
        public static List<T> ConvertCollectionToList<T, U>(System.Collections.Generic.ICollection<U> collection, CollectionUtils.TypeConvertor<T, U> typeConvertor)
        {
            List<T> result = new System.Collections.Generic.List<T>();
            // The result is never null. It is empty for null or empty input, or when no converter
            // is given.
            if (collection == null || collection.Count < 1 || typeConvertor == null)
                return result;

            foreach (U item in collection)
            {
                T convertedItem = typeConvertor(item);
                // Conversions that give null are dropped, so the result can be shorter than the
                // input.
                if (convertedItem == null)
                    continue;
                
                result.Add(convertedItem);
            }

            return result;
        }

        /// <summary>
        /// Process the each item in the give collection. Meagrely process the item where processor is whatever
        /// work you want to do on the item and it must return the type item as item. T -> T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="processor"></param>
        /// <returns></returns>
        public static System.Collections.Generic.ICollection<T> ProcessItemsInCollection<T>(System.Collections.Generic.ICollection<T> collection, CollectionUtils.ItemProcessor<T> processor)
        {
            // The same collection instance is changed in place and returned. A read-only
            // collection would throw at Clear.
            System.Collections.Generic.ICollection<T> result = collection;

            if (collection == null || collection.Count < 1 || processor == null)
                return result;
            // The items are copied first because the collection is cleared before the processed
            // items are added back.
            List<T> tempList = collection.ToList();
            collection.Clear();
            foreach (T item in tempList)
                collection.Add(processor(item));

            return result;
        }

        /// <summary>
        /// Convert/Type case the input collection items to string and string builder will put a delimeter between them
        /// Convertor must return a not null value for all items in the collection or it wont be included in the collection build.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="delimiter"></param>
        /// <param name="conv"></param>
        /// <returns></returns>
        public static string ConvertItemsToDelimiterSeparatedString<T>(System.Collections.Generic.ICollection<T> collection, string delimiter, CollectionUtils.TypeConvertor<string,T> conv)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            if (collection != null && conv != null)
            {
                // building delimiter separated string
                int count=1;
                foreach (T item in collection)
                {
                    string retStr = conv(item);
                    if (!string.IsNullOrEmpty(retStr))
                    {
                        str.Append(retStr);
						// The delimiter goes after every item except the last. When the last item
						// converts to empty, the delimiter left by the item before it is removed.
						// For example, a, b, empty gives "a;b". Empty items in the middle add
						// nothing, so a, empty, b gives "a;b".
						if(collection.Count != count)
                            str.Append(delimiter);
                    }
                    else if (collection.Count == count && 0 < str.Length)
                    {
                        // This assumes the text ends with a delimiter, which holds whenever an
                        // earlier item was appended and was not the last one.
                        str.Remove(str.Length - delimiter.Length, delimiter.Length);
                    }
                    ++count;
                }
            }
            return str.ToString();
        }


        public static System.Collections.Generic.HashSet<string> ConvertItemsToHashSetStrings<T>(System.Collections.Generic.ICollection<T> collection, CollectionUtils.TypeConvertor<string, T> conv, System.StringComparer comparer)
        {

            HashSet<string> hashSet = null;

            // A null comparer gives null, not an empty set.
            if (comparer == null)
                return hashSet;

            hashSet = new HashSet<string>(comparer);

            if (collection != null && conv != null)
            {
                string str;
                foreach (T t in collection)
                {
                    str = String.Empty;
                    if (conv != null)
                        str = conv(t);
                    else
                        str = t.ToString();

                    // Empty conversions are skipped, and duplicates under the comparer are stored
                    // once.
                    if (!String.IsNullOrEmpty(str))
                        hashSet.Add(str);
                }
            }

            return hashSet;
        }

        /// <summary>
        /// Convert a string ( num to a ulongint type
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static UInt64 StringToUlong(String num)
        {
            // Null, empty or unparsable text and negative or overflowing values all give 0.
            UInt64 result = 0;
            if(!String.IsNullOrEmpty(num))
                UInt64.TryParse(num, out result);
            return result;
        }


        /// <summary>
        /// Convert an int to string -- Some C# specific backward compatiiliy type issues. Also no singatures 
        /// can be ambigious -- thats why the name
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static String IntToString(int num)
        {
            return num.ToString();
        }
        /// <summary>
        /// Convert an uint to string -- Some C# specific backward compatiiliy type issues. Also no singatures 
        /// can be ambigious -- thats why the name
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static String IntToString(uint num)
        {
            return num.ToString();
        }

        /// <summary>
        /// Returns the string as it is -- It does nothing -  the reason -- it has to be sutisfy the signature
        /// of a string to string convertor
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String StringConvertor(string str)
        {
            return str;
        }



    }

}
