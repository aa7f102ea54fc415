/*
 * Dictionary helpers: one inserts or replaces a value only when it differs and reports whether
 * anything changed; the other removes each entry whose exact key-value pair is absent from a
 * reference dictionary, optionally recording the removed keys. Both swallow exceptions and return
 * the flag as it stood when the failure happened.
 */
using System.Collections.Generic;
using System.Linq;

namespace talnenia.Controller.EntitlementLib
{
    public static class EntitlementExtensions
    {
        public static bool UpsertIfChanged<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, TVal val) where TVal : IEqualityComparer<TVal>
        {
            bool isValueChanged = false;

            try
            {
                if (dict.TryGetValue(key, out TVal tVal))
                {
                    // Compares with the value's own Equals; a null val throws here, the exception
                    // is swallowed, and the method returns false.
                    isValueChanged = val.Equals(tVal) ? false : true;
                    if (isValueChanged) 
                        dict[key] = val;
                }
                else
                {
                    dict.Add(key, val);
                    isValueChanged = true;
                }
            }
            catch { }

            return isValueChanged;
        }

        public static bool Prune<TKey, TVal>(this IDictionary<TKey, TVal> dictionaryToBePruned, IDictionary<TKey, TVal> keeperDictionary, IList<TKey> changeList)
        {
            bool isPruned = false;

            try
            {
                // Iterates a snapshot copy so entries can be removed in the middle of the loop.
                foreach (var dualValue in dictionaryToBePruned.ToList())
                {
                    if (!keeperDictionary.Contains(dualValue))
                    {
                        isPruned = true | dictionaryToBePruned.Remove(dualValue);
                        changeList?.Add(dualValue.Key);
                    }
                }
            }
            catch { }

            return isPruned;

        }


    }
}
