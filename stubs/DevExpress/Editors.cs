// Stand-in for DevExpress (commercial, not to be had): the XtraEditors controls the project uses,
// each over the matching System.Windows.Forms control. Setting a value from code raises the same
// change event as the user's edit, as the screens expect.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.StandIn;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form { }

    public class SimpleButton : Button { }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance.FontChanged = f => Font = f;
        }
        public AppearanceObject Appearance { get; } = new();
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new CheckEditProperties(this); }
        public CheckEditProperties Properties { get; }
        public string ToolTip { get; set; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            // The list never takes typed text here, whatever Properties.TextEditStyle is set to,
            // while in DevExpress the default Standard style lets the user type into the box.
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new ComboBoxProperties(this);
        }
        public ComboBoxProperties Properties { get; }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEditProperties Properties { get; } = new();
        public DateTime DateTime { get => Value; set => Value = value; }
        /// <summary>null (empty) keeps the current date, so DateTime always has a value.</summary>
        public object EditValue { get => Value; set { if (value != null) Value = (DateTime)value; } }
        public event EventHandler EditValueChanged;
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new TextEditProperties(this); }
        public TextEditProperties Properties { get; }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }

    /// <summary>The in-place editor a grid cell's button click is raised from.</summary>
    public class ButtonEdit : TextEdit { }

    public class PictureEdit : PictureBox
    {
        public PictureEdit() { SizeMode = PictureBoxSizeMode.Zoom; }
        public PictureEditProperties Properties { get; } = new();
        /// <summary>An Image, or the bytes of one.</summary>
        public object EditValue
        {
            get => Image;
            set => Image = value as Image ?? (value is byte[] b ? Image.FromStream(new MemoryStream(b)) : null);
        }
    }

    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl() { Properties = new ProgressBarProperties(this); }
        public ProgressBarProperties Properties { get; }
        /// <summary>Clamped to the range instead of throwing.</summary>
        public int Position { get => Value; set => Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
    }

    public class MarqueeProgressBarControl : ProgressBar
    {
        public MarqueeProgressBarControl()
        {
            Style = ProgressBarStyle.Marquee;
            Properties = new ProgressBarProperties(this);
        }
        public ProgressBarProperties Properties { get; }
        public object EditValue { get; set; }
    }

    public class FormatConditionRuleExpression
    {
        public string Expression { get; set; } = "";
        public AppearanceObject Appearance { get; } = new();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, DropDown, Close }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder }

    public class EditorButtonImageOptions { }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered,
            AppearanceObject appearancePressed, AppearanceObject appearanceDisabled, string toolTip, object tag, object superTip, ToolTipAnchor toolTipAnchor)
        {
            Kind = kind; Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft;
        }
        public ButtonPredefines Kind { get; }
        public string Caption { get; } = "";
        /// <summary>Pixels; 0 or less means the default width.</summary>
        public int Width { get; } = -1;
        public bool Enabled { get; } = true;
        public bool Visible { get; set; } = true;
        public bool IsLeft { get; }
        /// <summary>Position in the owning Buttons collection.</summary>
        public int Index { get; internal set; } = -1;
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string DisplayValueChecked { get; set; }
        public string DisplayValueUnchecked { get; set; }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
    }

    /// <summary>A grid column's in-cell buttons; the grid raises ButtonClick when one is clicked.</summary>
    public class RepositoryItemButtonEdit : RepositoryItem
    {
        public EditorButtonCollection Buttons { get; } = new();
        public TextEditStyles TextEditStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object editor, EditorButton button) => ButtonClick?.Invoke(editor, new ButtonPressedEventArgs(button));
    }
}

namespace DevExpress.StandIn
{
    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item)
        {
            base.InsertItem(index, item);
            for (int i = index; i < Count; i++) this[i].Index = i;
        }
    }

    public class InitProperties : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CheckEditProperties : InitProperties
    {
        private readonly CheckBox owner;
        internal CheckEditProperties(CheckBox owner) { this.owner = owner; }
        public string Caption { get => owner.Text; set => owner.Text = value; }
    }

    public class ComboBoxProperties : InitProperties
    {
        private readonly ComboBox owner;
        internal ComboBoxProperties(ComboBox owner) { this.owner = owner; }
        public ComboBox.ObjectCollection Items => owner.Items;
        /// <summary>
        /// Buttons added here are only kept in the collection and are never drawn, unlike
        /// DevExpress, which shows them beside the editor's text.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new();
        /// <summary>Plain: the list never takes typed text.</summary>
        public TextEditStyles TextEditStyle { get; set; }
    }

    public class CalendarProperties : InitProperties
    {
        public EditorButtonCollection Buttons { get; } = new();
    }

    public class DateEditProperties : CalendarProperties
    {
        public CalendarProperties CalendarTimeProperties { get; } = new();
    }

    public class TextEditProperties : InitProperties
    {
        private readonly TextBox owner;
        internal TextEditProperties(TextBox owner) { this.owner = owner; }
        public bool ReadOnly { get => owner.ReadOnly; set => owner.ReadOnly = value; }
        public int MaxLength { get => owner.MaxLength; set => owner.MaxLength = value; }
    }

    public class PictureEditProperties : InitProperties
    {
        public bool AllowFocused { get; set; }
        public DefaultBoolean AllowScrollOnMouseWheel { get; set; }
        public DefaultBoolean AllowZoom { get; set; }
        public AppearanceObject Appearance { get; } = new();
        public BorderStyles BorderStyle { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class ProgressBarProperties : InitProperties
    {
        private readonly ProgressBar owner;
        internal ProgressBarProperties(ProgressBar owner) { this.owner = owner; }
        public int Maximum { get => owner.Maximum; set => owner.Maximum = value; }
    }
}
