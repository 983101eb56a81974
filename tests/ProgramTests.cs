/*
 * Runs the real entry point through reflection, with a Dialogs handler playing the user, and
 * checks which windows and messages appear. It also checks what DatabaseHelper's query helpers
 * return and show when a statement fails.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HousingUtilitiesApp.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Runs Main, signing in as admin in the sign-in window and closing the receipts window, and
        /// returns the windows it opened followed by the messages it showed.
        /// </summary>
        private static List<string> Start()
        {
            var opened = new List<string>();
            // Returning false leaves any other window unhandled, so the handler sees it again on
            // the next tick.
            using (var dialogs = new Dialogs(window =>
            {
                if (window is LoginForm)
                {
                    Db.Find<TextBox>(window, "textBoxLogin").Text = "admin";
                    Db.Find<TextBox>(window, "textBoxPassword").Text = "admin";
                    Db.Find<Button>(window, "buttonLogin").PerformClick();
                }
                else if (window is ReceiptsForm)
                    window.Close();
                else
                    return false;
                opened.Add(window.GetType().Name);
                return true;
            }))
            {
                // Main blocks here. ShowDialog and Application.Run each pump messages, which lets
                // the Dialogs timer answer the sign-in window and then close the receipts window.
                typeof(ReceiptsForm).Assembly.EntryPoint.Invoke(null, null);
                opened.AddRange(dialogs.Shown);
            }
            return opened;
        }

        [Fact]
        public void StartMakesUsersTableThenSignsInThenOpensReceipts()
        {
            Db.Query("DROP TABLE IF EXISTS app_users");

            Assert.Equal(new[] { "LoginForm", "ReceiptsForm" }, Start());
            // COUNT(*) is a PostgreSQL bigint, so the expected value is a long.
            Assert.Equal(3L, Db.Scalar("SELECT COUNT(*) FROM app_users WHERE username IN ('admin', 'operator', 'viewer')"));
            Assert.Equal("admin", DatabaseHelper.GetUserRole());
        }

        [Fact]
        public void StartWithoutDatabaseShowsErrorAndEnds()
        {
            FieldInfo field = typeof(DatabaseHelper).GetField("connectionString", BindingFlags.NonPublic | BindingFlags.Static);
            object configured = field.GetValue(null);
            // Nothing listens on port 1, so TestConnection fails and Main should stop after its
            // error message without opening any window; the finally block restores the configured
            // string for later tests.
            field.SetValue(null, "Host=127.0.0.1;Port=1;Database=none;Username=none;Password=none");
            try
            {
                Assert.Equal(new[] { "Ошибка: Не удалось подключиться к базе данных!" }, Start());
            }
            finally
            {
                field.SetValue(null, configured);
            }
        }

        [Fact]
        public void DatabaseErrorsAreShownAndGiveEmptyTableOrFalse()
        {
            using (var dialogs = new Dialogs())
            {
                DataTable table = DatabaseHelper.ExecuteQuery("SELECT * FROM no_such_table");
                bool done = DatabaseHelper.ExecuteNonQuery("DELETE FROM no_such_table");

                // On failure the query helper is expected to show its message and still return a
                // DataTable, one with no columns.
                Assert.Empty(table.Columns);
                Assert.False(done);
                Assert.Equal(2, dialogs.Shown.Count);
                Assert.StartsWith("Ошибка: Ошибка базы данных: ", dialogs.Shown[0]);
                Assert.StartsWith("Ошибка: Ошибка выполнения операции: ", dialogs.Shown[1]);
            }
        }
    }
}
