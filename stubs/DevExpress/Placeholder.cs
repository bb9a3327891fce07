// Stand-in for DevExpress (commercial, not to be had): placeholder until the full stand-in lands.
namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView
    {
        public void SaveLayoutToStream(System.IO.Stream stream) { }
        public void RestoreLayoutFromStream(System.IO.Stream stream) { }
    }
}
namespace DevExpress.XtraGrid.Views.Grid { internal class Anchor { } }
namespace DevExpress.XtraGrid.Views.Layout { internal class Anchor { } }
namespace DevExpress.XtraGrid
{
    public class GridControl : System.Windows.Forms.Control
    {
        public DevExpress.XtraGrid.Views.Base.BaseView MainView { get; set; } = new();
    }
}
