/*
 * Checks the two fields locally and asks DatabaseHelper.Login only when both are filled. It
 * reports the outcome either as a message box or through DialogResult, which Main reads once
 * ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace HousingUtilitiesApp
{
    /// <summary>
    /// Sign-in window. It closes with DialogResult.OK once DatabaseHelper.Login accepts the login
    /// and password, and stays open otherwise.
    /// </summary>
    public partial class LoginForm : Form
    {
        public LoginForm()
        {
            InitializeComponent();
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            // The login must contain a non-space character, but the password is only checked for
            // emptiness, so a password of spaces still goes to DatabaseHelper.Login.
            if (string.IsNullOrWhiteSpace(textBoxLogin.Text) || string.IsNullOrEmpty(textBoxPassword.Text))
            {
                MessageBox.Show("Введите логин и пароль!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (DatabaseHelper.Login(textBoxLogin.Text, textBoxPassword.Text))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("Неверный логин или пароль!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
