using System;
using System.Drawing;
using System.Windows.Forms;

namespace HousingUtilitiesApp
{
    partial class LoginForm
    {
        private Panel panelTop;
        private Label labelTitle;
        private Label labelLogin;
        private TextBox textBoxLogin;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Button buttonLogin;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelTop = new Panel();
            this.labelTitle = new Label();
            this.labelLogin = new Label();
            this.textBoxLogin = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.buttonLogin = new Button();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();

            // panelTop
            this.panelTop.BackColor = Color.FromArgb(44, 62, 80);
            this.panelTop.Controls.Add(this.labelTitle);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(400, 60);
            this.panelTop.TabIndex = 0;

            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            this.labelTitle.ForeColor = Color.White;
            this.labelTitle.Location = new Point(20, 15);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(200, 32);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Вход в систему";

            // labelLogin
            this.labelLogin.AutoSize = true;
            this.labelLogin.Font = new Font("Segoe UI", 11F);
            this.labelLogin.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelLogin.Location = new Point(40, 93);
            this.labelLogin.Name = "labelLogin";
            this.labelLogin.Size = new Size(55, 20);
            this.labelLogin.TabIndex = 1;
            this.labelLogin.Text = "Логин:";

            // textBoxLogin
            this.textBoxLogin.Font = new Font("Segoe UI", 11F);
            this.textBoxLogin.Location = new Point(140, 90);
            this.textBoxLogin.Name = "textBoxLogin";
            this.textBoxLogin.Size = new Size(220, 27);
            this.textBoxLogin.TabIndex = 2;

            // labelPassword
            this.labelPassword.AutoSize = true;
            this.labelPassword.Font = new Font("Segoe UI", 11F);
            this.labelPassword.ForeColor = Color.FromArgb(44, 62, 80);
            this.labelPassword.Location = new Point(40, 133);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(65, 20);
            this.labelPassword.TabIndex = 3;
            this.labelPassword.Text = "Пароль:";

            // textBoxPassword
            this.textBoxPassword.Font = new Font("Segoe UI", 11F);
            this.textBoxPassword.Location = new Point(140, 130);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(220, 27);
            this.textBoxPassword.TabIndex = 4;
            this.textBoxPassword.UseSystemPasswordChar = true;

            // buttonLogin
            this.buttonLogin.BackColor = Color.FromArgb(39, 174, 96);
            this.buttonLogin.FlatStyle = FlatStyle.Flat;
            this.buttonLogin.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.buttonLogin.ForeColor = Color.White;
            this.buttonLogin.Location = new Point(140, 180);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new Size(220, 40);
            this.buttonLogin.TabIndex = 5;
            this.buttonLogin.Text = "Войти";
            this.buttonLogin.UseVisualStyleBackColor = false;
            this.buttonLogin.Click += new EventHandler(this.buttonLogin_Click);

            // LoginForm
            this.AcceptButton = this.buttonLogin;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(236, 240, 241);
            this.ClientSize = new Size(400, 250);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxLogin);
            this.Controls.Add(this.labelLogin);
            this.Controls.Add(this.panelTop);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Вход";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}