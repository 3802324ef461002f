namespace C1.Win.Layout
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Where the tool icon of a selected item container stands; Dynamic shows none and offers the
    /// menu on the layout itself.
    /// </summary>
    public enum ToolIconAppearance
    {
        None,
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        Dynamic
    }

    /// <summary>
    /// What a press on an item container starts: a drag, or a resize of the flagged edges.
    /// </summary>
    [Flags]
    internal enum DragType
    {
        None = 0,
        Drag = 1,
        ResizeLeft = 2,
        ResizeTop = 4,
        ResizeRight = 8,
        ResizeBottom = 16
    }

    /// <summary>
    /// How a dashboard's item containers may be used.
    /// </summary>
    public class DashboardOptions
    {
        public ToolIconAppearance ToolIconAppearance { get; set; } = ToolIconAppearance.UpperRight;

        /// <summary>The menu of the tool icon; null gives the default one.</summary>
        public ContextMenuStrip ContextMenuStrip { get; set; }

        public bool AllowDrag { get; set; } = true;

        public bool AllowResize { get; set; } = true;

        /// <summary>The grid that resized item containers snap to.</summary>
        public Size Span { get; set; } = new Size(1, 1);

        public Size MinimumItemContainerSize { get; set; } = new Size(20, 20);

        public Size MaximumItemContainerSize { get; set; } = new Size(int.MaxValue, int.MaxValue);
    }
}
