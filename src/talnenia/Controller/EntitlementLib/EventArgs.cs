/*
 * Generic event argument carrying one value, set at construction and exposed read-only.
 */
namespace talnenia.Controller.EntitlementLib
{
    using System;

    public class EventArgs<T> : EventArgs
    {
        private T _item;

        public EventArgs(T item)
        {
            _item = item;
        }

        public T Item
        {
            get { return _item; }
        }


    }
}
