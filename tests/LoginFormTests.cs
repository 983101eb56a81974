/*
 * Drives a shown LoginForm by filling its text boxes and clicking its button, then checks the
 * messages Dialogs recorded and the sign-in state DatabaseHelper keeps for its role checks. The
 * accounts used are the ones CreateUsersTable is expected to seed, each with its own name as
 * password.
 */
using System.Windows.Forms;
using Xunit;

namespace HousingUtilitiesApp.Tests
{
    public class LoginFormTests
    {
        /// <summary>
        /// PerformClick runs the handler synchronously; any message box it opens is closed by the
        /// Dialogs timer, so the call returns.
        /// </summary>
        private static void SignIn(LoginForm form, string login, string password)
        {
            Db.Find<TextBox>(form, "textBoxLogin").Text = login;
            Db.Find<TextBox>(form, "textBoxPassword").Text = password;
            Db.Find<Button>(form, "buttonLogin").PerformClick();
        }

        [Fact]
        public void AdminSignsInWithAdminRole()
        {
            using (var dialogs = new Dialogs())
            using (var form = new LoginForm())
            {
                DatabaseHelper.CreateUsersTable();
                form.Show();
                SignIn(form, "admin", "admin");

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("admin", DatabaseHelper.GetUserRole());
                Assert.Equal("Администратор", DatabaseHelper.GetUserName());
                Assert.True(DatabaseHelper.CanDelete());
                Assert.Empty(dialogs.Shown);
            }
        }

        [Fact]
        public void RefusesWrongPasswordUnknownLoginAndEmptyField()
        {
            using (var dialogs = new Dialogs())
            using (var form = new LoginForm())
            {
                DatabaseHelper.CreateUsersTable();
                form.Show();
                SignIn(form, "admin", "wrong");
                SignIn(form, "nobody", "admin");
                // An empty password is caught before the database is asked, so the expected
                // message is the input warning and not the wrong-credentials error.
                SignIn(form, "admin", "");

                Assert.Equal(new[]
                {
                    "Ошибка: Неверный логин или пароль!",
                    "Ошибка: Неверный логин или пароль!",
                    "Ошибка: Введите логин и пароль!"
                }, dialogs.Shown);
                Assert.True(form.Visible);
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        [Fact]
        public void SeededOperatorCanEditButNotDeleteAndViewerNeither()
        {
            using (var dialogs = new Dialogs())
            using (var form = new LoginForm())
            using (var second = new LoginForm())
            {
                // Dropping the table makes CreateUsersTable build and seed it afresh, so the
                // operator and viewer accounts come from that seeding.
                Db.Query("DROP TABLE IF EXISTS app_users");
                DatabaseHelper.CreateUsersTable();
                form.Show();
                SignIn(form, "operator", "operator");

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.True(DatabaseHelper.CanEdit());
                Assert.False(DatabaseHelper.CanDelete());

                second.Show();
                // The second sign-in replaces the first: afterwards CanEdit reflects the viewer,
                // not the operator.
                SignIn(second, "viewer", "viewer");

                Assert.Equal(DialogResult.OK, second.DialogResult);
                Assert.False(DatabaseHelper.CanEdit());
                Assert.Empty(dialogs.Shown);
            }
        }
    }
}
