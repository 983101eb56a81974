using System;
using System.Windows.Forms;

namespace HousingUtilitiesApp
{
    static class Program
    {
        /// <summary>
        /// Checks the connection, makes the users table, asks for sign-in and only then opens the
        /// receipts window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            if (!DatabaseHelper.TestConnection())
            {
                MessageBox.Show("Не удалось подключиться к базе данных!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DatabaseHelper.CreateUsersTable();

            using (LoginForm loginForm = new LoginForm())
            {
                if (loginForm.ShowDialog() != DialogResult.OK)
                    return;
            }

            Application.Run(new ReceiptsForm());
        }
    }
}
