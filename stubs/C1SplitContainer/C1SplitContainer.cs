// STAND-IN for the split container library, which no registry serves: a plain container of
// splitter panels, with only the members that the dashboard layout uses.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1SplitContainer
{
    public class C1SplitContainer : Panel
    {
        public IList<C1SplitterPanel> Panels
        {
            get { return Controls.OfType<C1SplitterPanel>().ToList(); }
        }
    }

    public class C1SplitterPanel : Panel
    {
    }
}
