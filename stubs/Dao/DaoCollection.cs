// Part of the DAO engine stand-in (see DBEngine.cs): a DAO collection whose items are found by
// name (case-insensitively) or by position; Append and Delete hand on to the owner's SQL.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoCollection<T> : IEnumerable where T : class
    {
        private readonly DBEngine engine;
        private readonly Func<T, string> nameOf;
        private readonly Action<T> appending;
        private readonly Action<T> deleting;
        private readonly List<T> items = new List<T>();

        internal DaoCollection(DBEngine engine, Func<T, string> nameOf, Action<T> appending, Action<T> deleting)
        {
            this.engine = engine;
            this.nameOf = nameOf;
            this.appending = appending;
            this.deleting = deleting;
        }

        public T this[object Item]
        {
            get
            {
                string name = Item as string;
                T found = name != null
                    ? items.Find(p => string.Equals(nameOf(p), name, StringComparison.OrdinalIgnoreCase))
                    : (Convert.ToInt32(Item) >= 0 && Convert.ToInt32(Item) < items.Count ? items[Convert.ToInt32(Item)] : null);
                if (found == null)
                {
                    throw engine.Fail(DBEngine.ItemNotFound, "Item not found in this collection.");
                }
                return found;
            }
        }

        /// <summary>
        /// Unlike DAO, which refuses an object whose name is already in the collection, Append adds
        /// a duplicate name; only the owner's SQL can refuse it.
        /// </summary>
        public void Append(object Object)
        {
            engine.Run(() =>
            {
                appending?.Invoke((T)Object);
                items.Add((T)Object);
            });
        }

        public void Delete(string Name)
        {
            engine.Run(() =>
            {
                T item = this[Name];
                deleting?.Invoke(item);
                items.Remove(item);
            });
        }

        internal void Load(T item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.ToArray().GetEnumerator();
        }
    }
}
