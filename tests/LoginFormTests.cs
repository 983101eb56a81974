using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace HousingUtilitiesApp.Tests
{
    public class LoginFormTests
    {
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
        public void OperatorCanEditButNotDelete()
        {
            string hash;
            using (SHA256 sha256 = SHA256.Create())
                hash = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes("secret" + "test_salt"))).Replace("-", "").ToLowerInvariant();
            using (var dialogs = new Dialogs())
            using (var form = new LoginForm())
            {
                DatabaseHelper.CreateUsersTable();
                Db.Query(@"INSERT INTO app_users (username, password_hash, salt, full_name, role)
                    VALUES ('test_operator', @p0, 'test_salt', 'Тестовый оператор', 'operator')
                    ON CONFLICT (username) DO UPDATE SET password_hash = @p0", hash);
                form.Show();
                SignIn(form, "test_operator", "secret");

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.True(DatabaseHelper.CanEdit());
                Assert.False(DatabaseHelper.CanDelete());
            }
        }
    }
}
