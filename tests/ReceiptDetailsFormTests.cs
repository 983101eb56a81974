/*
 * Exercises ReceiptDetailsForm on receipts and services made through Db. It sets the service combo
 * and quantity box as a user would, then checks both the grid and the receipt_details rows. Every
 * expected amount is quantity times unit price.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HousingUtilitiesApp.Tests
{
    public class ReceiptDetailsFormTests
    {
        /// <summary>
        /// Found by name, or created once when the class is first used; the prices apply only on
        /// creation, 42.10 per unit for water and 5.00 for heating.
        /// </summary>
        private static readonly int Water = Db.Service("Тест: холодная вода", 42.10m);
        private static readonly int Heating = Db.Service("Тест: отопление", 5.00m);

        private static void Enter(Form form, int service, decimal quantity)
        {
            Db.Find<ComboBox>(form, "comboBoxService").SelectedValue = service;
            // The quantity is written with the current culture's decimal separator.
            Db.Find<TextBox>(form, "textBoxQuantity").Text = quantity.ToString();
        }

        private static void Click(Form form, string button)
        {
            Db.Find<Button>(form, button).PerformClick();
        }

        private static DataTable Items(int receipt)
        {
            return Db.Query("SELECT service_id, quantity, amount FROM receipt_details WHERE receipt_id = @p0", receipt);
        }

        [Fact]
        public void ListFillsInputsAndAmountFollowsServiceAndQuantity()
        {
            int receipt = Db.Receipt(11, DateTime.Now.Year);
            // One stored line of 2 units of heating with amount 10.00, which matches 2 × 5.00.
            Db.Query("INSERT INTO receipt_details (receipt_id, service_id, quantity, amount) VALUES (@p0, @p1, 2, 10.00)", receipt, Heating);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptDetailsForm(receipt))
            {
                form.Show();
                var grid = Db.Find<DataGridView>(form, "dataGridViewDetails");
                Assert.Equal(new[] { "detail_id", "service_name", "unit", "unit_price", "quantity", "amount" },
                    grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal("Тест: отопление", grid.Rows.Cast<DataGridViewRow>().Single().Cells["service_name"].Value);

                // Making the row current is what copies its service, quantity and amount into the
                // inputs.
                grid.CurrentCell = grid.Rows[0].Cells["service_name"];
                var service = Db.Find<ComboBox>(form, "comboBoxService");
                var amount = Db.Find<TextBox>(form, "textBoxAmount");
                Assert.Equal(Heating, service.SelectedValue);
                Assert.Equal(2m, decimal.Parse(Db.Find<TextBox>(form, "textBoxQuantity").Text));
                Assert.Equal(10m.ToString("F2"), amount.Text);

                service.SelectedValue = Water;
                // Changing the service recomputes the amount from the new unit price: 2 × 42.10 =
                // 84.20.
                Assert.Equal(84.20m.ToString("F2"), amount.Text);
                Db.Find<TextBox>(form, "textBoxQuantity").Text = 3.5m.ToString();
                // Changing the quantity recomputes it as well: 3.5 × 42.10 = 147.35.
                Assert.Equal(147.35m.ToString("F2"), amount.Text);
                Assert.Empty(dialogs.Shown);
            }
        }

        [Fact]
        public void AddEditAndDeleteLineItem()
        {
            int receipt = Db.Receipt(12, DateTime.Now.Year);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptDetailsForm(receipt))
            {
                form.Show();
                Enter(form, Water, 3.5m);
                Click(form, "buttonAdd");
                DataRow added = Items(receipt).Rows.Cast<DataRow>().Single();
                Assert.Equal(Water, added["service_id"]);
                Assert.Equal(3.5m, added["quantity"]);
                // The saved amount is the computed one, 3.5 × 42.10 = 147.35.
                Assert.Equal(147.35m, added["amount"]);

                var grid = Db.Find<DataGridView>(form, "dataGridViewDetails");
                // Edit and Delete are expected to act on the current grid row, so the added line
                // is selected first.
                grid.CurrentCell = grid.Rows[0].Cells["service_name"];
                Enter(form, Heating, 4m);
                Click(form, "buttonEdit");
                DataRow edited = Items(receipt).Rows.Cast<DataRow>().Single();
                Assert.Equal(Heating, edited["service_id"]);
                // Heating at 4 units gives 4 × 5.00 = 20.
                Assert.Equal(20m, edited["amount"]);

                // Dialogs answers the confirmation with Yes, so the delete goes through.
                Click(form, "buttonDelete");
                Assert.Empty(Items(receipt).Rows);
                Assert.Equal(new[]
                {
                    "Успех: Услуга добавлена в квитанцию!",
                    "Успех: Данные обновлены!",
                    "Подтверждение: Удалить выбранную услугу из квитанции?",
                    "Успех: Услуга удалена!"
                }, dialogs.Shown);
            }
        }

        [Fact]
        public void AddRefusesZeroOrNonNumericQuantity()
        {
            int receipt = Db.Receipt(12, DateTime.Now.Year - 1);
            using (var dialogs = new Dialogs())
            using (var form = new ReceiptDetailsForm(receipt))
            {
                form.Show();
                // Zero is refused just like text that is not a number, and neither attempt reaches
                // the database.
                Enter(form, Water, 0m);
                Click(form, "buttonAdd");
                Db.Find<TextBox>(form, "textBoxQuantity").Text = "два";
                Click(form, "buttonAdd");

                Assert.Equal(new[] { "Ошибка: Введите корректное количество!", "Ошибка: Введите корректное количество!" }, dialogs.Shown);
                Assert.Empty(Items(receipt).Rows);
            }
        }
    }
}
