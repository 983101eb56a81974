/*
 * Provides a Windows Forms screen for listing and editing utility receipts stored in PostgreSQL
 * through DatabaseHelper. The grid on the left shows every receipt joined to its owner and
 * apartment, and the editor on the right offers only current ownerships, a month, a year, amounts,
 * an issue date and a paid flag. Selecting a grid row reloads that receipt by id into the editor
 * and stores the id in selectedId, which the Edit, Delete and Details buttons then act on. Add and
 * Edit both pass through ValidateFields before writing, and every successful write reloads the
 * grid, which reselects the first row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Npgsql;

namespace HousingUtilitiesApp
{
    /// <summary>
    /// Holds no data of its own beyond the controls and the selected receipt id; all persistent
    /// state lives in the receipts, receipt_details, ownership_history, owners and apartments
    /// tables.
    /// </summary>
    public class ReceiptsForm : Form
    {
        private Panel panelTop;
        private Label labelTitle;
        private Panel panelLeft;
        private Panel panelRight;
        private DataGridView dataGridViewReceipts;
        /// <summary>
        /// Holds ComboBoxItem entries whose Value is an ownership_id, or a single placeholder
        /// string with the combo disabled when no current ownership exists.
        /// </summary>
        private ComboBox comboBoxOwnership;
        private ComboBox comboBoxPeriodMonth;
        private ComboBox comboBoxPeriodYear;
        private TextBox textBoxTotalAmount;
        private TextBox textBoxPenalty;
        private DateTimePicker dateTimePickerIssuedDate;
        private CheckBox checkBoxPaid;
        private Button buttonAdd;
        private Button buttonEdit;
        private Button buttonDelete;
        private Button buttonRefresh;
        private Button buttonDetails;
        private Label labelOwnership;
        private Label labelPeriodMonth;
        private Label labelPeriodYear;
        private Label labelTotalAmount;
        private Label labelPenalty;
        private Label labelIssuedDate;
        private Label labelPaid;
        private Label labelFormTitle;
        /// <summary>
        /// Id of the receipt the editor refers to, with -1 meaning none. LoadData, the grid's
        /// SelectionChanged handler and ClearFields write it, and Edit, Delete and Details refuse
        /// to run while it is -1.
        /// </summary>
        private int selectedId = -1;
        /// <summary>
        /// Container for designer components; Dispose releases it when it has been set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order matters: controls must exist before they are filled, and the ownership combo
        /// is filled before LoadData so that a grid selection can find its ownership among the
        /// combo items.
        /// </summary>
        public ReceiptsForm()
        {
            InitializeComponent();
            LoadComboBoxes();
            LoadData();
        }

        /// <summary>
        /// Fills the ownership, month and year combos and resets the editor to defaults. Refresh
        /// calls it again, so it clears each combo before adding items to avoid duplicates.
        /// </summary>
        private void LoadComboBoxes()
        {
            try
            {
                // Загрузка владельцев и их квартир
                string query = @"
                    SELECT 
                        oh.ownership_id,
                        o.last_name,
                        o.first_name,
                        o.middle_name,
                        a.address
                    FROM ownership_history oh
                    INNER JOIN owners o ON oh.owner_id = o.owner_id
                    INNER JOIN apartments a ON oh.apartment_id = a.apartment_id
                    WHERE oh.end_date IS NULL
                    ORDER BY o.last_name, o.first_name";

                // Only ownerships whose end_date is NULL are returned, so receipts can be created
                // only for owners who still hold the apartment.
                DataTable dt = DatabaseHelper.ExecuteQuery(query, null);

                comboBoxOwnership.Items.Clear();

                // With no rows the combo gets a plain string instead of a ComboBoxItem and is
                // disabled; ValidateFields rejects a disabled combo, so Add and Edit stop there.
                if (dt.Rows.Count == 0)
                {
                    comboBoxOwnership.Items.Add("Нет доступных записей");
                    comboBoxOwnership.Enabled = false;
                }
                else
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string lastName = row["last_name"].ToString();
                        string firstName = row["first_name"].ToString();
                        string middleName = row["middle_name"].ToString();
                        string address = row["address"].ToString();
                        
                        // The display text has the form "last first middle - address", with the
                        // middle name and its space left out when blank. Because DataRow.ToString
                        // turns a NULL into an empty string, a NULL middle name is dropped as
                        // well.
                        string fullName = lastName + " " + firstName;
                        if (!string.IsNullOrWhiteSpace(middleName))
                            fullName += " " + middleName;
                        
                        string displayText = fullName + " - " + address;
                        int ownershipId = Convert.ToInt32(row["ownership_id"]);
                        comboBoxOwnership.Items.Add(new ComboBoxItem(ownershipId, displayText));
                    }
                    // DisplayMember and ValueMember are set after the items are added; the code
                    // reads the id through the ComboBoxItem cast rather than through
                    // SelectedValue.
                    comboBoxOwnership.DisplayMember = "Text";
                    comboBoxOwnership.ValueMember = "Value";
                    comboBoxOwnership.Enabled = true;
                    if (comboBoxOwnership.Items.Count > 0)
                        comboBoxOwnership.SelectedIndex = 0;
                }

                // Загрузка месяцев
                comboBoxPeriodMonth.Items.Clear();
                // Months are boxed ints 1 to 12, so index i holds month i + 1; later code relies
                // on that mapping and on casting SelectedItem back to int.
                for (int i = 1; i <= 12; i++)
                    comboBoxPeriodMonth.Items.Add(i);

                // Загрузка лет
                comboBoxPeriodYear.Items.Clear();
                int currentYear = DateTime.Now.Year;
                // Offers five years centred on the current one: when the current year is Y the
                // list is Y-2, Y-1, Y, Y+1, Y+2. A stored receipt whose year lies outside this
                // range cannot be shown as selected.
                for (int year = currentYear - 2; year <= currentYear + 2; year++)
                    comboBoxPeriodYear.Items.Add(year);

                // Month n sits at index n - 1, so this selects the current month.
                if (comboBoxPeriodMonth.Items.Count > 0)
                    comboBoxPeriodMonth.SelectedIndex = DateTime.Now.Month - 1;
                
                if (comboBoxPeriodYear.Items.Contains(currentYear))
                    comboBoxPeriodYear.SelectedItem = currentYear;
                else if (comboBoxPeriodYear.Items.Count > 0)
                    comboBoxPeriodYear.SelectedIndex = 0;

                // "F2" formats with the current culture, so the text may read "0.00" or "0,00";
                // decimal.Parse and TryParse later read it back with the same culture.
                textBoxTotalAmount.Text = 0m.ToString("F2");
                textBoxPenalty.Text = 0m.ToString("F2");
                dateTimePickerIssuedDate.Value = DateTime.Now;
                checkBoxPaid.Checked = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки данных: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Binds the grid to all receipts, newest period first, relabels the known columns and
        /// makes the first row the selected receipt.
        /// </summary>
        private void LoadData()
        {
            try
            {
                // owner_name uses the PostgreSQL || operator, which yields NULL when any operand
                // is NULL, and it carries no middle name. The grid receives no ownership_id, which
                // is why the selection handler queries the receipt again.
                string query = @"
                    SELECT 
                        r.receipt_id,
                        o.last_name || ' ' || o.first_name AS owner_name,
                        a.address,
                        r.period_month,
                        r.period_year,
                        r.total_amount,
                        r.penalty,
                        r.issued_date,
                        r.paid
                    FROM receipts r
                    INNER JOIN ownership_history oh ON r.ownership_id = oh.ownership_id
                    INNER JOIN owners o ON oh.owner_id = o.owner_id
                    INNER JOIN apartments a ON oh.apartment_id = a.apartment_id
                    ORDER BY r.period_year DESC, r.period_month DESC";

                DataTable dt = DatabaseHelper.ExecuteQuery(query, null);
                // Replacing DataSource rebuilds the columns from the DataTable, so the headers
                // below have to be set again on every reload.
                dataGridViewReceipts.DataSource = dt;

                // Настройка колонок
                if (dataGridViewReceipts.Columns.Contains("receipt_id"))
                    dataGridViewReceipts.Columns["receipt_id"].HeaderText = "ID";
                if (dataGridViewReceipts.Columns.Contains("owner_name"))
                    dataGridViewReceipts.Columns["owner_name"].HeaderText = "Владелец";
                if (dataGridViewReceipts.Columns.Contains("address"))
                    dataGridViewReceipts.Columns["address"].HeaderText = "Адрес";
                if (dataGridViewReceipts.Columns.Contains("period_month"))
                    dataGridViewReceipts.Columns["period_month"].HeaderText = "Месяц";
                if (dataGridViewReceipts.Columns.Contains("period_year"))
                    dataGridViewReceipts.Columns["period_year"].HeaderText = "Год";
                if (dataGridViewReceipts.Columns.Contains("total_amount"))
                    dataGridViewReceipts.Columns["total_amount"].HeaderText = "Общая сумма";
                if (dataGridViewReceipts.Columns.Contains("penalty"))
                    dataGridViewReceipts.Columns["penalty"].HeaderText = "Пени";
                if (dataGridViewReceipts.Columns.Contains("issued_date"))
                    dataGridViewReceipts.Columns["issued_date"].HeaderText = "Дата выписки";
                if (dataGridViewReceipts.Columns.Contains("paid"))
                    dataGridViewReceipts.Columns["paid"].HeaderText = "Оплачена";

                // Selecting row 0 and storing its id keeps selectedId matching the highlighted row
                // after every reload; with an empty result it falls back to -1 so the buttons that
                // need a receipt refuse to act.
                if (dataGridViewReceipts.Rows.Count > 0)
                {
                    dataGridViewReceipts.Rows[0].Selected = true;
                    selectedId = Convert.ToInt32(dataGridViewReceipts.Rows[0].Cells["receipt_id"].Value);
                }
                else
                {
                    selectedId = -1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки квитанций: " + ex.Message, "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the selected receipt into the editor. It reads the receipt_id from the grid, then
        /// fetches the full receipts row by that id because the grid lacks ownership_id. When no
        /// row comes back, selectedId is still updated but the editor keeps its previous values.
        /// </summary>
        private void dataGridViewReceipts_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridViewReceipts.SelectedRows.Count > 0)
            {
                try
                {
                    selectedId = Convert.ToInt32(dataGridViewReceipts.SelectedRows[0].Cells["receipt_id"].Value);
                    
                    // Passing the id as a parameter keeps it out of the SQL text.
                    string query = @"SELECT * FROM receipts WHERE receipt_id = @id";
                    NpgsqlParameter[] parameters = new NpgsqlParameter[]
                    {
                        new NpgsqlParameter("@id", selectedId)
                    };
                    
                    DataTable dt = DatabaseHelper.ExecuteQuery(query, parameters);
                    if (dt.Rows.Count > 0)
                    {
                        DataRow row = dt.Rows[0];
                        int ownershipId = Convert.ToInt32(row["ownership_id"]);
                        
                        // Only ComboBoxItem entries can match. If no current ownership matches,
                        // the combo is left with no selection, so Edit refuses to run.
                        if (comboBoxOwnership.Enabled)
                            comboBoxOwnership.SelectedIndex = -1;
                        // Linear scan that compares each ComboBoxItem.Value with the receipt's
                        // ownership_id and stops at the first match. The placeholder string fails
                        // the cast and is skipped.
                        for (int i = 0; i < comboBoxOwnership.Items.Count; i++)
                        {
                            ComboBoxItem item = comboBoxOwnership.Items[i] as ComboBoxItem;
                            if (item != null && item.Value == ownershipId)
                            {
                                comboBoxOwnership.SelectedIndex = i;
                                break;
                            }
                        }
                        
                        // When period_month is NULL the month combo is not reset, so it keeps
                        // whatever month was selected before.
                        if (row["period_month"] != DBNull.Value)
                            comboBoxPeriodMonth.SelectedItem = row["period_month"];
                        // A year outside the list leaves no selection, so Edit refuses to run.
                        comboBoxPeriodYear.SelectedIndex = -1;
                        if (row["period_year"] != DBNull.Value)
                            comboBoxPeriodYear.SelectedItem = row["period_year"];
                        
                        // Amounts are shown with two decimals in the current culture, e.g. 1234.5
                        // becomes "1234.50". decimal.Parse later reads them back with the same
                        // culture. NULL is shown as zero in the same format.
                        textBoxTotalAmount.Text = row["total_amount"] != DBNull.Value ? 
                            Convert.ToDecimal(row["total_amount"]).ToString("F2") : 0m.ToString("F2");
                        textBoxPenalty.Text = row["penalty"] != DBNull.Value ? 
                            Convert.ToDecimal(row["penalty"]).ToString("F2") : 0m.ToString("F2");
                        // A NULL issue date is shown as the current moment, so saving such a
                        // receipt through Edit writes that moment back.
                        dateTimePickerIssuedDate.Value = row["issued_date"] != DBNull.Value ? 
                            Convert.ToDateTime(row["issued_date"]) : DateTime.Now;
                        // A NULL paid value shows as unchecked, the same as false.
                        checkBoxPaid.Checked = row["paid"] != DBNull.Value && Convert.ToBoolean(row["paid"]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка: " + ex.Message, "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Inserts a new receipt from the editor fields, refusing a second receipt for the same
        /// ownership, month and year.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (!ValidateFields()) return;

            try
            {
                // The cast returns null for anything other than a ComboBoxItem, which guards
                // against the placeholder string even if the combo were enabled.
                var selectedItem = comboBoxOwnership.SelectedItem as ComboBoxItem;
                if (selectedItem == null)
                {
                    MessageBox.Show("Выберите владельца и квартиру!", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int ownershipId = selectedItem.Value;
                // The unboxing casts hold because the month and year combos contain only boxed
                // ints, and ValidateFields has already made sure both have a selection.
                int periodMonth = (int)comboBoxPeriodMonth.SelectedItem;
                int periodYear = (int)comboBoxPeriodYear.SelectedItem;
                // Parse cannot fail here, since ValidateFields already ran TryParse on the same
                // text with the same culture.
                decimal totalAmount = decimal.Parse(textBoxTotalAmount.Text);
                decimal penalty = decimal.Parse(textBoxPenalty.Text);

                // Проверка на дубликат квитанции за этот период
                string checkQuery = @"
                    SELECT COUNT(*) FROM receipts 
                    WHERE ownership_id = @ownership_id 
                    AND period_month = @period_month 
                    AND period_year = @period_year";
                
                NpgsqlParameter[] checkParams = new NpgsqlParameter[]
                {
                    new NpgsqlParameter("@ownership_id", ownershipId),
                    new NpgsqlParameter("@period_month", periodMonth),
                    new NpgsqlParameter("@period_year", periodYear)
                };
                
                // COUNT(*) always returns exactly one row, so Rows[0][0] is always present; any
                // count above zero means the period is already billed for this ownership.
                DataTable checkResult = DatabaseHelper.ExecuteQuery(checkQuery, checkParams);
                int count = Convert.ToInt32(checkResult.Rows[0][0]);
                
                if (count > 0)
                {
                    MessageBox.Show("Квитанция за этот период уже существует!", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // receipt_id is left out of the column list, so the database assigns it.
                string query = @"INSERT INTO receipts (ownership_id, period_month, period_year, total_amount, penalty, issued_date, paid) 
                                VALUES (@ownership_id, @period_month, @period_year, @total_amount, @penalty, @issued_date, @paid)";

                NpgsqlParameter[] parameters = new NpgsqlParameter[]
                {
                    new NpgsqlParameter("@ownership_id", ownershipId),
                    new NpgsqlParameter("@period_month", periodMonth),
                    new NpgsqlParameter("@period_year", periodYear),
                    new NpgsqlParameter("@total_amount", totalAmount),
                    new NpgsqlParameter("@penalty", penalty),
                    new NpgsqlParameter("@issued_date", dateTimePickerIssuedDate.Value),
                    new NpgsqlParameter("@paid", checkBoxPaid.Checked)
                };

                // Reloading after ClearFields moves the selection to the top row, so selectedId
                // ends up at that row's id rather than -1 whenever the grid has rows.
                if (DatabaseHelper.ExecuteNonQuery(query, parameters))
                {
                    MessageBox.Show("Квитанция успешно добавлена!", "Успех", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    ClearFields();
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Overwrites every column of the receipt with id selectedId using the editor values, which
        /// may still belong to the row that LoadData selected automatically.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (selectedId == -1)
            {
                MessageBox.Show("Выберите запись для редактирования!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!ValidateFields()) return;

            try
            {
                // Same null guard as in Add; ValidateFields only checks that some item is selected
                // and the combo is enabled.
                var selectedItem = comboBoxOwnership.SelectedItem as ComboBoxItem;
                if (selectedItem == null)
                {
                    MessageBox.Show("Выберите владельца и квартиру!", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int ownershipId = selectedItem.Value;
                int periodMonth = (int)comboBoxPeriodMonth.SelectedItem;
                int periodYear = (int)comboBoxPeriodYear.SelectedItem;
                decimal totalAmount = decimal.Parse(textBoxTotalAmount.Text);
                decimal penalty = decimal.Parse(textBoxPenalty.Text);

                string query = @"UPDATE receipts SET 
                                ownership_id = @ownership_id, 
                                period_month = @period_month, 
                                period_year = @period_year, 
                                total_amount = @total_amount, 
                                penalty = @penalty, 
                                issued_date = @issued_date, 
                                paid = @paid 
                            WHERE receipt_id = @id";

                NpgsqlParameter[] parameters = new NpgsqlParameter[]
                {
                    new NpgsqlParameter("@ownership_id", ownershipId),
                    new NpgsqlParameter("@period_month", periodMonth),
                    new NpgsqlParameter("@period_year", periodYear),
                    new NpgsqlParameter("@total_amount", totalAmount),
                    new NpgsqlParameter("@penalty", penalty),
                    new NpgsqlParameter("@issued_date", dateTimePickerIssuedDate.Value),
                    new NpgsqlParameter("@paid", checkBoxPaid.Checked),
                    new NpgsqlParameter("@id", selectedId)
                };

                // The UPDATE is matched by receipt_id alone. After a successful write the grid
                // reloads and the selection returns to the first row.
                if (DatabaseHelper.ExecuteNonQuery(query, parameters))
                {
                    MessageBox.Show("Данные успешно обновлены!", "Успех", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes the selected receipt together with its detail rows, after a Yes/No confirmation.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (selectedId == -1)
            {
                MessageBox.Show("Выберите запись для удаления!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult result = MessageBox.Show("Удалить выбранную квитанцию?\nВсе детали квитанции также будут удалены!", 
                "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                try
                {
                    // Сначала удаляем детали квитанции (если таблица существует)
                    try
                    {
                        string deleteDetailsQuery = @"DELETE FROM receipt_details WHERE receipt_id = @id";
                        NpgsqlParameter[] detailsParams = new NpgsqlParameter[]
                        {
                            new NpgsqlParameter("@id", selectedId)
                        };
                        DatabaseHelper.ExecuteNonQuery(deleteDetailsQuery, detailsParams);
                    }
                    catch
                    {
                        // Таблица receipt_details может не существовать - это нормально
                    }

                    string query = @"DELETE FROM receipts WHERE receipt_id = @id";

                    NpgsqlParameter[] parameters = new NpgsqlParameter[]
                    {
                        new NpgsqlParameter("@id", selectedId)
                    };

                    // ClearFields resets the editor and selectedId, then LoadData selects the new
                    // first row, if any.
                    if (DatabaseHelper.ExecuteNonQuery(query, parameters))
                    {
                        MessageBox.Show("Квитанция успешно удалена!", "Успех", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ClearFields();
                        LoadData();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка: " + ex.Message, "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Opens the detail editor for the selected receipt as a modal dialog.
        /// </summary>
        private void buttonDetails_Click(object sender, EventArgs e)
        {
            if (selectedId == -1)
            {
                MessageBox.Show("Выберите квитанцию для просмотра деталей!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                ReceiptDetailsForm detailsForm = new ReceiptDetailsForm(selectedId);
                // ShowDialog blocks until the dialog closes, so the reload that follows shows
                // whatever the dialog wrote; it also resets the selection to the first row.
                detailsForm.ShowDialog();
                LoadData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка открытия деталей: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The combos are reloaded first, so ownerships added or ended elsewhere show up before the
        /// grid selection tries to match against them. LoadComboBoxes also resets the editor
        /// fields.
        /// </summary>
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            LoadComboBoxes();
            LoadData();
        }

        /// <summary>
        /// Restores the same defaults that LoadComboBoxes sets: first ownership, current month and
        /// year, zero amounts, the current date, unpaid, and selectedId = -1. The ownership combo
        /// is left alone while it is disabled and shows only the placeholder.
        /// </summary>
        private void ClearFields()
        {
            if (comboBoxOwnership.Items.Count > 0 && comboBoxOwnership.Enabled)
                comboBoxOwnership.SelectedIndex = 0;
            if (comboBoxPeriodMonth.Items.Count > 0)
                comboBoxPeriodMonth.SelectedIndex = DateTime.Now.Month - 1;
            if (comboBoxPeriodYear.Items.Count > 0 && comboBoxPeriodYear.Items.Contains(DateTime.Now.Year))
                comboBoxPeriodYear.SelectedItem = DateTime.Now.Year;
            else if (comboBoxPeriodYear.Items.Count > 0)
                comboBoxPeriodYear.SelectedIndex = 0;
            
            textBoxTotalAmount.Text = 0m.ToString("F2");
            textBoxPenalty.Text = 0m.ToString("F2");
            dateTimePickerIssuedDate.Value = DateTime.Now;
            checkBoxPaid.Checked = false;
            selectedId = -1;
        }

        /// <summary>
        /// Checks the editor in a fixed order and stops at the first failure, showing its message.
        /// Focus moves to the offending box only when the text does not parse as a decimal.
        /// </summary>
        private bool ValidateFields()
        {
            if (comboBoxOwnership.SelectedItem == null || !comboBoxOwnership.Enabled)
            {
                MessageBox.Show("Выберите владельца и квартиру!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (comboBoxPeriodMonth.SelectedItem == null || comboBoxPeriodYear.SelectedItem == null)
            {
                MessageBox.Show("Выберите период!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // TryParse uses the current culture, matching the "F2" text written by the loaders;
            // for example "12,50" parses in a culture whose decimal separator is a comma.
            if (!decimal.TryParse(textBoxTotalAmount.Text, out decimal totalAmount))
            {
                MessageBox.Show("Введите корректную сумму!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxTotalAmount.Focus();
                return false;
            }

            if (!decimal.TryParse(textBoxPenalty.Text, out decimal penalty))
            {
                MessageBox.Show("Введите корректную сумму пени!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxPenalty.Focus();
                return false;
            }

            // Zero is accepted for both amounts and only negatives are rejected, so the default
            // "0.00" values pass.
            if (totalAmount < 0)
            {
                MessageBox.Show("Сумма не может быть отрицательной!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (penalty < 0)
            {
                MessageBox.Show("Пени не могут быть отрицательными!", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases the designer container only when disposing; base.Dispose then disposes the form
        /// and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a dark header docked at the top, the read-only full-row-select grid
        /// docked left at 700 px, and the editor panel filling the rest. It also wires
        /// SelectionChanged and the five button Click handlers. The panels are added to Controls in
        /// the order right, left, top, and because WinForms docks the most recently added control
        /// first, the top panel is placed first, then the left one, and the Fill panel takes what
        /// remains. Full-row selection is what gives SelectedRows an entry in the selection
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelTitle = new System.Windows.Forms.Label();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.dataGridViewReceipts = new System.Windows.Forms.DataGridView();
            this.panelRight = new System.Windows.Forms.Panel();
            this.labelFormTitle = new System.Windows.Forms.Label();
            this.comboBoxOwnership = new System.Windows.Forms.ComboBox();
            this.labelOwnership = new System.Windows.Forms.Label();
            this.comboBoxPeriodMonth = new System.Windows.Forms.ComboBox();
            this.labelPeriodMonth = new System.Windows.Forms.Label();
            this.comboBoxPeriodYear = new System.Windows.Forms.ComboBox();
            this.labelPeriodYear = new System.Windows.Forms.Label();
            this.textBoxTotalAmount = new System.Windows.Forms.TextBox();
            this.labelTotalAmount = new System.Windows.Forms.Label();
            this.textBoxPenalty = new System.Windows.Forms.TextBox();
            this.labelPenalty = new System.Windows.Forms.Label();
            this.dateTimePickerIssuedDate = new System.Windows.Forms.DateTimePicker();
            this.labelIssuedDate = new System.Windows.Forms.Label();
            this.checkBoxPaid = new System.Windows.Forms.CheckBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.buttonDetails = new System.Windows.Forms.Button();
            
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReceipts)).BeginInit();
            this.panelTop.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.SuspendLayout();

            // panelTop
            this.panelTop.BackColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.panelTop.Controls.Add(this.labelTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1200, 60);
            this.panelTop.TabIndex = 0;

            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold);
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(20, 15);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(130, 32);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Квитанции";

            // panelLeft
            this.panelLeft.Controls.Add(this.dataGridViewReceipts);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 60);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(700, 540);
            this.panelLeft.TabIndex = 1;

            // dataGridViewReceipts
            this.dataGridViewReceipts.AllowUserToAddRows = false;
            this.dataGridViewReceipts.AllowUserToDeleteRows = false;
            this.dataGridViewReceipts.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewReceipts.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(52, 73, 94);
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.White;
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(41, 128, 185);
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            this.dataGridViewReceipts.ColumnHeadersDefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewReceipts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewReceipts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewReceipts.EnableHeadersVisualStyles = false;
            this.dataGridViewReceipts.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewReceipts.Name = "dataGridViewReceipts";
            this.dataGridViewReceipts.ReadOnly = true;
            this.dataGridViewReceipts.RowHeadersVisible = false;
            this.dataGridViewReceipts.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewReceipts.Size = new System.Drawing.Size(700, 540);
            this.dataGridViewReceipts.TabIndex = 0;
            this.dataGridViewReceipts.SelectionChanged += new System.EventHandler(this.dataGridViewReceipts_SelectionChanged);

            // panelRight
            this.panelRight.BackColor = System.Drawing.Color.FromArgb(236, 240, 241);
            this.panelRight.Controls.Add(this.labelFormTitle);
            this.panelRight.Controls.Add(this.comboBoxOwnership);
            this.panelRight.Controls.Add(this.labelOwnership);
            this.panelRight.Controls.Add(this.comboBoxPeriodMonth);
            this.panelRight.Controls.Add(this.labelPeriodMonth);
            this.panelRight.Controls.Add(this.comboBoxPeriodYear);
            this.panelRight.Controls.Add(this.labelPeriodYear);
            this.panelRight.Controls.Add(this.textBoxTotalAmount);
            this.panelRight.Controls.Add(this.labelTotalAmount);
            this.panelRight.Controls.Add(this.textBoxPenalty);
            this.panelRight.Controls.Add(this.labelPenalty);
            this.panelRight.Controls.Add(this.dateTimePickerIssuedDate);
            this.panelRight.Controls.Add(this.labelIssuedDate);
            this.panelRight.Controls.Add(this.checkBoxPaid);
            this.panelRight.Controls.Add(this.buttonAdd);
            this.panelRight.Controls.Add(this.buttonEdit);
            this.panelRight.Controls.Add(this.buttonDelete);
            this.panelRight.Controls.Add(this.buttonRefresh);
            this.panelRight.Controls.Add(this.buttonDetails);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(700, 60);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(500, 540);
            this.panelRight.TabIndex = 2;

            // labelFormTitle
            this.labelFormTitle.AutoSize = true;
            this.labelFormTitle.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.labelFormTitle.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelFormTitle.Location = new System.Drawing.Point(140, 15);
            this.labelFormTitle.Name = "labelFormTitle";
            this.labelFormTitle.Size = new System.Drawing.Size(230, 25);
            this.labelFormTitle.TabIndex = 20;
            this.labelFormTitle.Text = "Информация о квитанции";

            // comboBoxOwnership
            this.comboBoxOwnership.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOwnership.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.comboBoxOwnership.Location = new System.Drawing.Point(200, 170);
            this.comboBoxOwnership.Name = "comboBoxOwnership";
            this.comboBoxOwnership.Size = new System.Drawing.Size(260, 28);
            this.comboBoxOwnership.TabIndex = 3;

            // labelOwnership
            this.labelOwnership.AutoSize = true;
            this.labelOwnership.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelOwnership.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelOwnership.Location = new System.Drawing.Point(40, 173);
            this.labelOwnership.Name = "labelOwnership";
            this.labelOwnership.Size = new System.Drawing.Size(152, 20);
            this.labelOwnership.TabIndex = 2;
            this.labelOwnership.Text = "Плательщик - Квартира:";

            // comboBoxPeriodMonth
            this.comboBoxPeriodMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPeriodMonth.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.comboBoxPeriodMonth.Location = new System.Drawing.Point(200, 210);
            this.comboBoxPeriodMonth.Name = "comboBoxPeriodMonth";
            this.comboBoxPeriodMonth.Size = new System.Drawing.Size(50, 28);
            this.comboBoxPeriodMonth.TabIndex = 5;

            // labelPeriodMonth
            this.labelPeriodMonth.AutoSize = true;
            this.labelPeriodMonth.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelPeriodMonth.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelPeriodMonth.Location = new System.Drawing.Point(40, 213);
            this.labelPeriodMonth.Name = "labelPeriodMonth";
            this.labelPeriodMonth.Size = new System.Drawing.Size(71, 20);
            this.labelPeriodMonth.TabIndex = 4;
            this.labelPeriodMonth.Text = "Месяц №:";

            // comboBoxPeriodYear
            this.comboBoxPeriodYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPeriodYear.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.comboBoxPeriodYear.Location = new System.Drawing.Point(300, 210);
            this.comboBoxPeriodYear.Name = "comboBoxPeriodYear";
            this.comboBoxPeriodYear.Size = new System.Drawing.Size(130, 28);
            this.comboBoxPeriodYear.TabIndex = 7;

            // labelPeriodYear
            this.labelPeriodYear.AutoSize = true;
            this.labelPeriodYear.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelPeriodYear.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelPeriodYear.Location = new System.Drawing.Point(250, 213);
            this.labelPeriodYear.Name = "labelPeriodYear";
            this.labelPeriodYear.Size = new System.Drawing.Size(44, 20);
            this.labelPeriodYear.TabIndex = 6;
            this.labelPeriodYear.Text = "Год:";

            // textBoxTotalAmount
            this.textBoxTotalAmount.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.textBoxTotalAmount.Location = new System.Drawing.Point(200, 250);
            this.textBoxTotalAmount.Name = "textBoxTotalAmount";
            this.textBoxTotalAmount.Size = new System.Drawing.Size(230, 27);
            this.textBoxTotalAmount.TabIndex = 9;

            // labelTotalAmount
            this.labelTotalAmount.AutoSize = true;
            this.labelTotalAmount.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelTotalAmount.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelTotalAmount.Location = new System.Drawing.Point(40, 253);
            this.labelTotalAmount.Name = "labelTotalAmount";
            this.labelTotalAmount.Size = new System.Drawing.Size(110, 20);
            this.labelTotalAmount.TabIndex = 8;
            this.labelTotalAmount.Text = "Общая сумма:";

            // textBoxPenalty
            this.textBoxPenalty.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.textBoxPenalty.Location = new System.Drawing.Point(200, 290);
            this.textBoxPenalty.Name = "textBoxPenalty";
            this.textBoxPenalty.Size = new System.Drawing.Size(230, 27);
            this.textBoxPenalty.TabIndex = 11;

            // labelPenalty
            this.labelPenalty.AutoSize = true;
            this.labelPenalty.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelPenalty.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelPenalty.Location = new System.Drawing.Point(40, 293);
            this.labelPenalty.Name = "labelPenalty";
            this.labelPenalty.Size = new System.Drawing.Size(46, 20);
            this.labelPenalty.TabIndex = 10;
            this.labelPenalty.Text = "Пени:";

            // dateTimePickerIssuedDate
            this.dateTimePickerIssuedDate.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.dateTimePickerIssuedDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerIssuedDate.Location = new System.Drawing.Point(200, 330);
            this.dateTimePickerIssuedDate.Name = "dateTimePickerIssuedDate";
            this.dateTimePickerIssuedDate.Size = new System.Drawing.Size(230, 27);
            this.dateTimePickerIssuedDate.TabIndex = 13;

            // labelIssuedDate
            this.labelIssuedDate.AutoSize = true;
            this.labelIssuedDate.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.labelIssuedDate.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.labelIssuedDate.Location = new System.Drawing.Point(40, 335);
            this.labelIssuedDate.Name = "labelIssuedDate";
            this.labelIssuedDate.Size = new System.Drawing.Size(105, 20);
            this.labelIssuedDate.TabIndex = 12;
            this.labelIssuedDate.Text = "Дата выписки:";

            // checkBoxPaid
            this.checkBoxPaid.AutoSize = true;
            this.checkBoxPaid.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.checkBoxPaid.ForeColor = System.Drawing.Color.FromArgb(44, 62, 80);
            this.checkBoxPaid.Location = new System.Drawing.Point(200, 370);
            this.checkBoxPaid.Name = "checkBoxPaid";
            this.checkBoxPaid.Size = new System.Drawing.Size(90, 24);
            this.checkBoxPaid.TabIndex = 14;
            this.checkBoxPaid.Text = "Оплачена";
            this.checkBoxPaid.UseVisualStyleBackColor = true;

            // buttonAdd
            this.buttonAdd.BackColor = System.Drawing.Color.FromArgb(39, 174, 96);
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.buttonAdd.ForeColor = System.Drawing.Color.White;
            this.buttonAdd.Location = new System.Drawing.Point(40, 420);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(110, 40);
            this.buttonAdd.TabIndex = 15;
            this.buttonAdd.Text = "Добавить";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

            // buttonEdit
            this.buttonEdit.BackColor = System.Drawing.Color.FromArgb(243, 156, 18);
            this.buttonEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonEdit.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.buttonEdit.ForeColor = System.Drawing.Color.White;
            this.buttonEdit.Location = new System.Drawing.Point(300, 420);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(130, 40);
            this.buttonEdit.TabIndex = 16;
            this.buttonEdit.Text = "Изменить";
            this.buttonEdit.UseVisualStyleBackColor = false;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);

            // buttonDelete
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(192, 57, 43);
            this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDelete.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.buttonDelete.ForeColor = System.Drawing.Color.White;
            this.buttonDelete.Location = new System.Drawing.Point(160, 420);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(130, 40);
            this.buttonDelete.TabIndex = 17;
            this.buttonDelete.Text = "Удалить";
            this.buttonDelete.UseVisualStyleBackColor = false;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

            // buttonRefresh
            this.buttonRefresh.BackColor = System.Drawing.Color.FromArgb(52, 73, 94);
            this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRefresh.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.buttonRefresh.ForeColor = System.Drawing.Color.White;
            this.buttonRefresh.Location = new System.Drawing.Point(40, 470);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(110, 40);
            this.buttonRefresh.TabIndex = 18;
            this.buttonRefresh.Text = "Обновить";
            this.buttonRefresh.UseVisualStyleBackColor = false;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);

            // buttonDetails
            this.buttonDetails.BackColor = System.Drawing.Color.FromArgb(52, 73, 94);
            this.buttonDetails.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDetails.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.buttonDetails.ForeColor = System.Drawing.Color.White;
            this.buttonDetails.Location = new System.Drawing.Point(280, 470);
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Size = new System.Drawing.Size(180, 40);
            this.buttonDetails.TabIndex = 19;
            this.buttonDetails.Text = "Детали квитанции";
            this.buttonDetails.UseVisualStyleBackColor = false;
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);

            // ReceiptsForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 600);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelTop);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Name = "ReceiptsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Управление квитанциями";
            
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReceipts)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelLeft.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelRight.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
