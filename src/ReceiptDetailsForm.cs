/*
 * Shows the line items of one receipt in a grid and lets the user add, change or delete them
 * through a service list and a quantity box. The constructor builds the controls, loads the
 * service list, then loads the receipt's rows. Selecting a grid row copies its service, quantity
 * and amount into the editing fields and records its detail_id in selectedId. Changing the service
 * or the quantity recomputes the amount as unit price times quantity. Each add, edit or delete
 * writes through DatabaseHelper and reloads the grid when that call returns true.
 */
using Npgsql;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HousingUtilitiesApp
{
    public class ReceiptDetailsForm : Form
    {
        /// <summary>
        /// Receipt whose details are shown; every select and insert is filtered by or tagged with
        /// it, and it is not changed after construction.
        /// </summary>
        private int receiptId;

        // Панели
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.DataGridView dataGridViewDetails;

        // Элементы управления
        private System.Windows.Forms.ComboBox comboBoxService;
        private System.Windows.Forms.TextBox textBoxQuantity;
        private System.Windows.Forms.TextBox textBoxAmount;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.Label labelService;
        private System.Windows.Forms.Label labelQuantity;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Label labelFormTitle;

        /// <summary>
        /// detail_id of the row being edited, or -1 when none is selected; Edit and Delete stop
        /// with a warning on -1.
        /// </summary>
        private int selectedId = -1;
        private System.ComponentModel.IContainer components = null;

        public ReceiptDetailsForm(int receiptId)
        {
            // Controls must exist before the loaders touch them, and receiptId must be set before
            // LoadData binds it as the query parameter.
            InitializeComponent();
            this.receiptId = receiptId;
            LoadComboBoxes();
            LoadData();
            this.Text = "Детали квитанции №" + receiptId;
        }

        private void LoadComboBoxes()
        {
            string query = "SELECT service_id, service_name, unit, unit_price FROM services ORDER BY service_name";
            System.Data.DataTable services = DatabaseHelper.ExecuteQuery(query, null);
            
            // DisplayMember and ValueMember are set before DataSource so the binding uses them at
            // once; SelectedValue then yields service_id, which Add and Edit cast to int.
            comboBoxService.DisplayMember = "service_name";
            comboBoxService.ValueMember = "service_id";
            comboBoxService.DataSource = services;
        }

        private void LoadData()
        {
            string query = @"SELECT rd.detail_id, s.service_name, s.unit, s.unit_price, rd.quantity, rd.amount
                            FROM receipt_details rd
                            JOIN services s ON rd.service_id = s.service_id
                            WHERE rd.receipt_id = @receipt_id
                            ORDER BY rd.detail_id";
            
            NpgsqlParameter[] parameters = {
                new NpgsqlParameter("@receipt_id", receiptId)
            };

            System.Data.DataTable details = DatabaseHelper.ExecuteQuery(query, parameters);
            dataGridViewDetails.DataSource = details;

            // Selecting the first row fires SelectionChanged, which fills the editing fields and
            // selectedId; with an empty result nothing is selected and selectedId keeps its
            // previous value.
            if (dataGridViewDetails.Rows.Count > 0)
            {
                dataGridViewDetails.Rows[0].Selected = true;
            }
        }

        private void dataGridViewDetails_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridViewDetails.SelectedRows.Count > 0)
            {
                // SelectedRows is populated on a click only because the grid uses full-row
                // selection.
                selectedId = Convert.ToInt32(dataGridViewDetails.SelectedRows[0].Cells["detail_id"].Value);
                
                string serviceName = dataGridViewDetails.SelectedRows[0].Cells["service_name"].Value.ToString();
                // The grid row carries only the service name, so the combo box is matched by name
                // rather than id; if two services share a name, the first in the list is chosen.
                // Setting SelectedItem fires SelectedIndexChanged, which may recompute the amount
                // from the previous quantity text before the lines below overwrite both boxes.
                foreach (System.Data.DataRowView item in comboBoxService.Items)
                {
                    if (item["service_name"].ToString() == serviceName)
                    {
                        comboBoxService.SelectedItem = item;
                        break;
                    }
                }

                textBoxQuantity.Text = dataGridViewDetails.SelectedRows[0].Cells["quantity"].Value.ToString();
                textBoxAmount.Text = dataGridViewDetails.SelectedRows[0].Cells["amount"].Value.ToString();
            }
        }

        private void comboBoxService_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The amount is derived, never typed, since its box is read-only: unit_price 4.50 and
            // quantity 3 show 13.50, formatted with two decimals. Quantity text that does not
            // parse leaves the previous amount in place.
            if (comboBoxService.SelectedItem != null && !string.IsNullOrWhiteSpace(textBoxQuantity.Text))
            {
                System.Data.DataRowView row = (System.Data.DataRowView)comboBoxService.SelectedItem;
                decimal unitPrice = Convert.ToDecimal(row["unit_price"]);
                if (decimal.TryParse(textBoxQuantity.Text, out decimal quantity))
                {
                    textBoxAmount.Text = (unitPrice * quantity).ToString("F2");
                }
            }
        }

        private void textBoxQuantity_TextChanged(object sender, EventArgs e)
        {
            // Same calculation as the combo box handler, triggered by typing; quantity 2.5 at unit
            // price 10 gives 25.00. Parsing follows the current culture, so the accepted decimal
            // separator depends on system settings.
            if (comboBoxService.SelectedItem != null && !string.IsNullOrWhiteSpace(textBoxQuantity.Text))
            {
                if (decimal.TryParse(textBoxQuantity.Text, out decimal quantity))
                {
                    System.Data.DataRowView row = (System.Data.DataRowView)comboBoxService.SelectedItem;
                    decimal unitPrice = Convert.ToDecimal(row["unit_price"]);
                    textBoxAmount.Text = (unitPrice * quantity).ToString("F2");
                }
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (comboBoxService.SelectedValue == null)
            {
                MessageBox.Show("Выберите услугу!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Zero and negative quantities are rejected as well as unparsable text.
            if (!decimal.TryParse(textBoxQuantity.Text, out decimal quantity) || quantity <= 0)
            {
                MessageBox.Show("Введите корректное количество!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The stored amount is read back from the text box that the change handlers filled,
            // not recomputed here.
            decimal amount = decimal.Parse(textBoxAmount.Text);

            string query = @"INSERT INTO receipt_details (receipt_id, service_id, quantity, amount) 
                            VALUES (@receipt_id, @service_id, @quantity, @amount)";
            NpgsqlParameter[] parameters = {
                new NpgsqlParameter("@receipt_id", receiptId),
                new NpgsqlParameter("@service_id", (int)comboBoxService.SelectedValue),
                new NpgsqlParameter("@quantity", quantity),
                new NpgsqlParameter("@amount", amount)
            };

            if (DatabaseHelper.ExecuteNonQuery(query, parameters))
            {
                MessageBox.Show("Услуга добавлена в квитанцию!", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                ClearFields();
                LoadData();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (selectedId == -1)
            {
                MessageBox.Show("Выберите запись для редактирования!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!decimal.TryParse(textBoxQuantity.Text, out decimal quantity) || quantity <= 0)
            {
                MessageBox.Show("Введите корректное количество!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            decimal amount = decimal.Parse(textBoxAmount.Text);

            // Only the selected detail row changes; its receipt_id is left as it was.
            string query = @"UPDATE receipt_details SET service_id=@service_id, quantity=@quantity, amount=@amount 
                            WHERE detail_id=@id";
            NpgsqlParameter[] parameters = {
                new NpgsqlParameter("@service_id", (int)comboBoxService.SelectedValue),
                new NpgsqlParameter("@quantity", quantity),
                new NpgsqlParameter("@amount", amount),
                new NpgsqlParameter("@id", selectedId)
            };

            if (DatabaseHelper.ExecuteNonQuery(query, parameters))
            {
                MessageBox.Show("Данные обновлены!", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                LoadData();
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (selectedId == -1)
            {
                MessageBox.Show("Выберите запись для удаления!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The delete runs only after the user answers Yes.
            DialogResult result = MessageBox.Show("Удалить выбранную услугу из квитанции?", "Подтверждение", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                string query = "DELETE FROM receipt_details WHERE detail_id=@id";
                NpgsqlParameter[] parameters = { new NpgsqlParameter("@id", selectedId) };

                if (DatabaseHelper.ExecuteNonQuery(query, parameters))
                {
                    MessageBox.Show("Услуга удалена!", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // ClearFields resets selectedId to -1, and the following LoadData selects the
                    // first remaining row, if any, which sets selectedId again.
                    ClearFields();
                    LoadData();
                }
            }
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            LoadData();
        }

        private void ClearFields()
        {
            // Index 0 is the first service by name, since LoadComboBoxes sorts by service_name;
            // the guard avoids setting an index on an empty list.
            if (comboBoxService.Items.Count > 0)
                comboBoxService.SelectedIndex = 0;
            textBoxQuantity.Text = "";
            textBoxAmount.Text = "";
            selectedId = -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Panels are added to the form in the order right, left, top; WinForms docks the last
        /// added control first, so the top bar takes the full width, the grid panel then takes the
        /// left 600 pixels and the right panel fills the rest. Layout is suspended while properties
        /// are set and resumed at the end so controls are arranged once. The grid, combo box,
        /// quantity box and button handlers are attached here, so this must run before any data is
        /// bound for those handlers to react to the initial load.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            this.panelTop = new Panel();
            this.labelTitle = new Label();
            this.panelLeft = new Panel();
            this.dataGridViewDetails = new DataGridView();
            this.panelRight = new Panel();
            this.labelFormTitle = new Label();
            this.buttonRefresh = new Button();
            this.buttonDelete = new Button();
            this.buttonEdit = new Button();
            this.buttonAdd = new Button();
            this.textBoxAmount = new TextBox();
            this.labelAmount = new Label();
            this.textBoxQuantity = new TextBox();
            this.labelQuantity = new Label();
            this.comboBoxService = new ComboBox();
            this.labelService = new Label();
            this.panelTop.SuspendLayout();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewDetails).BeginInit();
            this.panelRight.SuspendLayout();
            this.SuspendLayout();

            // panelTop
            this.panelTop.BackColor = Color.FromArgb(44, 62, 80);
            this.panelTop.Controls.Add(this.labelTitle);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(1100, 60);
            this.panelTop.TabIndex = 0;

            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            this.labelTitle.ForeColor = Color.White;
            this.labelTitle.Location = new Point(20, 15);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(250, 32);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Детали квитанции";

            // panelLeft
            this.panelLeft.Controls.Add(this.dataGridViewDetails);
            this.panelLeft.Dock = DockStyle.Left;
            this.panelLeft.Location = new Point(0, 60);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new Size(600, 540);
            this.panelLeft.TabIndex = 1;

            // dataGridViewDetails
            this.dataGridViewDetails.AllowUserToAddRows = false;
            this.dataGridViewDetails.AllowUserToDeleteRows = false;
            this.dataGridViewDetails.BackgroundColor = Color.White;
            this.dataGridViewDetails.BorderStyle = BorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = Color.FromArgb(52, 73, 94);
            headerStyle.Font = new Font("Segoe UI", 10F);
            headerStyle.ForeColor = Color.White;
            headerStyle.SelectionBackColor = Color.FromArgb(41, 128, 185);
            headerStyle.SelectionForeColor = Color.White;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridViewDetails.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dataGridViewDetails.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewDetails.Dock = DockStyle.Fill;
            this.dataGridViewDetails.EnableHeadersVisualStyles = false;
            this.dataGridViewDetails.Location = new Point(0, 0);
            this.dataGridViewDetails.Name = "dataGridViewDetails";
            this.dataGridViewDetails.ReadOnly = true;
            this.dataGridViewDetails.RowHeadersVisible = false;
            this.dataGridViewDetails.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewDetails.Size = new Size(600, 540);
            this.dataGridViewDetails.TabIndex = 0;
            this.dataGridViewDetails.SelectionChanged += new EventHandler(this.dataGridViewDetails_SelectionChanged);

            // panelRight
            this.panelRight.BackColor = Color.FromArgb(236, 240, 241);
            this.panelRight.Controls.Add(this.labelFormTitle);
            this.panelRight.Controls.Add(this.buttonRefresh);
            this.panelRight.Controls.Add(this.buttonDelete);
            this.panelRight.Controls.Add(this.buttonEdit);
            this.panelRight.Controls.Add(this.buttonAdd);
            this.panelRight.Controls.Add(this.textBoxAmount);
            this.panelRight.Controls.Add(this.labelAmount);
            this.panelRight.Controls.Add(this.textBoxQuantity);
            this.panelRight.Controls.Add(this.labelQuantity);
            this.panelRight.Controls.Add(this.comboBoxService);
            this.panelRight.Controls.Add(this.labelService);
            this.panelRight.Dock = DockStyle.Fill;
            this.panelRight.Location = new Point(600, 60);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new Size(500, 540);
            this.panelRight.TabIndex = 2;

            // labelFormTitle
            this.labelFormTitle.AutoSize = true;
            this.labelFormTitle.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.labelFormTitle.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelFormTitle.Location = new Point(120, 20);
            this.labelFormTitle.Name = "labelFormTitle";
            this.labelFormTitle.Size = new Size(270, 25);
            this.labelFormTitle.TabIndex = 20;
            this.labelFormTitle.Text = "Добавление коммунальных услуг";

            // buttonRefresh
            this.buttonRefresh.BackColor = Color.FromArgb(52, 73, 94);
            this.buttonRefresh.FlatStyle = FlatStyle.Flat;
            this.buttonRefresh.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.buttonRefresh.ForeColor = Color.White;
            this.buttonRefresh.Location = new Point(320, 380);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size(140, 40);
            this.buttonRefresh.TabIndex = 19;
            this.buttonRefresh.Text = "Обновить";
            this.buttonRefresh.UseVisualStyleBackColor = false;
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);

            // buttonDelete
            this.buttonDelete.BackColor = Color.FromArgb(192, 57, 43);
            this.buttonDelete.FlatStyle = FlatStyle.Flat;
            this.buttonDelete.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.buttonDelete.ForeColor = Color.White;
            this.buttonDelete.Location = new Point(40, 380);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(130, 40);
            this.buttonDelete.TabIndex = 18;
            this.buttonDelete.Text = "Удалить";
            this.buttonDelete.UseVisualStyleBackColor = false;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);

            // buttonEdit
            this.buttonEdit.BackColor = Color.FromArgb(243, 156, 18);
            this.buttonEdit.FlatStyle = FlatStyle.Flat;
            this.buttonEdit.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.buttonEdit.ForeColor = Color.White;
            this.buttonEdit.Location = new Point(180, 380);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new Size(130, 40);
            this.buttonEdit.TabIndex = 17;
            this.buttonEdit.Text = "Изменить";
            this.buttonEdit.UseVisualStyleBackColor = false;
            this.buttonEdit.Click += new EventHandler(this.buttonEdit_Click);

            // buttonAdd
            this.buttonAdd.BackColor = Color.FromArgb(39, 174, 96);
            this.buttonAdd.FlatStyle = FlatStyle.Flat;
            this.buttonAdd.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.buttonAdd.ForeColor = Color.White;
            this.buttonAdd.Location = new Point(40, 320);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(420, 40);
            this.buttonAdd.TabIndex = 16;
            this.buttonAdd.Text = "Добавить";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);

            // textBoxAmount
            this.textBoxAmount.Font = new Font("Segoe UI", 11F);
            this.textBoxAmount.Location = new Point(200, 260);
            this.textBoxAmount.Name = "textBoxAmount";
            this.textBoxAmount.ReadOnly = true;
            this.textBoxAmount.Size = new Size(260, 27);
            this.textBoxAmount.TabIndex = 15;

            // labelAmount
            this.labelAmount.AutoSize = true;
            this.labelAmount.Font = new Font("Segoe UI", 11F);
            this.labelAmount.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelAmount.Location = new Point(40, 263);
            this.labelAmount.Name = "labelAmount";
            this.labelAmount.Size = new Size(55, 20);
            this.labelAmount.TabIndex = 14;
            this.labelAmount.Text = "Сумма:";

            // textBoxQuantity
            this.textBoxQuantity.Font = new Font("Segoe UI", 11F);
            this.textBoxQuantity.Location = new Point(200, 210);
            this.textBoxQuantity.Name = "textBoxQuantity";
            this.textBoxQuantity.Size = new Size(260, 27);
            this.textBoxQuantity.TabIndex = 13;
            this.textBoxQuantity.TextChanged += new EventHandler(this.textBoxQuantity_TextChanged);

            // labelQuantity
            this.labelQuantity.AutoSize = true;
            this.labelQuantity.Font = new Font("Segoe UI", 11F);
            this.labelQuantity.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelQuantity.Location = new Point(40, 213);
            this.labelQuantity.Name = "labelQuantity";
            this.labelQuantity.Size = new Size(85, 20);
            this.labelQuantity.TabIndex = 12;
            this.labelQuantity.Text = "Количество:";

            // comboBoxService
            this.comboBoxService.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxService.Font = new Font("Segoe UI", 11F);
            this.comboBoxService.Location = new Point(200, 160);
            this.comboBoxService.Name = "comboBoxService";
            this.comboBoxService.Size = new Size(260, 28);
            this.comboBoxService.TabIndex = 11;
            this.comboBoxService.SelectedIndexChanged += new EventHandler(this.comboBoxService_SelectedIndexChanged);

            // labelService
            this.labelService.AutoSize = true;
            this.labelService.Font = new Font("Segoe UI", 11F);
            this.labelService.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelService.Location = new Point(40, 163);
            this.labelService.Name = "labelService";
            this.labelService.Size = new Size(56, 20);
            this.labelService.TabIndex = 10;
            this.labelService.Text = "Услуга:";

            // ReceiptDetailsForm
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1100, 600);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelTop);
            this.Font = new Font("Segoe UI", 9F);
            this.Name = "ReceiptDetailsForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Детали квитанции";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewDetails).EndInit();
            this.panelRight.ResumeLayout(false);
            this.panelRight.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
