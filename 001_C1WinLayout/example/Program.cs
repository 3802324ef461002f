/*
 * Builds a form holding a dashboard layout with four controls, captions the item containers of the
 * label and list box, adds an item with id "notes" holding another label, then runs the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Layout;

namespace C1.Win.Layout.Example
{
    /// <summary>
    /// A window holding a dashboard layout, set up as designer code does.
    /// </summary>
    internal class ExampleForm : Form
    {
        public ExampleForm()
        {
            var layout = new DashboardLayout();
            var sales = new Label { Text = "Sales: 1,204", Size = new Size(160, 60) };
            var orders = new ListBox { Size = new Size(180, 100) };
            var search = new TextBox { Width = 150 };
            var refresh = new Button { Text = "Refresh", Size = new Size(90, 30) };
            orders.Items.AddRange(new object[] { "Order 1001", "Order 1002", "Order 1003" });

            layout.BeginInit();
            SuspendLayout();
            layout.Options.Span = new Size(10, 10);
            layout.Controls.Add(sales);
            layout.Controls.Add(orders);
            layout.Controls.Add(search);
            layout.Controls.Add(refresh);
            // Captions come after the adds because sales.Parent is the item container the add
            // wraps the label in, and GetId gives the id that Items looks up.
            layout.Items[layout.GetId(sales.Parent)].Caption = "Sales";
            layout.Items[layout.GetId(orders.Parent)].Caption = "Orders";
            layout.Items.Add("notes", new Control[] { new Label { Text = "Notes", Location = new Point(10, 10) } });
            Text = "Dashboard layout";
            ClientSize = new Size(640, 400);
            Controls.Add(layout);
            layout.EndInit();
            ResumeLayout(false);
        }

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
