using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;

namespace ExternalAccountancy.Utils
{
    public static class FormUtils
    {
        /// <summary>
        /// The range chosen in a date-range combo as "from"/"to" SQL date literals ("" = no bound).
        /// Indexes: 0 all, 1 yesterday, 2 today, 3 this week, 4 this month, 5 this year, 6 the day
        /// in dayEdit, 7 last 7 days, 8 last month, 9 last year (both up to today). withTime adds
        /// the times of day, for timestamp columns.
        /// </summary>
        public static Dictionary<string, string> GetDateRanges(ComboBoxEdit rangeEdit, DateEdit dayEdit, bool withTime = false)
        {
            DateTime today = DateTime.Today;
            DateTime weekStart = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);
            DateTime yearStart = new DateTime(today.Year, 1, 1);
            DateTime? from = null, to = null;
            switch (rangeEdit.SelectedIndex)
            {
                case 1: from = to = today.AddDays(-1); break;
                case 2: from = to = today; break;
                case 3: from = weekStart; to = weekStart.AddDays(6); break;
                case 4: from = monthStart; to = monthStart.AddMonths(1).AddDays(-1); break;
                case 5: from = yearStart; to = yearStart.AddYears(1).AddDays(-1); break;
                case 6: from = to = dayEdit.DateTime.Date; break;
                case 7: from = today.AddDays(-7); to = today; break;
                case 8: from = today.AddMonths(-1); to = today; break;
                case 9: from = today.AddYears(-1); to = today; break;
            }
            return new Dictionary<string, string>
            {
                { "from", from == null ? "" : from.Value.ToString("yyyy-MM-dd") + (withTime ? " 00:00:00" : "") },
                { "to", to == null ? "" : to.Value.ToString("yyyy-MM-dd") + (withTime ? " 23:59:59" : "") }
            };
        }

        /// <summary>
        /// The ID column of the focused row, or -1 when no row is focused.
        /// </summary>
        public static int GetSelectedRowID(GridView view)
        {
            DataRow row = view.GetDataRow(view.FocusedRowHandle);
            if (row == null || row["ID"] == DBNull.Value)
                return -1;
            return Convert.ToInt32(row["ID"]);
        }

        /// <summary>
        /// A column of the focused row as text; "" when no row is focused.
        /// </summary>
        public static string GetSelectedRowCell(GridView view, string column)
        {
            return Convert.ToString(view.GetDataRow(view.FocusedRowHandle)?[column]);
        }

        /// <summary>
        /// Selects the ObjectItem with that ID, or the first item when none has it.
        /// </summary>
        public static void SetComboBoxItem(ComboBoxEdit comboBox, int id)
        {
            int index = 0;
            for (int i = 0; i < comboBox.Properties.Items.Count; i++)
            {
                if (comboBox.Properties.Items[i] is ObjectItem item && item.ID == id)
                {
                    index = i;
                    break;
                }
            }
            if (comboBox.Properties.Items.Count > 0)
                comboBox.SelectedIndex = index;
        }
    }
}
