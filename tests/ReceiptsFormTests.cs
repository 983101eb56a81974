/*
 * Tests ReceiptsForm against the shared database by setting its editor controls and clicking its
 * buttons, then reading receipts back through Db. The assembly attribute makes xUnit run every
 * test in the assembly one at a time. These tests need that because they share database rows, the
 * static DatabaseHelper connection string some of them swap, the thread culture, and the open
 * forms that Dialogs scans.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HousingUtilitiesApp.Tests
{
    public class ReceiptsFormTests
    {
        /// <summary>
        /// Read once when the class loads; receipts are created and expected in this year, and Year
        /// - 1 serves as an earlier period.
        /// </summary>
        private static readonly int Year = DateTime.Now.Year;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs, and Ownership is resolved,
        /// before every test body.
        /// </summary>
        public ReceiptsFormTests()
        {
            // The test ownership must exist before a form fills its ownership combo.
            Assert.True(Db.Ownership > 0);
        }

        private static void Select(Form form, int receiptId)
        {
            var grid = Db.Find<DataGridView>(form, "dataGridViewReceipts");
            // Making a cell current selects that receipt, which the form is expected to copy into
            // its editor; First throws if the receipt is not in the grid.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>()
                .First(r => Convert.ToInt32(r.Cells["receipt_id"].Value) == receiptId).Cells["receipt_id"];
        }

        private static void Fill(Form form, int month, string total = null, string penalty = null)
        {
            var ownership = Db.Find<ComboBox>(form, "comboBoxOwnership");
            // The items are ComboBoxItem objects, so the test ownership is picked by its Value
            // rather than by its text.
            ownership.SelectedItem = ownership.Items.OfType<ComboBoxItem>().First(i => i.Value == Db.Ownership);
            Db.Find<ComboBox>(form, "comboBoxPeriodMonth").SelectedItem = month;
            Db.Find<ComboBox>(form, "comboBoxPeriodYear").SelectedItem = Year;
            // Without a total, both amount boxes keep whatever the form already holds.
            if (total == null)
                return;
            Db.Find<TextBox>(form, "textBoxTotalAmount").Text = total;
            Db.Find<TextBox>(form, "textBoxPenalty").Text = penalty;
        }

        private static void Click(Form form, string button)
        {
            Db.Find<Button>(form, button).PerformClick();
        }

        private static DataTable Receipts(int month)
        {
            return Db.Query("SELECT * FROM receipts WHERE ownership_id = @p0 AND period_month = @p1 AND period_year = @p2",
                Db.Ownership, month, Year);
        }

        [Fact]
        public void ListShowsLatestPeriodFirstAndFillsEditorFromSelectedRow()
        {
            // These are inserted out of period order, so id order alone would give older, latest,
            // middle. The grid is expected to list 2/Year first, then 1/Year, then 12/Year-1.
            int older = Db.Receipt(12, Year - 1);
            int latest = Db.Receipt(2, Year, 1234.5m);
            int middle = Db.Receipt(1, Year);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                var ids = Db.Find<DataGridView>(form, "dataGridViewReceipts").Rows.Cast<DataGridViewRow>()
                    .Select(r => Convert.ToInt32(r.Cells["receipt_id"].Value)).ToList();
                // Other receipts in the shared database may sit between them, so only the relative
                // order is checked.
                Assert.True(ids.IndexOf(latest) < ids.IndexOf(middle) && ids.IndexOf(middle) < ids.IndexOf(older));

                Select(form, latest);

                Assert.Equal(Db.Ownership, ((ComboBoxItem)Db.Find<ComboBox>(form, "comboBoxOwnership").SelectedItem).Value);
                Assert.Equal(2, Db.Find<ComboBox>(form, "comboBoxPeriodMonth").SelectedItem);
                Assert.Equal(Year, Db.Find<ComboBox>(form, "comboBoxPeriodYear").SelectedItem);
                Assert.Equal(1234.5m.ToString("F2"), Db.Find<TextBox>(form, "textBoxTotalAmount").Text);
                Assert.Empty(dialogs.Shown);
            }
        }

        [Fact]
        public void AddInsertsReceiptAndRefusesSecondForSamePeriod()
        {
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                // Amounts go in as current-culture text: a total of 250.75 and a penalty of 1.25.
                Fill(form, 3, 250.75m.ToString(), 1.25m.ToString());
                Click(form, "buttonAdd");
                // This has the same ownership, month and year as the receipt just added, so it
                // must be refused whatever the amounts are.
                Fill(form, 3, 99m.ToString(), "0");
                Click(form, "buttonAdd");

                Assert.Equal(new[] { "Успех: Квитанция успешно добавлена!", "Ошибка: Квитанция за этот период уже существует!" }, dialogs.Shown);
                DataTable rows = Receipts(3);
                // Only one month-3 row can exist because Ownership deleted this ownership's
                // receipts at the start of the run.
                Assert.Single(rows.Rows);
                Assert.Equal(250.75m, rows.Rows[0]["total_amount"]);
                Assert.Equal(1.25m, rows.Rows[0]["penalty"]);
            }
        }

        [Fact]
        public void AddTakesDefaultAmountsInRussianCulture()
        {
            // The form reads an empty receipts table of its own schema and the rest from public, so
            // no row overwrites the default amounts.
            Db.Query(@"CREATE SCHEMA IF NOT EXISTS test_empty;
                CREATE TABLE IF NOT EXISTS test_empty.receipts (LIKE public.receipts INCLUDING ALL);
                DELETE FROM test_empty.receipts");
            FieldInfo field = typeof(DatabaseHelper).GetField("connectionString", BindingFlags.NonPublic | BindingFlags.Static);
            object configured = field.GetValue(null);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The Npgsql Search Path keyword sets PostgreSQL's search_path, so the form's
            // unqualified receipts resolves to test_empty.receipts and the other tables to public.
            field.SetValue(null, configured + ";Search Path=test_empty,public");
            // Under ru-RU the decimal separator is a comma; the add is expected to succeed with
            // the form's own default amounts in this culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                using (var dialogs = new Dialogs())
                using (var form = new ReceiptsForm())
                {
                    form.Show();
                    Fill(form, 1);
                    Click(form, "buttonAdd");

                    Assert.Equal(new[] { "Успех: Квитанция успешно добавлена!" }, dialogs.Shown);
                }
            }
            finally
            {
                // The connection string is static and the culture is thread-wide, so both are put
                // back even when an assertion fails.
                field.SetValue(null, configured);
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // This is read through Db, whose connection keeps the default search path, hence the
            // schema-qualified name; the default total is expected to be 0.
            Assert.Equal(0m, Db.Scalar("SELECT total_amount FROM test_empty.receipts"));
        }

        [Fact]
        public void AddRefusesNegativeOrNonNumericAmounts()
        {
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                // Three attempts, each with one bad field: a negative total, a total that is not a
                // number, and a negative penalty. Each should give its own error and insert
                // nothing.
                Fill(form, 4, "-1", "0");
                Click(form, "buttonAdd");
                Fill(form, 4, "сто", "0");
                Click(form, "buttonAdd");
                Fill(form, 4, "10", "-2");
                Click(form, "buttonAdd");

                Assert.Equal(new[]
                {
                    "Ошибка: Сумма не может быть отрицательной!",
                    "Ошибка: Введите корректную сумму!",
                    "Ошибка: Пени не могут быть отрицательными!"
                }, dialogs.Shown);
                Assert.Empty(Receipts(4).Rows);
            }
        }

        [Fact]
        public void EditWritesEveryColumnFromEditor()
        {
            int id = Db.Receipt(5, Year);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                Select(form, id);
                // Moves the receipt from month 5 to month 6 and sets both amounts; the date and
                // the paid flag follow, so every editable column changes.
                Fill(form, 6, 300m.ToString(), 2.5m.ToString());
                Db.Find<DateTimePicker>(form, "dateTimePickerIssuedDate").Value = new DateTime(Year, 6, 15);
                Db.Find<CheckBox>(form, "checkBoxPaid").Checked = true;
                Click(form, "buttonEdit");

                Assert.Equal(new[] { "Успех: Данные успешно обновлены!" }, dialogs.Shown);
                DataRow row = Db.Query("SELECT * FROM receipts WHERE receipt_id = @p0", id).Rows[0];
                Assert.Equal(6, row["period_month"]);
                Assert.Equal(300m, row["total_amount"]);
                Assert.Equal(2.5m, row["penalty"]);
                Assert.Equal(new DateTime(Year, 6, 15), row["issued_date"]);
                Assert.Equal(true, row["paid"]);
            }
        }

        [Fact]
        public void EditRefusesReceiptWhoseOwnershipHasEnded()
        {
            // The receipt belongs to an ended ownership, which the refresh test shows is left out
            // of the combo, so selecting the receipt leaves no ownership to save.
            int ended = Db.EndedOwnership();
            int id = Db.Receipt(1, Year, 100m, ended);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                Select(form, id);
                Click(form, "buttonEdit");

                Assert.Equal(new[] { "Ошибка: Выберите владельца и квартиру!" }, dialogs.Shown);
                // The receipt still points to the ended ownership, so nothing was written.
                Assert.Equal(ended, Db.Scalar("SELECT ownership_id FROM receipts WHERE receipt_id = @p0", id));
            }
        }

        [Fact]
        public void DeleteAsksThenRemovesReceiptWithItsLineItems()
        {
            int id = Db.Receipt(7, Year);
            // Reuses the details tests' water service by name, giving the receipt one line item
            // that must go with it.
            Db.Query("INSERT INTO receipt_details (receipt_id, service_id, quantity, amount) VALUES (@p0, @p1, 1, 42.10)",
                id, Db.Service("Тест: холодная вода", 42.10m));
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                Select(form, id);
                // Dialogs answers the confirmation with Yes; both the receipt and its line item
                // are expected to be gone afterwards.
                Click(form, "buttonDelete");

                Assert.Equal(new[]
                {
                    "Подтверждение: Удалить выбранную квитанцию?\nВсе детали квитанции также будут удалены!",
                    "Успех: Квитанция успешно удалена!"
                }, dialogs.Shown);
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM receipts WHERE receipt_id = @p0", id));
                Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM receipt_details WHERE receipt_id = @p0", id));
            }
        }

        [Fact]
        public void RefreshReloadsOwnershipsAndReceiptsUnderRussianHeaders()
        {
            int ownership = Db.Ownership;
            // Ending the ownership before the form opens keeps it out of the combo's first load.
            Db.Query("UPDATE ownership_history SET end_date = CURRENT_DATE WHERE ownership_id = @p0", ownership);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptsForm())
            {
                form.Show();
                var owners = Db.Find<ComboBox>(form, "comboBoxOwnership");
                Assert.DoesNotContain(owners.Items.OfType<ComboBoxItem>(), i => i.Value == ownership);

                // Reopens the ownership and adds a receipt without the form knowing, so only the
                // Refresh click can bring either into view.
                Db.Query("UPDATE ownership_history SET end_date = NULL WHERE ownership_id = @p0", ownership);
                int id = Db.Receipt(8, Year);
                Click(form, "buttonRefresh");

                Assert.Contains(owners.Items.OfType<ComboBoxItem>(), i => i.Value == ownership);
                var grid = Db.Find<DataGridView>(form, "dataGridViewReceipts");
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => Convert.ToInt32(r.Cells["receipt_id"].Value) == id);
                Assert.Equal(new[] { "ID", "Владелец", "Адрес", "Месяц", "Год", "Общая сумма", "Пени", "Дата выписки", "Оплачена" },
                    grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Empty(dialogs.Shown);
            }
        }

        [Fact]
        public void DetailsOpensForSelectedReceiptAndListReloadsAfter()
        {
            int id = Db.Receipt(9, Year);
            string opened = null;
            int added = 0;
            using (var dialogs = new Dialogs(window =>
            {
                if (!(window is ReceiptDetailsForm))
                    return false;
                opened = window.Text;
                added = Db.Receipt(10, Year);
                window.Close();
                return true;
            }))
            using (var form = new ReceiptsForm())
            {
                form.Show();
                Select(form, id);
                // The details window is expected to be modal: the handler sees it while this click
                // is still running, records its caption, inserts receipt 10 and closes it.
                Click(form, "buttonDetails");

                Assert.Equal("Детали квитанции №" + id, opened);
                // Receipt 10 was inserted while the window was open, so finding it shows the list
                // is reloaded after the window closes.
                Assert.Contains(Db.Find<DataGridView>(form, "dataGridViewReceipts").Rows.Cast<DataGridViewRow>(),
                    r => Convert.ToInt32(r.Cells["receipt_id"].Value) == added);
                Assert.Empty(dialogs.Shown);
            }
        }
    }
}
