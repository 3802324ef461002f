/*
 * Keeps a caption strip docked to the top of an item container and lays out the caption text and
 * its maximize/restore and tool icon buttons. Create finds or builds the single caption panel for
 * a container and removes extra ones. OnLayout measures the caption and sets the strip's height.
 * When that height changes, it shifts the container's other children by the same amount, and
 * Remove shifts them back when the strip goes away. The _suppressMoving flag stops that shifting
 * from running again while it is already in progress or while the panel is detaching.
 */
namespace C1.Win.Layout
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using C1.Win.Layout.Styles;

    internal class CaptionPanel : Panel
    {
        #region Constructors

        /// <summary>
        /// While true, OnLayout does not shift sibling controls; this keeps the shift from
        /// happening twice during a height change or removal.
        /// </summary>
        private bool _suppressMoving = false;
        /// <summary>
        /// Caption size measured in OnLayout and reused by OnPaintBackground; it stays Empty until
        /// the first layout with a parent.
        /// </summary>
        private SizeF _textSize = SizeF.Empty;

        private Button _maxRestButton;
        private Control _toolIcon;
        private ControlLayoutHelper _helper;

        internal DashboardTheme Theme { get; set; }
        
        internal CaptionPanel(ControlLayoutHelper helper)
        {
            _helper = helper;
            this.Padding = new Padding(3);

            // The caption carries its own tool icon, which is why ToolIconBox.Create skips
            // containers that have a caption.
            _toolIcon = ToolIconBox.CreateBox(this, helper);
            _toolIcon.Visible = false;
            _toolIcon.Anchor = (helper.Control.RightToLeft == RightToLeft.Yes ? AnchorStyles.Left : AnchorStyles.Right) | AnchorStyles.Top;

            _maxRestButton = new Button();
            _maxRestButton.FlatStyle = FlatStyle.Flat;
            _maxRestButton.FlatAppearance.BorderSize = 0;
            _maxRestButton.Visible = false;
            _maxRestButton.Size = new Size(16, 16);
            _maxRestButton.BackgroundImageLayout = ImageLayout.Zoom;
            _maxRestButton.Anchor = (helper.Control.RightToLeft == RightToLeft.Yes ? AnchorStyles.Left : AnchorStyles.Right) | AnchorStyles.Top;
            _maxRestButton.Parent = this;

            _maxRestButton.Top = this.Padding.Top;
            _toolIcon.Top = this.Padding.Top; 

            // Wires the Maximize handler and hides both buttons, so a new caption starts in the
            // normal state with no icons showing.
            MakeMaximized(false);
        }

        internal static Control Create(Control itemContainer, ControlLayoutHelper helper)
        {
            // A sited container gets no caption panel, and the container is left as it is.
            if (itemContainer.Site != null)
            {
                return null;
            }

            // When the container should not have a caption, any existing caption panels are
            // removed, which also shifts the other children back up.
            if (!helper.HasCaption(itemContainer))
            {
                RemoveCaptionPanel(itemContainer);
                return null;
            }

            CaptionPanel captionPanel = null;
            // Iterates over a copy because Remove detaches panels from the collection being
            // walked; the first CaptionPanel in Controls order is kept.
            foreach (Control control in itemContainer.Controls.Cast<Control>().ToArray())
            {
                if (control is CaptionPanel)
                {
                    if (captionPanel == null)
                    {
                        captionPanel = control as CaptionPanel;
                    }
                    else
                    {
                        // remove "duplicated" captions
                        (control as CaptionPanel).Remove();
                    }
                }
            }

            if (captionPanel == null)
            {
                // Starting at Height 0 means the first OnLayout shifts the other children down by
                // the full caption height, for example 22 pixels.
                captionPanel = new CaptionPanel(helper)
                {
                    Dock = DockStyle.Top,
                    Height = 0,
                    Theme = helper.Theme,
                    Parent = itemContainer
                };
                // In docking order the backmost control docks first, so this gives the caption the
                // top edge ahead of other docked siblings.
                captionPanel.SendToBack();

                // Layout runs at once so the height and sibling offsets are correct before buttons
                // are positioned and the panel repaints.
                captionPanel.OnLayout(new LayoutEventArgs(captionPanel, null));
                captionPanel.AdjustButtons();
                captionPanel.Invalidate(true);
            }

            return captionPanel;
        }

		/// <summary>
		/// Returns CaptionPanel for specified control.
		/// </summary>
		/// <param name="control">control</param>
		/// <returns>CaptionPanel</returns>
		internal static CaptionPanel GetCaptionPanel( Control control )
		{
			// Returns the first CaptionPanel child, or null when the control is null or has none.
			if ( control == null )
				return null;

            foreach (Control c in control.Controls)
                if (c is CaptionPanel)
					return c as CaptionPanel;
			
			return null;
		}
        #endregion

        #region Public methods

        internal void MakeMaximized(bool maximized)
        {
            // Both handlers are detached first, so exactly one Click handler is attached however
            // often or in whatever state this is called.
            _maxRestButton.Click -= Maximize_Click;
            _maxRestButton.Click -= Restore_Click;
            
            if (maximized)
            {
                _maxRestButton.BackgroundImage = Properties.Resources.Restore;
                _maxRestButton.Click += Restore_Click;
                // Maximized hides only the tool icon and leaves the button's visibility as it was;
                // the normal state hides both.
                _toolIcon.Visible = false;
            }
            else
            {
                _maxRestButton.BackgroundImage = Properties.Resources.Maximize;
                _maxRestButton.Click += Maximize_Click;
                HideIcons();
            }

            AdjustButtons();
        }

        /// <summary>
        /// Places the buttons against the trailing edge. With Width 200, padding 3 and 16-pixel
        /// buttons in left-to-right mode, the button sits at 181 when the icon is hidden. When the
        /// icon is shown, the button sits at 165 and the icon at 181. In right-to-left mode, the
        /// icon sits at 3 and the button at 19.
        /// </summary>
        internal void AdjustButtons()
        {
            if (!_toolIcon.Visible)
            {
                _maxRestButton.Left = this.RightToLeft == RightToLeft.Yes ? this.Padding.Left : this.Width - _maxRestButton.Width - this.Padding.Right;
            }
            else
            {
                _maxRestButton.Left = this.RightToLeft == RightToLeft.Yes ? this.Padding.Left + _maxRestButton.Width 
                    : this.Width - _maxRestButton.Width - _toolIcon.Width - this.Padding.Right;
            }
            _toolIcon.Left = this.RightToLeft == RightToLeft.Yes ? this.Padding.Left : this.Width - _toolIcon.Width - this.Padding.Right;
        }

        internal void ShowIcons()
        {
            _maxRestButton.Visible = true;
            _toolIcon.Visible = true;

            AdjustButtons();
        }

        /// <summary>
        /// Unlike ShowIcons, this does not reposition the buttons.
        /// </summary>
        internal void HideIcons()
        {
            _maxRestButton.Visible = false;
            _toolIcon.Visible = false;
        }

        #endregion

        #region Event handlers

        private void Maximize_Click(object sender, EventArgs e)
        {
            _helper.Maximize(this.Parent);
        }

        private void Restore_Click(object sender, EventArgs e)
        {
            _helper.Restore();
        }

        #endregion

        #region Internal stuff

        private void Remove()
        {
            // Moves siblings up by the space the caption occupied, undoing the downward shift that
            // OnLayout applied.
            MoveControls(this.Parent, -(this.Height + this.Top));
            // The flag is held while detaching, so layout raised on this panel meanwhile does not
            // shift the siblings again.
            _suppressMoving = true;
            this.Parent = null;
            _suppressMoving = false;
            Dispose();
        }

        private void MoveControls(Control parent, int diff)
        {
            // Skips this panel and ToolIconBox children, which are positioned by their own
            // anchors. Layout is suspended so all moves apply as one batch.
            if (diff == 0)
                return;
            parent.SuspendLayout();
            foreach (Control child in parent.Controls)
            {
                if (child != this && !(child is ToolIconBox))
                {
                    child.Top += diff;
                }
            }
            parent.ResumeLayout();
        }

        internal static void RemoveCaptionPanel(Control control)
        {
            // Iterates over a copy because each Remove detaches the panel from this collection.
            foreach (Control child in control.Controls.Cast<Control>().ToArray())
            {
                if (child is CaptionPanel)
                {
                    (child as CaptionPanel).Remove();
                }
            }
        }
        #endregion

        #region Overrides

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (Parent == null)
            {
                return;
            }

            using (Graphics g = this.CreateGraphics())
            {
				// The caption comes from the parent's item properties and is measured in the
				// parent's font; a null caption is passed through when no properties exist.
				_textSize = g.MeasureString(_helper.GetItemProperties(this.Parent)?.Caption, this.Parent.Font);
            }

            // Height is the text height plus vertical padding, but never less than the button
            // height plus padding. With padding 3, 15-pixel text gives 21, which rises to 22 for
            // the 16-pixel button.
            int captionHeight = (int)_textSize.Height + this.Padding.Top + this.Padding.Bottom;
            int btnHeight = _maxRestButton.Height + this.Padding.Top + this.Padding.Bottom;
            if (captionHeight < btnHeight)
                captionHeight = btnHeight;

            // Setting Height raises layout again; the flag keeps that nested pass from shifting
            // siblings a second time.
            if (this.Height != captionHeight && !_suppressMoving)
            {
                _suppressMoving = true;
                // The difference between the new and old height, plus Top, is how far siblings
                // move. From Height 0 to 22 at Top 0, they move down 22.
                MoveControls(this.Parent, captionHeight - this.Height + this.Top);
                this.Height = captionHeight;
                _suppressMoving = false;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (Parent == null)
            {
                return;
            }

            // Centres the text vertically once it has been measured; before that, the text sits at
            // the top padding.
            int textTop = _textSize.IsEmpty ? this.Padding.Top : (this.Height - (int)_textSize.Height) / 2;
            // In right-to-left mode, the text is right-aligned inside the padding using the
            // measured width.
            int textLeft = this.RightToLeft == RightToLeft.Yes ? this.Width - this.Padding.Right - (int)_textSize.Width : this.Padding.Left;

            // Theme colours take precedence; without a theme, the control's own BackColor and
            // ForeColor are used.
            using (SolidBrush brush = new SolidBrush(Theme != null ? Theme.ContainerHeader.BackColor : BackColor))
            {
                e.Graphics.FillRectangle(brush, new Rectangle(0, 0, this.Width, this.Height));
            }

			using ( SolidBrush brush = new SolidBrush( Theme != null ? Theme.ContainerHeader.ForeColor : this.ForeColor ) )
			{
				e.Graphics.DrawString( _helper.GetItemProperties(this.Parent)?.Caption, this.Font, brush, new Point( textLeft, textTop ) );
			}
		}
		#endregion
	}
}
