/*
 * Replaces the Controls collection of a layout container so that every direct child is an item
 * panel. Panels are added as they are. Any other control is wrapped in a new item container with a
 * GUID id, and that container is either fitted to the control or set to fill. Designer change
 * notifications surround the add when the owner is sited.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace C1.Win.Layout
{
    internal class DashboardLayoutControlCollection : Control.ControlCollection
    {
        private ILayout _layout;

        internal DashboardLayoutControlCollection(ILayout layout) : base((Control)layout.Container)
        {
            _layout = layout;
        }

        public override void Add(Control value)
        {
            // Outside a designer the site is null, so both change notifications are skipped.
            var site = (Owner as IComponent)?.Site;
            var changeService = (IComponentChangeService)site?.GetService(typeof (IComponentChangeService));
            if (value is Panel)
            {
                changeService?.OnComponentChanging(value, null);
                base.Add(value);
            }
            else
            {
                var panel = (Control)_layout.CreateItemContainer(Guid.NewGuid().ToString());
                changeService?.OnComponentChanging(value, null);
                panel.Controls.Add(value);
                value.LocationChanged += Value_LocationChanged;

                // Only a sited owner docks the listed control types to fill their panel.
                if (site != null && ControlLayoutHelper.DockFillTypes.Contains(value.GetType()))
                {
                    value.Dock = DockStyle.Fill;
                }
                else
                {
                    // Otherwise the panel grows, never shrinks, to hold the control plus padding.
                    // A 100×50 control with 5-pixel padding needs 110×60.
                    var width = value.Width + panel.Padding.Horizontal;
                    var height = value.Height + panel.Padding.Vertical;
                    if (panel.Width < width)
                        panel.Width = width;
                    if (panel.Height < height)
                        panel.Height = height;
                }
            }
            changeService?.OnComponentChanged(value, null, null, null);
        }

        /// <summary>
        /// Runs once: the first location change detaches the handler and moves the control to (10,
        /// 10).
        /// </summary>
        private void Value_LocationChanged(object sender, EventArgs e)
        {
            (sender as Control).LocationChanged -= Value_LocationChanged;
            (sender as Control).Location = new System.Drawing.Point(10, 10);
        }
    }
}
