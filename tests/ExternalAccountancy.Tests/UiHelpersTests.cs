using System;
using DevExpress.XtraEditors;
using ExternalAccountancy.Utils;
using Xunit;

namespace ExternalAccountancy.Tests
{
    public class UiHelpersTests
    {
        [Fact]
        public void GetDateRanges_GivesTheChosenRangeAsSqlBounds()
        {
            ComboBoxEdit range = new ComboBoxEdit();
            range.Properties.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" });
            DateEdit day = new DateEdit { DateTime = new DateTime(2025, 3, 5, 14, 0, 0) };

            range.SelectedIndex = 6;
            var dates = FormUtils.GetDateRanges(range, day, true);
            Assert.Equal("2025-03-05 00:00:00", dates["from"]);
            Assert.Equal("2025-03-05 23:59:59", dates["to"]);

            range.SelectedIndex = 3;
            dates = FormUtils.GetDateRanges(range, day);
            DateTime from = DateTime.Parse(dates["from"]);
            Assert.Equal(DayOfWeek.Monday, from.DayOfWeek);
            Assert.Equal(from.AddDays(6), DateTime.Parse(dates["to"]));

            range.SelectedIndex = 0;
            Assert.Equal("", FormUtils.GetDateRanges(range, day)["from"]);
        }
    }
}
