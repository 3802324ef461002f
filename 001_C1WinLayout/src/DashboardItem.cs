namespace C1.Win.Layout
{
    using System.Collections;

    /// <summary>
    /// One item of a dashboard: its id, its container and the controls it holds.
    /// </summary>
    public abstract class DashboardItem
    {
        internal DashboardItem(ILayout layout, object itemContainer, string id, IList items)
        {
            ItemContainer = itemContainer;
            Id = id;
            Items = items;
        }

        public string Id { get; }

        public object ItemContainer { get; }

        public IList Items { get; }

        public abstract string Caption { get; set; }
    }
}
