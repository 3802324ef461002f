namespace C1.Win.Layout
{
    using System;

    /// <summary>A child of the layout is not an item container.</summary>
    public class NotChildContainerException : Exception
    {
        public NotChildContainerException() : base("Every child of the layout must be an item container.") { }
    }

    /// <summary>An item with the id exists already.</summary>
    public class DuplicateNameException : Exception
    {
        public DuplicateNameException() : base("An item with this id exists already.") { }
    }

    /// <summary>No item has the id.</summary>
    public class NameNotFoundException : Exception
    {
        public NameNotFoundException() : base("No item has this id.") { }
    }
}
