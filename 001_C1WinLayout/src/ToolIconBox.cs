/*
 * Creates and places the small tool icon button on item containers and caption panels. Clicking it
 * shows the helper's context menu. Create adds a corner icon to a container without a caption and
 * chooses its corner and anchor from the options and the reading direction. It keeps one icon per
 * container and disposes any extras.
 */
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.Layout
{
    internal class ToolIconBox : Button
    {
        private const int Offset = 5;

        /// <summary>
        /// Builds a flat, borderless 16×16 button with the theme's inner tool icon. A click shows
        /// the helper's context menu at the button's top-left corner when one is returned.
        /// </summary>
        internal static Control CreateBox(Control parent, ControlLayoutHelper helper)
        {
            ToolIconBox result = new ToolIconBox()
            {
                BackgroundImage = helper.Theme.ItemContainer.InnerToolIcon,
                Parent = parent,
                Size = new Size(16, 16),
                BackgroundImageLayout = ImageLayout.Zoom,
                TabStop = false,
            };
            
            result.FlatStyle = FlatStyle.Flat;
            result.FlatAppearance.BorderSize = 0;

            result.Click += (s, e) =>
            {
                helper.GetContextMenuForToolIcon()?.Show(result, new Point(0, 0));
            };

            return result;
        }

        internal static void Create(Control parent, ControlLayoutHelper helper)
        {
            // Containers with a caption get their icon from the caption panel instead.
            if (helper.HasCaption(parent))
            {
                return;
            }

            var style = helper.Theme.ItemContainer;
            DashboardOptions options = helper.Options;
            if (style.ToolIcon == null || options.ToolIconAppearance == ToolIconAppearance.None)
            {
                return;
            }

            Control toolIcon = null;

            // in any case, extra tool icons are removed
            foreach (Control tmp in parent.Controls)
            {
                if (tmp is ToolIconBox)
                {
                    if (toolIcon == null)
                    {
                        toolIcon = tmp;
                    }
                    else
                    {
                        tmp.Parent = null;
                        tmp.Dispose();
                    }
                }
            }

            // An existing icon keeps its position; only a new one is placed.
            if (toolIcon == null)
            {
                toolIcon = CreateBox(parent, helper);
                // Edges are 5 pixels inside the display rectangle. For a 200×100 rectangle at the
                // origin, the upper edge is 5, left 5, lower 79 and right 179.
                int upperEdge = parent.DisplayRectangle.Top + Offset;
                int leftEdge = parent.DisplayRectangle.Left + Offset;
                int lowerEdge = parent.DisplayRectangle.Bottom - toolIcon.Height - Offset;
                int rightEdge = parent.DisplayRectangle.Right - toolIcon.Width - Offset;

                switch (options.ToolIconAppearance)
                {
                case ToolIconAppearance.UpperLeft:
                    // Right-to-left swaps the horizontal edge and anchor, so "left" means the
                    // reading-start side.
                    toolIcon.Location = new Point(parent.RightToLeft == RightToLeft.Yes ? rightEdge : leftEdge, upperEdge);
                    toolIcon.Anchor = AnchorStyles.Top | (parent.RightToLeft == RightToLeft.Yes ? AnchorStyles.Right : AnchorStyles.Left);
                    break;
                case ToolIconAppearance.UpperRight:
                    toolIcon.Location = new Point(parent.RightToLeft == RightToLeft.Yes ? leftEdge : rightEdge, upperEdge);
                    toolIcon.Anchor = AnchorStyles.Top | (parent.RightToLeft == RightToLeft.Yes ? AnchorStyles.Left : AnchorStyles.Right);
                    break;
                case ToolIconAppearance.LowerLeft:
                    toolIcon.Location = new Point(parent.RightToLeft == RightToLeft.Yes ? rightEdge : leftEdge, lowerEdge);
                    toolIcon.Anchor = AnchorStyles.Bottom | (parent.RightToLeft == RightToLeft.Yes ? AnchorStyles.Right : AnchorStyles.Left);
                    break;
                case ToolIconAppearance.LowerRight:
                    toolIcon.Location = new Point(parent.RightToLeft == RightToLeft.Yes ? leftEdge : rightEdge, lowerEdge);
                    toolIcon.Anchor = AnchorStyles.Bottom | (parent.RightToLeft == RightToLeft.Yes ? AnchorStyles.Left : AnchorStyles.Right);
                    break;
                }
            }

            // Brought to the front so the icon draws above the container's content.
            toolIcon.BringToFront();
        }

        /// <summary>
        /// Returns the first ToolIconBox child, or null if there is none.
        /// </summary>
        internal static Control GetToolIcon(Control control)
        {
            foreach (Control c in control.Controls)
            {
                if (c is ToolIconBox)
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Detaches and disposes the first tool icon, if any.
        /// </summary>
        internal static void Remove(Control parent)
        {
            Control toolIcon = GetToolIcon(parent);
            if (toolIcon != null)
            {
                toolIcon.Parent = null;
                toolIcon.Dispose();
            }
        }
    }
}
