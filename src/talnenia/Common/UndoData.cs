/*
 * Keeps undo entries as string data keyed by timestamp in the BaseSettings store named by
 * ControllerConstants.UndoFileName. Add writes through SetProperty. Remove, Contains, Clear, GetAt
 * and Count act on the inherited Items collection directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnenia.Controller;

namespace talnenia.Common
{
    public class UndoData : BaseSettings
    {
        public UndoData() : base(ControllerConstants.UndoFileName)
        {
        }

        public void Add(string timeStamp, string data)
        {
            // The timestamp goes to SetProperty as the key that Contains and Remove later look up.
            SetProperty(data, timeStamp);
        }

        public bool Remove(string key)
        {
            bool ret = Items.Remove(key);

            if (ret)
            {
                // Saves only when a key was actually removed; a missing key returns false and
                // writes nothing.
                SaveData();
            }

            return ret;
        }

        public bool Contains(string timeStamp)
        {
            return Items.ContainsKey(timeStamp);
        }

        public void Clear()
        {
            // Only the in-memory Items are cleared; nothing here calls SaveData.
            Items.Clear();
        }

        //Used by the >Multilple Undo< Windows only - DO NOT Delete 
        public Tuple<string, string> GetAt(int index)
        {
            try
            {
                // An empty Items triggers ReadData first. An index out of range or a value that is
                // not a string lands in the catch and yields null.
                if (Items.Count == 0)
                {
                    ReadData();
                }

                var firstItem = Items.ElementAt(index);
                return new Tuple<string, string>(firstItem.Key, (string)firstItem.Value);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Counts Items as currently held, without calling ReadData first as GetAt does.
        /// </summary>
        public int Count { get { return Items.Count; } }
    }
}
