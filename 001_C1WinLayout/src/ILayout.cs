namespace C1.Win.Layout
{
    using System.Collections;
    using System.Drawing;

    /// <summary>
    /// A host of item containers, as ControlLayoutHelper and the dashboard collections see it.
    /// </summary>
    internal interface ILayout
    {
        /// <summary>The control that holds the item containers.</summary>
        object Container { get; }

        object CreateItemContainer(string id);

        bool IsItemContainer(object itemContainer);

        string GetId(object itemContainer);

        void SetId(object itemContainer, string id);

        IList LayoutItemContainers { get; }

        ItemContainerProperties GetItemProperties(object itemContainer);

        Rectangle GetBounds(object itemContainer);
    }

    /// <summary>
    /// Tells the host that an item container with the id was added or removed.
    /// </summary>
    internal delegate void AddRemoveItemContainerDelegate(ILayout layout, string id);

    /// <summary>
    /// Tells the host that an item container's id changed from oldId to newId, or, with a null
    /// newId, that its properties changed.
    /// </summary>
    internal delegate void SynchronizeItemContainerDelegate(ILayout layout, string oldId, string newId);
}
