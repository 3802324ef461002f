/*
 * Manages a host control whose children act as movable, resizable item containers. It keys each
 * container by a string id and hooks child add, remove and paint events, then reports changes
 * through the add, remove and sync delegates from the owning layout. Hit tests feed a drag flow in
 * which a dashed placeholder stands in for a dragged container until it is dropped. Selection is
 * recorded by saving a container's back color, which drives a hatched border in paint. Maximize
 * and Restore move a container's children into an overlay panel and back. SetDelegates, Options
 * and Theme must be set before the handlers and hit tests that read them run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using System.Windows.Forms;

using C1.Win.C1SplitContainer;
using C1.Win.Layout.Styles;
using C1.Win.Layout.Localization;
using C1.Win.Layout.Properties;

namespace C1.Win.Layout
{
    /// <summary>
    /// Provides layout capability for Windows Forms
    /// </summary>
    internal class ControlLayoutHelper
    {
        /// <summary>
        /// Create an instance of the ControlLayoutHelper class
        /// </summary>
        /// <param name="layout">ILayout</param>
        /// <param name="placeHolder">drag/drop placeholder control</param>
        /// <param name="tree">treat child controls as part of ItemContatiners</param>
        internal ControlLayoutHelper(ILayout layout, Control placeHolder, bool tree = false)
        {
            _layout = layout;
            // The host is the layout's container cast to Control; when that cast yields null, no
            // child events are hooked and no item collection is created.
            _control = layout.Container as Control;
            _tree = tree;
            if (_control != null)
            {
                _control.ControlAdded += _control_ControlAdded;
                _control.ControlRemoved += _control_ControlRemoved;
                _items = new DashboardControlCollection(this);
            }

            _placeHolder = placeHolder;
            // The placeholder draws its own dashed outline, inset by 2 pixels, so a drop target is
            // visible while a container is being dragged.
            _placeHolder.Paint += (s, e) =>
            {
                // XOR with 0xFFFFFF inverts the RGB channels and keeps alpha, so the outline
                // contrasts with the placeholder: a white placeholder gets a black outline.
                using (Pen pen = new Pen(Color.FromArgb(_placeHolder.BackColor.ToArgb() ^ 0xFFFFFF)))
                {
                    pen.DashPattern = new float[] { 5, 5 };
                    e.Graphics.DrawRectangle(pen, new Rectangle(0 + 2, 0 + 2, _placeHolder.Width - 5, _placeHolder.Height - 5));
                }
            };

            _defaultcontextMenu = new ContextMenuStrip();
            // Each menu item is shown only when its action applies to the current selection and
            // maximize state, and the menu is cancelled when none apply.
            _defaultcontextMenu.Opening += (s, e) =>
            {
                var hasCaption = HasCaptionPanel(_selectedItemContainer);
                // Maximize is offered only when nothing is maximized, a container is selected and
                // that container has no caption panel.
                var canMaximize = _maximizeItem.Visible = _maximized == null && _selectedItemContainer != null && !hasCaption;
                var canRestore = _restoreItem.Visible = _maximized != null;
                var canCloseHide = _hideItem.Visible = _selectedItemContainer != null;
                var canShow = _showItem.Visible = GetHidden().Length > 0;
                e.Cancel = !(canMaximize || canRestore || canCloseHide || canShow);
                // While the menu is open, DeselectItemContainer keeps the selected container, so
                // the clicked action still targets it after the mouse leaves.
                _contextMenuShown = !e.Cancel;
            };
            _defaultcontextMenu.Closed += (s, e) =>
            {
                _contextMenuShown = false;
            };

            _maximizeItem = _defaultcontextMenu.Items.Add(Strings.ContextMenu.Maximize, Resources.Maximize);
            _maximizeItem.Click += (s, e) =>
            {
                Maximize(_selectedItemContainer);
            };
            _restoreItem = _defaultcontextMenu.Items.Add(Strings.ContextMenu.Restore, Resources.Restore);
            _restoreItem.Click += (s, e) =>
            {
                Restore();
            };
            _hideItem = _defaultcontextMenu.Items.Add(Strings.ContextMenu.Hide);
            _hideItem.Click += (s, e) =>
            {
                Hide();
            };
            _showItem = _defaultcontextMenu.Items.Add(Strings.ContextMenu.ShowAll);
            _showItem.Click += (s, e) =>
            {
                ShowAll();
            };
        }

        /// <summary>
        /// This handler is attached to the host and to every hooked container, so the sender is
        /// whichever control received the child.
        /// </summary>
        private void _control_ControlAdded(object sender, ControlEventArgs e)
        {
            // The placeholder and tool icon boxes are helper controls and are never tracked as
            // items.
            if (e.Control == _placeHolder || (e.Control is ToolIconBox))
                return;

            _items.Dirty = true;
            // Hooking the added control's own add and remove events makes later nested additions
            // reach this handler with that control as the sender.
            e.Control.ControlAdded += _control_ControlAdded;
            e.Control.ControlRemoved += _control_ControlRemoved;
            string id = null;
            if (_layout.IsItemContainer(e.Control))
            {
                id = _layout.GetId(e.Control);
                // A container that arrives without an id gets a new GUID, so every tracked
                // container can be looked up by FindById.
                if (id == null)
                {
                    id = Guid.NewGuid().ToString();
                    _layout.SetId(e.Control, id);
                }
                e.Control.Paint += Control_Paint;
                e.Control.Disposed += Control_Disposed; 
                _add(_layout, id);
            }
            // A child added inside an item container reports that container's id to the add
            // delegate, so its contents count as changed.
            if (_layout.IsItemContainer(sender))
                _add(_layout, _layout.GetId(sender));

            // In tree mode, children the added control already holds are processed too, keeping
            // the original sender.
            if (_tree)
                foreach (Control ctrl in e.Control.Controls)
                {
                    _control_ControlAdded(sender, new ControlEventArgs(ctrl));
                }
        }

        private void Control_Disposed(object sender, EventArgs e)
        {
            // Clears the disposed control's id, so it no longer matches a lookup for any non-null
            // id.
            SetId(sender, null);
        }

        /// <summary>
        /// Reverses the hooks made on addition and reports the removed container's id. In tree mode
        /// it walks the removed control's children as well.
        /// </summary>
        private void _control_ControlRemoved(object sender, ControlEventArgs e)
        {
            _items.Dirty = true;
            e.Control.Paint -= Control_Paint;
            e.Control.ControlAdded -= _control_ControlAdded;
            e.Control.ControlRemoved -= _control_ControlRemoved;
            var id = _layout.GetId(e.Control);
            if (id != null)
            {
                _remove(_layout, id);
            }

            if (_tree)
                foreach (Control ctrl in e.Control.Controls)
                {
                    _control_ControlRemoved(sender, new ControlEventArgs(ctrl));
                }
        }

        private void Control_Paint(object sender, PaintEventArgs e)
        {
            Control ctrl = sender as Control;
            // The placeholder draws its own outline, and the maximized original container has lost
            // its children to the overlay, so neither is decorated.
            if (ctrl == _placeHolder || ctrl == _maximizedItemContainer)
                return;
            if (_layout.IsItemContainer(ctrl))
            {
                PaintItemContainer(ctrl, e.Graphics);
            }
        }

        #region internals

        #region properties

        internal bool Initializing { get; set; }

        #region Theme
        internal DashboardTheme Theme
        {
            get
            {
                return _theme;
            }
            set
            {
                _theme = value;
                UpdateStyle();
            }
        }
        #endregion

        #region ContextMenu
        /// <summary>
        /// Returns a menu only for the dynamic tool icon appearance; in every other mode it returns
        /// null, which leaves a control such as the maximized overlay with no menu.
        /// </summary>
        internal ContextMenuStrip GetContextMenu()
        {
            if (Options.ToolIconAppearance != ToolIconAppearance.Dynamic)
                return null;
            return GetContextMenuForToolIcon();
        }

        internal ContextMenuStrip GetContextMenuForToolIcon()
        {
            // A menu supplied in the options takes precedence over the built-in one.
            return _options.ContextMenuStrip ?? _defaultcontextMenu;
        }
        #endregion

        #region Options
        internal DashboardOptions Options
        {
            get { return _options; }
            set
            {
                _options = value;
                // Assigning options also installs the context menu on the host, so the host
                // control must exist when Options is set.
                _control.ContextMenuStrip = GetContextMenuForToolIcon();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Recurses before checking each control, so containers at every depth are hooked. Any
        /// container without an id gets a new GUID.
        /// </summary>
        internal void SetEvents(Control control)
        {
            foreach (Control ctrl in control.Controls)
            {
                SetEvents(ctrl);
                if (_layout.IsItemContainer(ctrl))
                {
                    ctrl.Paint += Control_Paint;
                    ctrl.ControlAdded += _control_ControlAdded;
                    ctrl.ControlRemoved += _control_ControlRemoved;
                    if (_layout.GetId(ctrl) == null)
                        _layout.SetId(ctrl, Guid.NewGuid().ToString());
                }

            }
        }

        internal void BeginInit()
        {
            Initializing = true;
        }

        /// <summary>
        /// After initialization the whole child tree is hooked in one pass. A host that has no
        /// designer site but has a parent is stretched to fill that parent.
        /// </summary>
        internal void EndInit()
        {
            Initializing = false;
            SetEvents(_control);
            _control.ContextMenuStrip = GetContextMenuForToolIcon();
            if (_control.Site == null && _control.Parent != null)
            {
                _control.Bounds = new Rectangle(Point.Empty, _control.Parent.Size);
                _control.Dock = DockStyle.Fill;
            }
            _control.PerformLayout();
        }

        /// <summary>
        /// With attaching false, the host moves into the parent and fills it with auto-scroll on.
        /// With attaching true, the parent is inserted between the host and its old parent: it
        /// takes over the host's bounds, anchor and dock, and the host sits at its origin.
        /// </summary>
        internal void SetParent(Control parent, bool attaching)
        {
            if (parent == null)
                return;

            if (!attaching)
            {
                _control.Parent = parent;
                _control.Bounds = new Rectangle(Point.Empty, parent.Size);
                _control.Dock = DockStyle.Fill;
                if (_control is ScrollableControl)
                    (_control as ScrollableControl).AutoScroll = true;
            }
            else
            {
                var par = _control.Parent;
                var dock = _control.Dock;
                var anchor = _control.Anchor;

                parent.Bounds = _control.Bounds;
                parent.Anchor = anchor;
                parent.Dock = dock;
                parent.Parent = par;
                _control.Parent = parent;
                _control.Location = Point.Empty;
            }
        }

        internal void SetDelegates(AddRemoveItemContainerDelegate add, 
                                   AddRemoveItemContainerDelegate remove, 
                                   SynchronizeItemContainerDelegate sync)
        {
            _add = add;
            _remove = remove;
            _sync = sync;
        }

        /// <summary>
        /// Returns the container already registered under the id, or creates a Panel for it. When
        /// the host is sited, the panel is created through the designer host, and the change
        /// notifications around each change let the designer record it.
        /// </summary>
        internal Control CreateItemContainer(string id)
        {
            Control itemContainer = FindById(id);

            var site = _control.Site;
            var host = site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var changeService = site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            if (itemContainer == null)
            {
                itemContainer = host?.CreateComponent(typeof(Panel)) as Panel ?? new Panel();
                changeService?.OnComponentChanging(itemContainer, null);
                _layout.SetId(itemContainer, id);

                // always fill by theme: it's initialization time, developer will be able to set Padding and Margins later.
                itemContainer.Padding = Theme.ItemContainer.Padding;
                itemContainer.Margin = Theme.ItemContainer.Margins;
                changeService?.OnComponentChanged(itemContainer, null, null, null);
            }

            // A container found by id but held elsewhere is moved into the host.
            if (itemContainer.Parent != _control)
            {
                changeService?.OnComponentChanging(itemContainer, null);
                itemContainer.Parent = _control;
                changeService?.OnComponentChanged(itemContainer, null, null, null);
            }
            itemContainer.Invalidate(true);
            return itemContainer;
        }

        /// <summary>
        /// Only empty containers are removed. In the designer the component is destroyed; at run
        /// time it is only detached from its parent.
        /// </summary>
        internal void RemoveItemContainer(string id)
        {
            var itemContainer = FindById(id);
            if (itemContainer != null && itemContainer.Controls.Count == 0)
            {
                var host = _control.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    host.DestroyComponent(itemContainer);
                }
                else
                {
                    itemContainer.Parent = null;
                }
            }
        }

        internal DashboardCollection Items
        {
            get { return _items; }
        }

        internal ILayout Layout
        {
            get
            {
                return _layout;
            }
        }

        internal Control Control
        {
            get
            {
                return _control;
            }
        }

        /// <summary>
        /// Null values, non-controls and splitter panels are ignored, and anything else goes to the
        /// end of the host's child list.
        /// </summary>
        internal void Add(object o, int i = -1)
        {
            if (o == null)
                return;
            if (!(o is Control))
                return;
            if (o is C1SplitterPanel)
                return;

            _control.Controls.Add((Control)o);
        }

        internal object GetItemContainerOnPoint(Point pt)
        {
            // Returns only a direct visible child of the host, using the scrollbar-corrected
            // point.
            return _control.GetChildAtPoint(UseRTL(pt), GetChildAtPointSkip.Invisible);
        }

        /// <summary>
        /// The host is cleared even when the input is null. The input is snapshotted before any
        /// control is added. Items may be controls or items that wrap a container.
        /// </summary>
        internal void AddRange(ICollection objects)
        {
            Clear(_control);
            if (objects == null)
                return;

            var items = new ArrayList(objects);
            foreach (object o in items)
            {
                if (o is Control)
                    _control.Controls.Add((Control)o);
                else if (o is DashboardItem)
                    _control.Controls.Add((o as DashboardItem).ItemContainer as Control);
            }
        }

        internal static void Clear(Control control)
        {
            control.Controls.Clear();
        }
        #endregion

        /// <summary>
        /// Nothing can be selected while a container is maximized. Saving the back color once per
        /// control marks the selection, and that mark makes PaintItemContainer draw the hatched
        /// border.
        /// </summary>
        internal void SelectItemContainer(object itemContainer)
        {
            if (itemContainer == null || !(itemContainer is Control) || itemContainer == _placeHolder || _maximized != null)
                return;
            var ctrl = itemContainer as Control;
            ToolIconBox.Create(ctrl, this);
            if (!_backgrounds.ContainsKey(ctrl))
            {
                _backgrounds[ctrl] = ctrl.BackColor;
                ctrl.Invalidate(true);
            }
            _selectedItemContainer = ctrl;
            CaptionPanel.GetCaptionPanel(ctrl)?.ShowIcons();
        }

        /// <summary>
        /// Restores the saved back color and drops the selection mark. The selected container is
        /// kept while the context menu is open so the menu action can still use it.
        /// </summary>
        internal void DeselectItemContainer(object itemContainer)
        {
            if (itemContainer == null || !(itemContainer is Control) || itemContainer == _placeHolder || _maximized != null)
                return;

            var ctrl = itemContainer as Control;
            ToolIconBox.Remove(ctrl);
            if (!_contextMenuShown)
                _selectedItemContainer = null;

            Color color;
            if (_backgrounds.TryGetValue(ctrl, out color))
            {
                ctrl.BackColor = color;
                _backgrounds.Remove(ctrl);
                ctrl.Invalidate(true);
            }

            CaptionPanel.GetCaptionPanel(ctrl)?.HideIcons();
        }

        /// <summary>
        /// Walks down to the deepest visible control under the point, shifting the point into each
        /// child's coordinates at every level. When a type is given, it then walks up to the first
        /// control of exactly that type. Meeting a control of exactly the breaking type on the way
        /// up returns null.
        /// </summary>
        internal Control GetTopChildAtPoint(Control control, Point pt, Type type = null, Type breaking = null)
        {
            Control ctrl = null;
            pt = UseRTL(pt);
            control = control.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible);
            while (control != null)
            {
                pt.Offset(-control.Left, -control.Top);
                ctrl = control;
                control = control.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible);
            }
            if (type == null || ctrl == null)
                return ctrl;

            control = ctrl;
            while (ctrl != null)
            {
                if (ctrl.GetType() == type)
                    return ctrl;
                if (ctrl.GetType() == breaking)
                    return null;
                ctrl = ctrl.Parent;
            }
            return null;
        }

        internal static Type[] DockFillTypes = new Type[] { typeof(GroupBox) };

        /// <summary>
        /// Points within the given thickness of an edge request a resize, and corners combine two
        /// flags. With bounds (0,0,100,100) and thickness 5, the point (98,98) gives
        /// ResizeBottom|ResizeRight, while (50,50) gives Drag. An edge hit with resizing disabled
        /// returns None and does not fall back to Drag.
        /// </summary>
        internal DragType DefaultCanDrag(object itemContainer, Point pt, int thickness = 5)
        {
            var rect = _layout != null ? _layout.GetBounds(itemContainer) : _control.Bounds;
            var dragType = DragType.None;
            if (pt.Y <= rect.Top + thickness)
                dragType |= DragType.ResizeTop;
            if (pt.Y >= rect.Bottom - thickness)
                dragType |= DragType.ResizeBottom;
            if (pt.X <= rect.Left + thickness)
                dragType |= DragType.ResizeLeft;
            if (pt.X >= rect.Right - thickness)
                dragType |= DragType.ResizeRight;
            if (dragType != DragType.None)
            {
                return Options.AllowResize ? dragType : DragType.None;
            }

            return Options.AllowDrag ? DragType.Drag : DragType.None;
        }

        /// <summary>
        /// Disabled controls cannot be dragged, and neither can anything while a container is
        /// maximized.
        /// </summary>
        internal DragType CanDrag(object itemContainer, Point pt)
        {
            if (itemContainer == null || !(itemContainer is Control) || _maximized != null)
                return DragType.None;
            pt = UseRTL(pt);
            var ctrl = itemContainer as Control;
            if (!ctrl.Enabled)
                return DragType.None;
            var pti = TranslatePoint(ctrl, pt);

            // With a static tool icon and no caption panel, a move starts only from the tool icon
            // box. Borders still resize, and the body returns None.
            if (Theme.ItemContainer.ToolIcon != null && !HasCaptionPanel(ctrl) && Options.ToolIconAppearance != ToolIconAppearance.Dynamic)
            {
                if (ctrl.GetChildAtPoint(pti, GetChildAtPointSkip.Invisible) is ToolIconBox)
                {
                    return Options.AllowDrag ? DragType.Drag : DragType.None;
                }
                var dragType = DefaultCanDrag(itemContainer, pt);
                if (dragType != DragType.Drag)
                    return dragType;
                return DragType.None;
            }

            // Otherwise a point over any visible child other than a caption panel is left to that
            // child. Only the container's free area and its caption can start a drag or resize.
            var control = ctrl.GetChildAtPoint(pti, GetChildAtPointSkip.Invisible);
            if (control != null && !(control is CaptionPanel))
                return DragType.None;

            return DefaultCanDrag(itemContainer, pt);
        }

        /// <summary>
        /// Converts bounds into host coordinates by adding each ancestor's location up to the host.
        /// </summary>
        internal Rectangle GetBounds(object itemContainer)
        {
            if (itemContainer == null || !(itemContainer is Control))
                return Rectangle.Empty;

            var ctrl = itemContainer as Control;
            var rect = ctrl.Bounds;
            while ((ctrl = ctrl.Parent) != _control && ctrl != null)
            {
                rect.Offset(ctrl.Location);
            }
            return rect;
        }

        /// <summary>
        /// Width and height are snapped and clamped by RoundRect. It returns false when the result
        /// equals the current bounds, so callers can skip redundant work.
        /// </summary>
        internal bool SetBounds(object itemContainer, Rectangle rect)
        {
            var ctrl = itemContainer as Control;
            if (ctrl == null)
                return false;
            var newRect = RoundRect(rect);
            if (newRect.Equals(ctrl.Bounds))
                return false;
            ctrl.Bounds = newRect;
            ctrl.Invalidate(true);
            return true;
        }

        /// <summary>
        /// The caller owns the new bitmap, which is the container's full size.
        /// </summary>
        internal Image GetFace(object itemContainer)
        {
            if (itemContainer == null || !(itemContainer is Control))
                return null;

            var ctrl = itemContainer as Control;
            var bmp = new Bitmap(ctrl.Width, ctrl.Height);
            ctrl.DrawToBitmap(bmp, ctrl.ClientRectangle);
            return bmp;
        }

        /// <summary>
        /// Runs the drag and drop swap with the placeholder under suspended layout. The finally
        /// block resumes layout even on early returns.
        /// </summary>
        internal bool SetPlaceholderAt_ForSimplePanel(object itemContainer, Point pt)
        {
            _control.SuspendLayout();
            try
            {
                var ctrl = itemContainer as Control;

                if (pt.IsEmpty)
                    return false;

                // With no container given, the scan moves left one pixel at a time from the point
                // until it hits a visible child. If it finds none, it uses the last child. If the
                // placeholder sits after the hit child, the next child is used instead.
                if (ctrl == null)
                {
                    if (pt.IsEmpty)
                        return false;
                    if (ctrl == null)
                    {
                        while (pt.X > 0 && (ctrl = _control.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible)) == null)
                        {
                            pt.X -= 1;
                        };
                        if (ctrl == null)
                            ctrl = _control.Controls[_control.Controls.Count - 1]; //lastOne
                        else
                        {
                            var ix = _control.Controls.IndexOf(ctrl);
                            if (_control.Controls.IndexOf(_placeHolder) > ix)
                            {
                                if (ix < _control.Controls.Count - 1)
                                    ctrl = _control.Controls[ix + 1];
                            }
                        }
                    }
                }

                var parent = ctrl.Parent;
                if (parent != null)
                {
                    var ix = parent.Controls.IndexOf(ctrl);
                    // Drag start: the grab offset is recorded in the container's coordinates, the
                    // container is detached, and the placeholder takes its bounds and z-order
                    // index.
                    if (_placeHolder.Parent == null)
                    {
                        _delta = TranslatePoint(ctrl, pt);

                        ctrl.Parent = null;

                        _placeHolder.Parent = parent;
                        _placeHolder.Bounds = ctrl.Bounds;
                        parent.Controls.SetChildIndex(_placeHolder, ix);
                    }
                    else
                    {
                        // Drag move: the placeholder moves to the target's parent when needed. It
                        // is then positioned at the point minus the grab offset, so it follows the
                        // cursor where the container was grabbed.
                        if (parent.Controls.IndexOf(_placeHolder) == -1)
                        {
                            // A target that is the placeholder's own parent is refused.
                            if (ctrl == _placeHolder.Parent)
                                return false;
                            parent = ctrl.Parent;
                            _placeHolder.Parent = parent;
                        }
                        var pp = TranslatePoint(_placeHolder.Parent, pt);
                        pp.Offset(-_delta.X, -_delta.Y);
                        _placeHolder.Location = pp;
                        parent.Controls.SetChildIndex(_placeHolder, ix);
                    }
                }
                else
                {
                    // Drop: a container with no parent is the detached one, so it takes the
                    // placeholder's parent, location and z-order index, and the placeholder is
                    // removed.
                    var ix = _placeHolder.Parent.Controls.IndexOf(_placeHolder);
                    ctrl.Parent = _placeHolder.Parent;
                    ctrl.Location = _placeHolder.Location;
                    _placeHolder.Parent = null;
                    ctrl.Parent.Controls.SetChildIndex(ctrl, ix);
                }
                return true;
            }
            finally
            {
                _control.ResumeLayout();
            }
        }

        /// <summary>
        /// Reverses Detach: each id's children go back into the container registered under that id.
        /// If none is registered, the layout creates one and it is sized to fit them.
        /// </summary>
        internal void Attach(Dictionary<string, ICollection> itemContainers, OnCreate onCreate = null)
        {
            if (itemContainers == null)
                return;
            foreach (var pair in itemContainers)
            {
                var ctrl = FindById(pair.Key);

                if (ctrl == null)
                {
                    ctrl = _layout.CreateItemContainer(pair.Key) as Control;

                    int w = 0, h = 0;
                    // The new container covers the children's furthest right and bottom edges plus
                    // 10 pixels. Children reaching x 200 and y 80 give a container of 210 by 90.
                    foreach (Control child in pair.Value)
                    {
                        if (child.Right > w)
                            w = child.Right;
                        if (child.Bottom > h)
                            h = child.Bottom;
                    }
                    ctrl.Width = w + 10;
                    ctrl.Height = h + 10;

                    if (onCreate != null)
                        onCreate(ctrl);
                }

                if (ctrl != null)
                {
                    var site = _control.Site;
                    var changeService = site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

                    changeService?.OnComponentChanging(ctrl, null);
                    ctrl.Controls.AddRange(pair.Value.Cast<Control>().ToArray());
                    changeService?.OnComponentChanged(ctrl, null, null, null);
                }
            }
        }

        /// <summary>
        /// Matching uses the exact runtime type, so subclasses of excluded types are kept.
        /// </summary>
        internal Control[] GetDetachingControls(Control itemContainer, Type[] exclude)
        {
            var list = new List<Control>();
            foreach (Control ctrl in itemContainer.Controls)
            {
                if (!exclude.Contains(ctrl.GetType()))
                    list.Add(ctrl);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Removes caption panels, then empties each layout container into a map from its id to its
        /// children, leaving out caption panels and tool icon boxes. Containers with nothing left
        /// to move get no entry.
        /// </summary>
        internal Dictionary<string, ICollection> Detach()
        {
            var dict = new Dictionary<string, ICollection>();

            var site = _control.Site;
            var changeService = site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            foreach (Control itemContainer in _layout.LayoutItemContainers)
            {
                CaptionPanel.RemoveCaptionPanel(itemContainer);
                var list = GetDetachingControls(itemContainer, new Type[] { typeof(CaptionPanel), typeof(ToolIconBox) });
                if (list.Length > 0)
                {
                    dict.Add(_layout.GetId(itemContainer), list);
                    changeService?.OnComponentChanging(itemContainer, null);
                    Clear(itemContainer);
                    changeService?.OnComponentChanged(itemContainer, null, null, null);
                }
            }
            return dict;
        }

        /// <summary>
        /// Reads the control-to-id table. A control without an entry yields null.
        /// </summary>
        internal string GetId(object ctrl)
        {
            if (ctrl == null)
                return null;
            return _itemContainers[ctrl] as string;
        }

        /// <summary>
        /// True when the control has a registered id, or when it is a child of the host (a
        /// descendant at any depth in tree mode).
        /// </summary>
        internal bool IsItemContainer(Control ctrl)
        {
            return (ctrl != null && _itemContainers[ctrl] != null) || IsChild(ctrl);
        }

        /// <summary>
        /// When the id changes to a non-null value, the control repaints and the item collection is
        /// marked dirty. If it replaced an earlier id, the sync delegate gets the old and new ids,
        /// so a rename is reported rather than an add. Setting null only stores null.
        /// </summary>
        internal void SetId(object ctrl, string id)
        {
            var old = _itemContainers[ctrl] as string;
            if (old != id)
            {
                if (id != null)
                {
                    (ctrl as Control).Invalidate();
                    if (old != null)
                    {
                        _sync(_layout, old, id);
                    }
                    _items.Dirty = true;
                }
                _itemContainers[ctrl] = id;
            }
        }

        /// <summary>
        /// A linear scan of the table that returns the first control whose id equals the argument.
        /// </summary>
        internal Control FindById(string id, Control control = null)
        {
            foreach (DictionaryEntry de in _itemContainers)
            {
                if ((de.Value as string) == id)
                {
                    return de.Key as Control;
                }
            }
            return null;
        }

        internal bool IsChild(Control ctrl, Control parent = null)
        {
            if (ctrl == null)
                return false;
            if (parent == null)
                parent = _control;
            if (ctrl.Parent == parent)
                return true;
            if (!_tree)
                return false;
            return IsChild(ctrl.Parent, parent);
        }

        /// <summary>
        /// Children are moved into a bordered overlay panel that sits on the host's parent, inset
        /// 10 pixels on each side. A host at (0,0) sized 800 by 600 gives an overlay at (10,10)
        /// sized 780 by 580.
        /// </summary>
        internal void Maximize(object itemContainer)
        {

            if (itemContainer == null)
                return;
            _maximizedItemContainer = itemContainer as Control;
            _maximized = new Panel()
            {
                Parent = _control.Parent,
                Bounds = new Rectangle(_control.Left + 10, _control.Top + 10, _control.Width - 20, _control.Height - 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                BorderStyle = BorderStyle.FixedSingle,
                RightToLeft = _maximizedItemContainer.RightToLeft
            };
            // The overlay shares the original's item properties, so lookups keyed by the overlay
            // find the same caption and settings.
            _itemProps[_maximized] = _itemProps[_maximizedItemContainer];
            _maximized.BackColor = _maximizedItemContainer.BackColor;
            _maximized.BringToFront();
            _maximized.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _maximized.Controls.AddRange(GetDetachingControls(_maximizedItemContainer, new Type[] { typeof(ToolIconBox) }));
            _maximized.ContextMenuStrip = GetContextMenu();
            ToolIconBox.Create(_maximized, this);
            CaptionPanel.GetCaptionPanel(_maximized)?.MakeMaximized(true);
            _selectedItemContainer = _maximized;
            // Disabling the host blocks interaction with the containers under the overlay until
            // Restore.
            _control.Enabled = false;
        }

        /// <summary>
        /// Reverses Maximize. The overlay reference is cleared before DeselectItemContainer runs,
        /// because that method returns early while a container is maximized.
        /// </summary>
        internal void Restore()
        {
            if (_maximized == null)
                return;
            _maximizedItemContainer.Controls.AddRange(GetDetachingControls(_maximized, new Type[] { typeof(ToolIconBox) }));
            CaptionPanel.GetCaptionPanel(_maximizedItemContainer)?.MakeMaximized(false);
            _maximized.Parent = null;
            _itemProps.Remove(_maximized);
            _maximized.Dispose();
            _maximized = null;
            DeselectItemContainer(_maximizedItemContainer);
            _maximizedItemContainer = null;
            _selectedItemContainer = null;
            _control.Enabled = true;
        }

        internal void Hide()
        {
            var ctrl = _selectedItemContainer;
            // Hiding the overlay first restores it, then hides the original container.
            if (_maximized == ctrl)
            {
                ctrl = _maximizedItemContainer;
                Restore();
            }
            ctrl.Visible = false;
            _control.Invalidate(true);
        }

        internal void ShowAll()
        {
            foreach (var ctrl in GetHidden())
                ctrl.Visible = true;
        }

        /// <summary>
        /// Copies the theme's padding to the host and the placeholder color to the placeholder.
        /// Saved backgrounds are restored and the selection marks cleared, which also removes the
        /// hatched borders.
        /// </summary>
        internal void UpdateStyle()
        {
            var common = _theme.Common;
            _control.Padding = new Padding(common.Padding.Left, common.Padding.Top, common.Padding.Right, common.Padding.Bottom);
            _placeHolder.BackColor = _theme.ItemContainer.PlaceHolderColor;
            foreach (var pair in _backgrounds)
            {
                var ctrl = pair.Key as Control;
                if (ctrl != null)
                    ctrl.BackColor = pair.Value;
            }
            _backgrounds.Clear();

            // Child panels are restyled only once a theme color has been recorded, so the first
            // theme assignment leaves existing children as they are.
            if (!_expectedItemBackColor.IsEmpty)
            {
                foreach (Control ctrl in _control.Controls)
                {
                    UpdatePanelStyle(ctrl);
                    if (ctrl is C1SplitterPanel)
                    {
                        foreach (Control c in ctrl.Controls)
                        {
                            UpdateSplitPanelStyle(c);
                        }
                    }
                }
            }
            _expectedItemBackColor = _theme.ItemContainer.BackColor;

            if (_maximized != null)
                UpdatePanelStyle(_maximized);

            _control.Invalidate(true);
        }

        private void UpdatePanelStyle(Control c)
        {
            c.BackColor = _theme.ItemContainer.BackColor;
            c.Padding = Theme.ItemContainer.Padding;
            c.Margin = Theme.ItemContainer.Margins;
        }

        /// <summary>
        /// Restyles splitter panels and split containers and descends into their panels and
        /// children. Other controls, and everything below them, are left alone.
        /// </summary>
        private void UpdateSplitPanelStyle(Control ctrl)
        {
            if (ctrl is C1SplitterPanel)
            {
                UpdatePanelStyle(ctrl);
                foreach (Control c in ctrl.Controls)
                {
                    UpdateSplitPanelStyle(c);
                }
            }
            if (ctrl is global::C1.Win.C1SplitContainer.C1SplitContainer)
            {
                UpdatePanelStyle(ctrl);
                foreach (Control c in (ctrl as global::C1.Win.C1SplitContainer.C1SplitContainer).Panels)
                {
                    UpdateSplitPanelStyle(c);
                }
            }
        }

        /// <summary>
        /// Ignores controls not in the layout's list. The sync delegate gets the container's id and
        /// a null second id.
        /// </summary>
        internal void SetItemProperties(object itemContainer, ItemContainerProperties props)
        {
            if (!_layout.LayoutItemContainers.Contains(itemContainer))
                return;
            _itemProps[itemContainer] = props;
            (itemContainer as Control).Invalidate(true);
            _sync(_layout, GetId(itemContainer), null);
        }

        internal ItemContainerProperties GetItemProperties(object itemContainer)
        {
            return _itemProps[itemContainer] as ItemContainerProperties;
        }

        internal bool HasCaptionPanel(Control itemContainer)
        {
            return CaptionPanel.GetCaptionPanel(itemContainer) != null ;
        }

        internal bool HasCaption(Control itemContainer)
        {
            var props = _layout.GetItemProperties(itemContainer);
            return !string.IsNullOrEmpty(props?.Caption);
        }

        internal Control[] GetHidden()
        {
            // The hidden containers are the layout's containers whose Visible is false; the Show
            // All item and ShowAll use this list.
            var ctrls = _layout.LayoutItemContainers.Cast<Control>().Where(c => !c.Visible);
            return ctrls.ToArray();
        }

        /// <summary>
        /// A selected container gets a hatched border drawn over its padding area. The pen is as
        /// wide as the top padding, at least 1 pixel, so a top padding of 4 gives a 4-pixel border.
        /// CaptionPanel.Create runs on every paint of an item container.
        /// </summary>
        private void PaintItemContainer(Control control, Graphics g)
        {
            Color color;
            if (_backgrounds.TryGetValue(control, out color))
            {
                var pad = control.Padding.Top;
                if (pad == 0)
                    pad = 1;
                var rect = new Rectangle(
                        control.DisplayRectangle.Left - control.Padding.Left,
                        control.DisplayRectangle.Top - control.Padding.Top,
                        control.DisplayRectangle.Width + control.Padding.Left + control.Padding.Right,
                        control.DisplayRectangle.Height + control.Padding.Top + control.Padding.Bottom
                        );
                using (var br = new HatchBrush(HatchStyle.Percent20, SelectionColor, control.BackColor))
                using (var pen = new Pen(br, pad))
                {
                    g.DrawRectangle(pen, rect);
                }
            }
            CaptionPanel.Create(control, this);
        }

        private Color SelectionColor
        {
            get
            {
                return Theme.ItemContainer.Hot.BackColor;
            }
        }

        /// <summary>
        /// Converts from host client coordinates to the control's client coordinates by way of
        /// screen coordinates.
        /// </summary>
        private Point TranslatePoint(Control ctrl, Point pt)
        {
            return ctrl.PointToClient(_control.PointToScreen(pt));
        }

        /// <summary>
        /// In right-to-left mode with a visible vertical scrollbar, X is shifted left by the
        /// scrollbar width before hit tests.
        /// </summary>
        private Point UseRTL(Point pt)
        {
            if (_control.RightToLeft == RightToLeft.Yes)
                if (_control is ScrollableControl && (_control as ScrollableControl).VerticalScroll.Visible)
                    pt.X -= SystemInformation.VerticalScrollBarWidth;
            return pt;
        }

        //--------------------------------------------------------------------
        #region private fields

        private ILayout _layout;
        private Control _control, _placeHolder;
        private bool _tree;
        /// <summary>
        /// Keys are the selected containers and values are their saved back colors. A key present
        /// here marks that container as selected.
        /// </summary>
        private Dictionary<object, Color> _backgrounds = new Dictionary<object, Color>();
        private DashboardControlCollection _items;
        /// <summary>
        /// Maps each tracked control to its string id.
        /// </summary>
        private Hashtable _itemContainers = new Hashtable();
        AddRemoveItemContainerDelegate _add, _remove;
        SynchronizeItemContainerDelegate _sync;
        DashboardOptions _options;

        DashboardTheme _theme;
        /// <summary>
        /// The grab offset recorded at drag start, in the dragged container's coordinates.
        /// </summary>
        Point _delta;
        /// <summary>
        /// The overlay panel while a container is maximized, otherwise null. Selection, deselection
        /// and drag tests all check it.
        /// </summary>
        Panel _maximized;
        Control _maximizedItemContainer;
        /// <summary>
        /// Stays empty until UpdateStyle first records the theme's item back color.
        /// </summary>
        Color _expectedItemBackColor = Color.Empty;
        internal delegate void OnCreate(Control control);

        #region contextmenu
        
        ContextMenuStrip _defaultcontextMenu;
        ToolStripItem _maximizeItem, _restoreItem, _hideItem, _showItem;
        Control _selectedItemContainer;
        bool _contextMenuShown;
        #endregion
        #region item properties
        /// <summary>
        /// Maps each container, and any maximized overlay, to its item properties.
        /// </summary>
        Hashtable _itemProps = new Hashtable();
        #endregion

        #region MultiControl

        /// <summary>
        /// Rounds to the nearest multiple of the divider, with ties rounding up. With divider 10,
        /// 43 gives 40 and 45 gives 50.
        /// </summary>
        private int RoundNum(int num, int divider)
        {
            if (divider == 1) // no rounding needed
                return num;

            var remainder = num % divider;
            if (remainder * 2 < divider)
            {
                return num - remainder;
            }
            else
            {
                return num - remainder + divider;
            }
        }

        /// <summary>
        /// Keeps the location. Width and height are snapped to the span grid, then raised to the
        /// minimum size and finally capped at the maximum size.
        /// </summary>
        Rectangle RoundRect(Rectangle source)
        {
            var rect = new Rectangle(source.Left, source.Top, RoundNum(source.Width, Options.Span.Width), RoundNum(source.Height, Options.Span.Height));

            if (rect.Width < Options.MinimumItemContainerSize.Width)
                rect.Width = Options.MinimumItemContainerSize.Width;
            if (rect.Height < Options.MinimumItemContainerSize.Height)
                rect.Height = Options.MinimumItemContainerSize.Height;

            if (rect.Width > Options.MaximumItemContainerSize.Width)
                rect.Width = Options.MaximumItemContainerSize.Width;
            if (rect.Height > Options.MaximumItemContainerSize.Height)
                rect.Height = Options.MaximumItemContainerSize.Height;

            return rect;
        }
        #endregion

        #endregion
    }
}
