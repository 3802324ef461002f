namespace C1.Win.Layout
{
    /// <summary>
    /// Properties that the layout keeps for an item container.
    /// </summary>
    internal class ItemContainerProperties
    {
        public string Caption { get; set; }
    }
}
