namespace C1.Win.Layout.Styles
{
    using System.Drawing;
    using System.Windows.Forms;
    using C1.Win.Layout.Properties;

    /// <summary>
    /// The look of a dashboard. A new theme is the plain default one.
    /// </summary>
    public class DashboardTheme
    {
        public CommonStyle Common { get; } = new CommonStyle();

        public ItemContainerStyle ItemContainer { get; } = new ItemContainerStyle();

        public ColorStyle ContainerHeader { get; } = new ColorStyle { BackColor = Color.LightSteelBlue, ForeColor = Color.Black };
    }

    public class CommonStyle
    {
        /// <summary>The padding of the layout itself.</summary>
        public Padding Padding { get; set; } = new Padding(5);
    }

    public class ItemContainerStyle
    {
        public Color BackColor { get; set; } = Color.White;

        public Padding Padding { get; set; } = new Padding(5);

        public Padding Margins { get; set; } = new Padding(5);

        public Color PlaceHolderColor { get; set; } = Color.Gainsboro;

        /// <summary>The tool icon of a container without caption; null shows none.</summary>
        public Image ToolIcon { get; set; } = Resources.ToolIcon;

        /// <summary>The tool icon drawn on a caption bar.</summary>
        public Image InnerToolIcon { get; set; } = Resources.ToolIcon;

        /// <summary>The selection frame's color.</summary>
        public ColorStyle Hot { get; } = new ColorStyle { BackColor = Color.SteelBlue };
    }

    public class ColorStyle
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }
}
