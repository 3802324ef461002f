/*
 * Hosts a DashboardLayout on an 800 by 600 form that is shown before each test, and drives it
 * through its item API, its context menu and synthetic mouse events. MouseLayout exposes the
 * protected mouse handlers, so a drag becomes a move, a press, moves with the left button held and
 * a release, all in layout client coordinates. Item containers are Panels. The tests check how
 * items are wrapped, reordered, captioned, themed, maximized, hidden, dragged and resized, and
 * that drag and resize can be switched off.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.Layout;
using C1.Win.Layout.Styles;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives a DashboardLayout on a shown form; needs a display (Xvfb).
    /// </summary>
    public class LayoutTests : IDisposable
    {
        /// <summary>
        /// The subclass exists only to reach the protected OnMouseMove, OnMouseDown and OnMouseUp;
        /// the points it passes are in the layout's client space.
        /// </summary>
        private class MouseLayout : DashboardLayout
        {
            public void MoveTo(Point pt, MouseButtons button = MouseButtons.None) => OnMouseMove(new MouseEventArgs(button, 0, pt.X, pt.Y, 0));
            public void Down(Point pt) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
            public void Up(Point pt) => OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
        }

        private readonly Form _form = new Form { ClientSize = new Size(800, 600) };
        private readonly MouseLayout _layout = new MouseLayout();

        public LayoutTests()
        {
            // BeginInit and EndInit bracket adding the layout to the form. Showing the form and
            // pumping messages then creates the window handles and lets layout run before a test
            // starts.
            _layout.BeginInit();
            _form.Controls.Add(_layout);
            _layout.EndInit();
            _form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private Panel Add(string id, Control child = null)
        {
            // Adds an item with one child, a label showing the id unless another child is given,
            // and returns its container, which the tests expect to be a Panel.
            return (Panel)_layout.Items.Add(id, new[] { child ?? new Label { Text = id } }).ItemContainer;
        }

        private string Ids()
        {
            return string.Join(" ", _layout.Items.Select(item => item.Id));
        }

        private void Menu(string text)
        {
            // Single throws if no item, or more than one, has the text, so a renamed command fails
            // the test at once.
            _layout.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == text).PerformClick();
        }

        private static Point Center(Control control)
        {
            // Left and Top are in the parent's coordinates. For item containers the parent is the
            // layout, so the result is in the client space MouseLayout expects.
            return new Point(control.Left + control.Width / 2, control.Top + control.Height / 2);
        }

        private void Drag(Point from, Point to)
        {
            _layout.MoveTo(from);
            _layout.Down(from);
            // This gives the layout a move with the button down before the jump to the target, as
            // a real drag produces.
            _layout.MoveTo(from + new Size(20, 0), MouseButtons.Left);
            _layout.MoveTo(to, MouseButtons.Left);
            _layout.Up(to);
        }

        /// <summary>Drags a container by its tool icon, which shows once the pointer is over it.</summary>
        private void DragByIcon(Panel panel, Point to)
        {
            _layout.MoveTo(Center(panel));
            var icon = panel.Controls.OfType<ToolIconBox>().Single();
            // A point 8 pixels into the icon is converted from icon coordinates to screen
            // coordinates, then to layout client coordinates, to start the drag.
            Drag(_layout.PointToClient(icon.PointToScreen(new Point(8, 8))), to);
        }

        [Fact]
        public void AddedControlsAreWrappedInItemContainers()
        {
            var label = new Label();
            _layout.Controls.Add(label);
            _layout.Controls.Add(new TextBox());

            // A control added straight to Controls does not stay there: it moves into a new Panel
            // that becomes the layout's child and the container of a new item.
            var panel = Assert.IsType<Panel>(label.Parent);
            Assert.Same(_layout, panel.Parent);
            Assert.Same(panel, _layout.Items[_layout.GetId(panel)].ItemContainer);
            Assert.Equal(2, _layout.Items.Count());
            // An unknown id gives null rather than throwing.
            Assert.Null(_layout.Items["unknown"]);
        }

        [Fact]
        public void ItemsAreAddedMovedAndRemoved()
        {
            Add("a");
            Add("b");
            Add("c");
            // InsertAfter moves an existing item: from a b c it puts a after c.
            _layout.Items.InsertAfter("c", _layout.Items["a"]);
            Assert.Equal("b c a", Ids());
            _layout.Items.InsertBefore("b", _layout.Items["c"]);
            Assert.Equal("c b a", Ids());
            Assert.True(_layout.Items.Remove("b"));
            // Removing an id that is already gone returns false.
            Assert.False(_layout.Items.Remove("b"));
            Assert.Equal("c a", Ids());

            using (var other = new DashboardLayout())
            {
                var foreign = other.Items.Add("a", new[] { new Label() });
                // An item from another layout is refused, because its id a is already used here.
                Assert.Throws<DuplicateNameException>(() => _layout.Items.InsertAfter("c", foreign));
                // Here the item exists but the anchor b was removed above, so the anchor lookup
                // fails.
                Assert.Throws<NameNotFoundException>(() => _layout.Items.InsertBefore("b", _layout.Items["a"]));
            }
        }

        [Fact]
        public void CaptionMovesTheOtherChildrenDownAndBack()
        {
            var child = new Label { Location = new Point(5, 20) };
            var panel = Add("a", child);

            _layout.Items["a"].Caption = "Title";
            panel.Refresh();
            var caption = panel.Controls.OfType<CaptionPanel>().Single();
            // The caption spans the client width inside the padding, starting at the padding's
            // top-left corner.
            Assert.Equal(new Rectangle(panel.Padding.Left, panel.Padding.Top, panel.ClientSize.Width - panel.Padding.Horizontal, caption.Height), caption.Bounds);
            // Down by its height and top as they were when it was laid out first: under Mono its
            // X11 window starts 1 pixel high, at the top.
            Assert.InRange(child.Top, 20 + caption.Height - 1, 20 + caption.Bottom);

            var top = child.Top;
            _layout.Items["a"].Caption = null;
            panel.Refresh();
            Assert.Empty(panel.Controls.OfType<CaptionPanel>());
            // Removing the caption moves the child up by caption.Bottom, which is the caption's
            // height plus the top padding.
            Assert.Equal(top - caption.Bottom, child.Top);
        }

        [Fact]
        public void NewThemeRestylesTheContainers()
        {
            var panel = Add("a");
            var theme = new DashboardTheme();
            // The theme's values are set before it is assigned; the assignment restyles containers
            // that already exist.
            theme.ItemContainer.BackColor = Color.Orange;
            theme.ItemContainer.Padding = new Padding(9);
            _layout.Theme = theme;
            Assert.Equal(Color.Orange, panel.BackColor);
            Assert.Equal(new Padding(9), panel.Padding);
        }

        [Fact]
        public void MenuMaximizesRestoresHidesAndShows()
        {
            var child = new Label();
            var panel = Add("a", child);
            // The pointer is put over the container before the menu commands, as it is again
            // before Hide.
            _layout.MoveTo(Center(panel));

            Menu("Maximize");
            // Maximize moves the child into an overlay placed on the form and disables the layout;
            // Restore puts the child back and disposes the overlay.
            var overlay = child.Parent;
            Assert.Same(_form, overlay.Parent);
            Assert.False(_layout.Enabled);
            Menu("Restore");
            Assert.Same(panel, child.Parent);
            Assert.True(overlay.IsDisposed);
            Assert.True(_layout.Enabled);

            _layout.MoveTo(Center(panel));
            Menu("Hide");
            Assert.False(panel.Visible);
            Menu("Show all");
            Assert.True(panel.Visible);
        }

        [Fact]
        public void DragMovesAContainerFromFirstToLast()
        {
            var first = Add("a");
            Add("b");
            var last = Add("c");
            // Dropping 30 pixels past the right edge of the last container moves the first item to
            // the end.
            DragByIcon(first, new Point(last.Right + 30, Center(last).Y));
            Assert.Equal("b c a", Ids());
            Assert.Same(_layout, first.Parent);
        }

        [Fact]
        public void ResizeFromTheRightEdgeSnapsToTheSpan()
        {
            var panel = Add("a");
            _layout.Options.Span = new Size(10, 10);
            var edge = new Point(panel.Right - 2, Center(panel).Y);
            Drag(edge, edge + new Size(17, 0));
            // The 200 by 100 container dragged 17 pixels to the right would be 217 wide; with a
            // 10-pixel span that snaps to 220, and the height stays the same.
            Assert.Equal(new Size(220, 100), panel.Size);

            _layout.Options.Span = new Size(5, 5);
            edge = new Point(panel.Right - 2, Center(panel).Y);
            Drag(edge, edge + new Size(12, 0));
            // From 220, a 12-pixel drag gives 232, which snaps to 230 with a 5-pixel span, so the
            // width goes to the nearest multiple rather than always up.
            Assert.Equal(new Size(230, 100), panel.Size);
        }

        [Fact]
        public void NothingMovesWhenDragAndResizeAreNotAllowed()
        {
            var first = Add("a");
            var last = Add("b");
            _layout.Options.AllowDrag = false;
            _layout.Options.AllowResize = false;
            DragByIcon(first, new Point(last.Right + 30, Center(last).Y));
            var edge = new Point(last.Right - 2, Center(last).Y);
            Drag(edge, edge + new Size(40, 0));
            Assert.Equal("a b", Ids());
            // With both options off, neither the icon drag nor the edge drag changes the order or
            // the size.
            Assert.Equal(new Size(200, 100), last.Size);
        }
    }
}
