namespace C1.Win.Layout
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using C1.Win.Layout.Styles;

    /// <summary>
    /// A flow layout panel that wraps each control added to it in an item container. The user
    /// selects a container by pointing at it, opens its menu from the tool icon or a right click
    /// (the layout's own menu, which a right click on a container reaches too),
    /// drags it by its tool icon or caption to another place and resizes it by its edges.
    /// </summary>
    public class DashboardLayout : FlowLayoutPanel, ILayout, ISupportInitialize
    {
        private readonly ControlLayoutHelper _helper;
        private readonly Panel _placeHolder = new Panel();

        // The container under the pointer, and the one a left press will drag or resize.
        private Control _hot, _pressed;
        private DragType _dragType;
        private Point _pressPoint;
        private Rectangle _pressBounds;
        private bool _dragging;

        public DashboardLayout()
        {
            _helper = new ControlLayoutHelper(this, _placeHolder);
            // Ids are not kept anywhere else, so a renamed container needs no synchronizing.
            _helper.SetDelegates(ItemContainerAdded, ItemContainerRemoved, (layout, oldId, newId) => { });
            _helper.Theme = new DashboardTheme();
            _helper.Options = new DashboardOptions();
        }

        public DashboardTheme Theme
        {
            get { return _helper.Theme; }
            set { _helper.Theme = value; }
        }

        public DashboardOptions Options
        {
            get { return _helper.Options; }
            set { _helper.Options = value; }
        }

        public DashboardCollection Items
        {
            get { return _helper.Items; }
        }

        /// <summary>
        /// The id of an item container, by which Items finds its item; null for any other control.
        /// </summary>
        public string GetId(object itemContainer)
        {
            return _helper.GetId(itemContainer);
        }

        public void BeginInit()
        {
            _helper.BeginInit();
        }

        public void EndInit()
        {
            _helper.EndInit();
        }

        protected override ControlCollection CreateControlsInstance()
        {
            return new DashboardLayoutControlCollection(this);
        }

        #region ILayout

        object ILayout.Container
        {
            get { return this; }
        }

        object ILayout.CreateItemContainer(string id)
        {
            return _helper.CreateItemContainer(id);
        }

        bool ILayout.IsItemContainer(object itemContainer)
        {
            return _helper.IsItemContainer(itemContainer as Control);
        }

        void ILayout.SetId(object itemContainer, string id)
        {
            _helper.SetId(itemContainer, id);
        }

        IList ILayout.LayoutItemContainers
        {
            get { return Controls.Cast<Control>().Where(c => c != _placeHolder && GetId(c) != null).ToArray(); }
        }

        ItemContainerProperties ILayout.GetItemProperties(object itemContainer)
        {
            return _helper.GetItemProperties(itemContainer);
        }

        Rectangle ILayout.GetBounds(object itemContainer)
        {
            return _helper.GetBounds(itemContainer);
        }

        #endregion

        #region Mouse

        /// <summary>
        /// The mouse over a container and its children (caption bars, tool icons) is seen by the
        /// layout, in its own coordinates, from the time the helper reports the container.
        /// </summary>
        private void ItemContainerAdded(ILayout layout, string id)
        {
            Hook(_helper.FindById(id));
        }

        private void ItemContainerRemoved(ILayout layout, string id)
        {
            Unhook(_helper.FindById(id));
        }

        private void Hook(Control control)
        {
            if (control == null)
                return;
            Unhook(control);
            control.MouseDown += Child_MouseDown;
            control.MouseMove += Child_MouseMove;
            control.MouseUp += Child_MouseUp;
            control.MouseLeave += Child_MouseLeave;
            control.ControlAdded += Child_ControlAdded;
            foreach (Control child in control.Controls)
                Hook(child);
        }

        private void Unhook(Control control)
        {
            if (control == null)
                return;
            control.MouseDown -= Child_MouseDown;
            control.MouseMove -= Child_MouseMove;
            control.MouseUp -= Child_MouseUp;
            control.MouseLeave -= Child_MouseLeave;
            control.ControlAdded -= Child_ControlAdded;
            foreach (Control child in control.Controls)
                Unhook(child);
        }

        private void Child_ControlAdded(object sender, ControlEventArgs e)
        {
            Hook(e.Control);
        }

        private void Child_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(ToLayout(sender, e));
        }

        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(ToLayout(sender, e));
        }

        private void Child_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(ToLayout(sender, e));
        }

        private void Child_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private MouseEventArgs ToLayout(object sender, MouseEventArgs e)
        {
            var pt = PointToClient(((Control)sender).PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            var container = _helper.GetItemContainerOnPoint(e.Location) as Control;
            _dragType = _helper.CanDrag(container, e.Location);
            if (_dragType == DragType.None)
                return;
            _pressed = container;
            _pressPoint = e.Location;
            _pressBounds = _helper.GetBounds(container);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_pressed == null)
                UpdateHot(e.Location);
            else if (_dragType != DragType.Drag)
                ResizePressed(e.Location);
            else if (_dragging)
                _helper.SetPlaceholderAt_ForSimplePanel(null, e.Location);
            else if (!new Rectangle(_pressPoint - new Size(SystemInformation.DragSize.Width / 2, SystemInformation.DragSize.Height / 2), SystemInformation.DragSize).Contains(e.Location))
            {
                // The drag starts only once the pointer has left the drag rectangle, so a plain
                // click on the tool icon still opens its menu.
                _dragging = true;
                Capture = true;
                _helper.SetPlaceholderAt_ForSimplePanel(_pressed, _pressPoint);
                _helper.SetPlaceholderAt_ForSimplePanel(null, e.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_pressed == null)
                return;
            if (_dragging)
                _helper.SetPlaceholderAt_ForSimplePanel(_pressed, e.Location);
            _pressed = null;
            _dragging = false;
            Capture = false;
            UpdateHot(e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_pressed == null)
                UpdateHot(PointToClient(MousePosition));
        }

        /// <summary>
        /// Changes the pressed container's bounds at the press on the flagged edges by the
        /// pointer's travel; the helper snaps them to the span and clamps them.
        /// </summary>
        private void ResizePressed(Point pt)
        {
            var rect = _pressBounds;
            int dx = pt.X - _pressPoint.X, dy = pt.Y - _pressPoint.Y;
            if (_dragType.HasFlag(DragType.ResizeLeft))
            {
                rect.X += dx;
                rect.Width -= dx;
            }
            if (_dragType.HasFlag(DragType.ResizeTop))
            {
                rect.Y += dy;
                rect.Height -= dy;
            }
            if (_dragType.HasFlag(DragType.ResizeRight))
                rect.Width += dx;
            if (_dragType.HasFlag(DragType.ResizeBottom))
                rect.Height += dy;
            _helper.SetBounds(_pressed, rect);
        }

        /// <summary>
        /// Selects the container under the pointer, deselects the one it left, and shows what a
        /// press there would do.
        /// </summary>
        private void UpdateHot(Point pt)
        {
            var container = ClientRectangle.Contains(pt) ? _helper.GetItemContainerOnPoint(pt) as Control : null;
            if (container == _placeHolder)
                container = null;
            if (container != _hot)
                _helper.DeselectItemContainer(_hot);
            // Selected again on every move: Restore drops the helper's selection.
            _helper.SelectItemContainer(container);
            _hot = container;
            Cursor = CursorOf(_helper.CanDrag(container, pt));
        }

        private static Cursor CursorOf(DragType dragType)
        {
            switch (dragType)
            {
            case DragType.Drag:
                return Cursors.SizeAll;
            case DragType.ResizeLeft:
            case DragType.ResizeRight:
                return Cursors.SizeWE;
            case DragType.ResizeTop:
            case DragType.ResizeBottom:
                return Cursors.SizeNS;
            case DragType.ResizeLeft | DragType.ResizeTop:
            case DragType.ResizeRight | DragType.ResizeBottom:
                return Cursors.SizeNWSE;
            case DragType.ResizeRight | DragType.ResizeTop:
            case DragType.ResizeLeft | DragType.ResizeBottom:
                return Cursors.SizeNESW;
            default:
                return Cursors.Default;
            }
        }

        #endregion
    }
}
