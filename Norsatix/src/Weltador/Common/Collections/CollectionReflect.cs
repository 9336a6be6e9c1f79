/*
 * Builds a one-line summary of how many items each collection-valued field of an object holds, in
 * the form <TypeName : Foo, _list : 3, _map : 2 - 7>. Fields whose value is null or not an
 * ICollection are left out. The argument must not be null, since GetType is called on it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Weltador.Common.Collections
{
    public static class CollectionReflect
    {
        public static string GetCollectionCount(object collection)
        {
            StringBuilder sb = new StringBuilder();

            Type type = collection.GetType();
            // Static and instance fields of the runtime type; private fields declared in base
            // classes are not returned.
            FieldInfo[] info = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            sb.AppendFormat("<TypeName : {0}", type.Name);

            foreach (FieldInfo p in info)
            {
                object value = p.GetValue(collection);
                if (value is ICollection)
                {
                    ICollection list = value as ICollection;

                    if (value is IDictionary)
                    {
                        int total = 0;
                        IDictionary dictionary = value as IDictionary;
                        int count = 0;
                        if (dictionary.Count > 0)
                        {
                            // For a dictionary whose values are collections, total sums their
                            // sizes: two entries holding 3 and 4 items print "2 - 7".
                            foreach (object item in dictionary.Values)
                            {
                                if (!(item is ICollection))
                                {
                                    // Summing stops at the first value that is not a collection,
                                    // keeping what was added so far.
                                    break;
                                }

                                ICollection subList = item as ICollection;
                                total += subList.Count;
                                count++;
                                if (count > dictionary.Count)
                                {
                                    break;

                                }
                            }
                        }

                        // With no total, only the dictionary's own count is shown.
                        if (total > 0)
                        {
                            sb.AppendFormat(", {0} : {1} - {2}", p.Name, list.Count, total);
                        }
                        else
                        {
                            sb.AppendFormat(", {0} : {1}", p.Name, list.Count);
                        }
                    }
                    else
                    {
                        sb.AppendFormat(", {0} : {1}", p.Name, list.Count);
                    }
                }
            }
            sb.Append(">");

            return sb.ToString();
        }
    }
}
