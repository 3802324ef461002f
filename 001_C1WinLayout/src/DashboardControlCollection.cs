/*
 * Presents the panels directly inside the dashboard's control as a keyed collection of items.
 * Populate rebuilds the item list from the child controls, taking each item's id from the helper.
 * Each change method edits the control's Controls collection and sets Dirty, so the items reflect
 * the control rather than being edited directly. Panels are created through the layout's
 * CreateItemContainer and filled with the item's controls.
 */
namespace C1.Win.Layout
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml.Linq;

    /// <summary>
    /// A concrete implementation of DashboardCollection that manages the item panels of a control.
    /// </summary>
    internal class DashboardControlCollection : DashboardCollection
    {
        protected ControlLayoutHelper _helper;
        protected ILayout _layout;
        protected Control _control;

        // Constructor
        internal DashboardControlCollection(ControlLayoutHelper helper)
        {
            _helper = helper;
            _layout = helper.Layout;
            _control = helper.Control;
        }

        /// <summary>
        /// Dirty is cleared and the list emptied before rebuilding. Every child must be a Panel,
        /// and ids must be unique, or the rebuild stops with an exception.
        /// </summary>
        protected override void Populate()
        {
            Dirty = false;
            _items.Clear();

            foreach (Control item in _control.Controls)
            {
                Panel panel = item as Panel;
                if (panel == null)
                    throw new NotChildContainerException();

                string id = _helper.GetId(panel);
                if (this[id] != null)
                    throw new DuplicateNameException();

                _items.Add(new DashboardControlItem(_helper, item, id, item.Controls));
            }
        }

        public override DashboardItem Add(string id, IList items)
        {
            // The new panel is added to the control, then looked up by id after the collection is
            // marked dirty.
            Control container = CreatePanel(id, items);
            _control.Controls.Add(container);

            Dirty = true;
            return this[id];
        }

        public override void Clear()
        {
            ControlLayoutHelper.Clear(_control);
            Dirty = true;
        }

        public override void InsertBefore(string id, DashboardItem newItem)
        {
            DashboardItem existingItem = this[id];
            if (existingItem == null)
                throw new NameNotFoundException();

            Control container = GetPanel(newItem);
            _control.Controls.Add(container);
            // The panel is appended first and then moved to the existing item's index, which puts
            // it just ahead. With the existing item at index 2, the new panel goes to 2 and the
            // existing item becomes 3.
            _control.Controls.SetChildIndex(container, _control.Controls.GetChildIndex(existingItem.ItemContainer as Control));

            Dirty = true;
        }

        public override void InsertAfter(string id, DashboardItem newItem)
        {
            DashboardItem existingItem = this[id];
            if (existingItem == null)
                throw new NameNotFoundException();

            Control container = GetPanel(newItem);
            _control.Controls.Add(container);
            // Moving to the existing item's index plus one puts the new panel right after it. With
            // the existing item at index 2, the new panel lands at 3.
            _control.Controls.SetChildIndex(container, _control.Controls.GetChildIndex(existingItem.ItemContainer as Control) + 1);

            Dirty = true;
        }

        /// <summary>
        /// Returns false and changes nothing when the id is not found.
        /// </summary>
        public override bool Remove(string id)
        {
            DashboardItem item = this[id];
            if (item != null)
            {
                _control.Controls.Remove(item.ItemContainer as Control);
                Dirty = true;
                return true;
            }

            return false;
        }

        private Control CreatePanel(string id, IList items)
        {
            Panel panel = _layout.CreateItemContainer(id) as Panel;
            // The container is emptied before the given items are added; any item that is not a
            // Control makes the cast throw.
            ControlLayoutHelper.Clear(panel);
            panel.Controls.AddRange(items.Cast<Control>().ToArray());
            return panel;
        }

        private Control GetPanel(DashboardItem newItem)
        {
            Control panel = null;
            // An item already in this collection keeps its own container, so inserting it moves
            // it. A different item with an id already in use is rejected.
            if (_items.Contains(newItem))
            {
                panel = newItem.ItemContainer as Control;
            }
            else if (this[newItem.Id] != null)
            {
                throw new DuplicateNameException();
            }

            if (panel == null)
                panel = CreatePanel(newItem.Id, newItem.Items);

            return panel;
        }
    }
}
