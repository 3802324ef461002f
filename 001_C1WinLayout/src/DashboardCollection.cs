/*
 * Keeps a dashboard's items in a list that each read may rebuild first: the indexer and both
 * enumerators go through Items, which calls Populate while Dirty is set. Dirty starts true, so the
 * first read always populates, and subclasses fill _items and carry out the changes.
 */
namespace C1.Win.Layout
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The items of a dashboard, rebuilt by Populate whenever the collection is marked dirty.
    /// </summary>
    public abstract class DashboardCollection : IEnumerable<DashboardItem>
    {
        protected List<DashboardItem> _items = new List<DashboardItem>();

        internal bool Dirty { get; set; } = true;

        /// <summary>
        /// The item with the id, or null.
        /// </summary>
        public DashboardItem this[string id]
        {
            // Ids compare by case-sensitive string equality; with several matches the first in
            // list order wins, and no match gives null.
            get { return Items.FirstOrDefault(item => item.Id == id); }
        }

        private List<DashboardItem> Items
        {
            get
            {
                if (Dirty)
                    Populate();
                return _items;
            }
        }

        public IEnumerator<DashboardItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected abstract void Populate();

        public abstract DashboardItem Add(string id, IList items);

        public abstract void Clear();

        public abstract void InsertBefore(string id, DashboardItem newItem);

        public abstract void InsertAfter(string id, DashboardItem newItem);

        public abstract bool Remove(string id);
    }
}
