// Stand-in for DevExpress (commercial, not to be had): the DevExpress.Utils enums and appearance
// settings the project sets, kept as plain values, and the namespaces it imports without using.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum ToolTipAnchor { Default, Object, Cursor }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    /// <summary>Appearance settings; only LabelControl applies its Font.</summary>
    public class AppearanceObject
    {
        private Font font;
        internal System.Action<Font> FontChanged;
        public Font Font { get => font; set { font = value; FontChanged?.Invoke(value); } }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public StandIn.AppearanceOptions Options { get; } = new();
        public StandIn.TextOptions TextOptions { get; } = new();
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
    }
}

namespace DevExpress.StandIn
{
    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool HighPriority { get; set; }
    }

    public class TextOptions
    {
        public DevExpress.Utils.HorzAlignment HAlignment { get; set; }
    }
}

// Namespaces the project imports but takes nothing from.
namespace DevExpress.Data { internal class StandInNamespaceAnchor { } }
namespace DevExpress.Utils.Internal { internal class StandInNamespaceAnchor { } }
namespace DevExpress.Spreadsheet.Charts { internal class StandInNamespaceAnchor { } }
namespace DevExpress.XtraTreeList.Nodes { internal class StandInNamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.Layout { internal class StandInNamespaceAnchor { } }
