using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExternalAccountancy.Utils;

namespace ExternalAccountancy.Controls
{
    /// <summary>
    /// The search box of a list screen: the column to search (one of the keys added with
    /// AddFilterKey) and the text to look for. Enter, or another column while text is typed, raises
    /// OnFilterExecute; the screen then queries with Field and Keyword.
    /// </summary>
    public class FilterListCtrl : UserControl
    {
        public delegate void OnFilterExecuteDelegate(object sender, EventArgs args);
        public event OnFilterExecuteDelegate OnFilterExecute;

        private readonly ComboBox cmbField = new ComboBox { Dock = DockStyle.Left, Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox txtKeyword = new TextBox { Dock = DockStyle.Fill };
        private readonly List<ObjectItem> keys = new List<ObjectItem>();
        private string field = "";
        private string defaultField = null;
        private bool building = false;

        public FilterListCtrl()
        {
            Controls.Add(txtKeyword);
            Controls.Add(cmbField);
            txtKeyword.KeyDown += TxtKeyword_KeyDown;
            cmbField.SelectedIndexChanged += CmbField_SelectedIndexChanged;
        }

        /// <summary>
        /// The SQL column searched: the chosen key, or the value set before Build.
        /// </summary>
        public string Field
        {
            get { return cmbField.SelectedItem is ObjectItem item ? item.StringId : this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// The text to look for; "" when the box is empty.
        /// </summary>
        public string Keyword
        {
            get { return txtKeyword.Text.Trim(); }
        }

        public bool ShowArchival { get; private set; }

        /// <summary>
        /// Adds a column to search; the default key is chosen when Field names none of the keys.
        /// </summary>
        public void AddFilterKey(string sqlColumn, string caption, bool isDefault)
        {
            keys.Add(new ObjectItem(keys.Count, caption) { StringId = sqlColumn });
            if (isDefault)
                defaultField = sqlColumn;
        }

        /// <summary>
        /// Fills the column list from the keys and selects Field (or the default key).
        /// </summary>
        public void Build(bool showArchival)
        {
            ShowArchival = showArchival;
            building = true;
            cmbField.Items.Clear();
            cmbField.Items.AddRange(keys.ToArray());
            ObjectItem selected = keys.Find(k => k.StringId == field) ?? keys.Find(k => k.StringId == defaultField) ?? (keys.Count > 0 ? keys[0] : null);
            cmbField.SelectedItem = selected;
            building = false;
        }

        private void TxtKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                OnFilterExecute?.Invoke(this, EventArgs.Empty);
            }
        }

        private void CmbField_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!building && Keyword != "")
                OnFilterExecute?.Invoke(this, EventArgs.Empty);
        }
    }
}
