/*
 * Links a dashboard item's caption to the item properties that the helper keeps for the item's
 * container.
 */
namespace C1.Win.Layout
{
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Dashboard item whose container is a control.
    /// </summary>
    internal class DashboardControlItem : DashboardItem
    {
		#region Fields

		private ControlLayoutHelper _helper;

        #endregion

        #region Ctor
        
        public DashboardControlItem(ControlLayoutHelper helper, object itemContainer, string id, IList items)
            : base(helper.Layout, itemContainer, id, items)
        {
            _helper = helper;
        }

        #endregion

        #region Properties

        public override string Caption
        {
            get
            {
				// Returns null when the container has no properties.
				return _helper.GetItemProperties(ItemContainer)?.Caption;
			}
            set
            {
				// Without a container the value is dropped. Otherwise a fresh properties object
				// holding only the caption is stored.
				if (ItemContainer != null)
				{
					_helper.SetItemProperties(ItemContainer, new ItemContainerProperties() { Caption = value });
				}
            }
        }
        #endregion
    }
}
