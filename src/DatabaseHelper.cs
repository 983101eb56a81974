/*
 * Static PostgreSQL access layer for a WinForms app: it builds the connection string, checks
 * logins against the app_users table using salted SHA-256, and keeps the logged-in user in static
 * fields that the role checks read. The query helpers open a new connection for each call and show
 * a message box on errors instead of throwing. CreateUsersTable should run before Login so that
 * the table and its seed accounts exist. The user fields stay empty until Login succeeds.
 */
using System;
using System.Data;
using Npgsql;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;

namespace HousingUtilitiesApp
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// The value comes from the "HousingUtilities" entry in the application config. The inline
        /// string is used only when that entry is missing, because the ?. then yields null.
        /// </summary>
        private static string connectionString =
            ConfigurationManager.ConnectionStrings["HousingUtilities"]?.ConnectionString ??
            "Host=db.example;" +
            "Port=5432;" +
            "Database=dbpractice;" +
            "Username=app_user;" +
            "Password=YOUR_PASSWORD";

        /// <summary>
        /// Session state shared by every caller. Only a successful Login sets these fields, so a
        /// later failed Login leaves the previous user's values in place.
        /// </summary>
        private static string currentUserRole = "";
        private static int currentUserId = 0;
        private static string currentUserName = "";

        public static string GetUserRole() => currentUserRole;
        public static int GetUserId() => currentUserId;
        public static string GetUserName() => currentUserName;
        /// <summary>
        /// Roles are compared exactly and case-sensitively. Before any login the role is "", so
        /// CanEdit and CanDelete both return false.
        /// </summary>
        public static bool CanEdit() => currentUserRole == "admin" || currentUserRole == "operator";
        public static bool CanDelete() => currentUserRole == "admin";

        /// <summary>
        /// Each byte becomes two lowercase hex digits, e.g. {0x0A, 0xFF} gives "0aff". A 32-byte
        /// SHA-256 digest therefore becomes 64 characters.
        /// </summary>
        private static string BytesToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// The salt is appended after the password before UTF-8 encoding, so password "pw" with
        /// salt "s1" hashes the text "pws1". Stored hashes must be built the same way, because
        /// Login compares the strings exactly.
        /// </summary>
        private static string HashPassword(string password, string salt)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(password + salt));
                return BytesToHex(hashBytes);
            }
        }

        /// <summary>
        /// Safe to run more than once: CREATE TABLE IF NOT EXISTS and INSERT ... WHERE NOT EXISTS
        /// add nothing on later runs. It seeds one account for each role. The bool from
        /// ExecuteNonQuery is ignored, so errors surface only through its message box.
        /// </summary>
        public static void CreateUsersTable()
        {
            string query = @"
                CREATE TABLE IF NOT EXISTS app_users (
                    user_id SERIAL PRIMARY KEY,
                    username VARCHAR(50) UNIQUE NOT NULL,
                    password_hash VARCHAR(255) NOT NULL,
                    salt VARCHAR(100) NOT NULL,
                    full_name VARCHAR(200) NOT NULL,
                    role VARCHAR(20) DEFAULT 'viewer'
                );
                INSERT INTO app_users (username, password_hash, salt, full_name, role)
                SELECT 'admin', '892738161086b314334f88d661aa6e7bab7c825c34bf55222811dad46cdbf724', 'admin_salt', 'Администратор', 'admin'
                WHERE NOT EXISTS (SELECT 1 FROM app_users WHERE username = 'admin');
                INSERT INTO app_users (username, password_hash, salt, full_name, role)
                SELECT 'operator', 'eb1d74193fee16becd302196ad8ceed4758d913096058ee6805a582ad913382a', 'operator_salt', 'Оператор', 'operator'
                WHERE NOT EXISTS (SELECT 1 FROM app_users WHERE username = 'operator');
                INSERT INTO app_users (username, password_hash, salt, full_name, role)
                SELECT 'viewer', '20e4178ee65daef02f2b2d16f3a3c0d0c02cd0f78a80f98d855f039f6ebbfcd1', 'viewer_salt', 'Просмотр', 'viewer'
                WHERE NOT EXISTS (SELECT 1 FROM app_users WHERE username = 'viewer');";
            ExecuteNonQuery(query);
        }

        /// <summary>
        /// The username is bound as a parameter. ExecuteQuery swallows errors and returns an empty
        /// table, so a database failure also ends here as false, after a message box.
        /// </summary>
        public static bool Login(string username, string password)
        {
            string query = "SELECT user_id, password_hash, salt, full_name, role FROM app_users WHERE username = @username";
            var parameters = new NpgsqlParameter[] { new NpgsqlParameter("@username", username) };
            DataTable dt = ExecuteQuery(query, parameters);
            if (dt.Rows.Count == 0) return false;

            string salt = dt.Rows[0]["salt"].ToString();
            string calculatedHash = HashPassword(password, salt);
            // This is plain string equality on lowercase hex, so a stored hash written in
            // uppercase would never match.
            if (calculatedHash == dt.Rows[0]["password_hash"].ToString())
            {
                currentUserId = Convert.ToInt32(dt.Rows[0]["user_id"]);
                currentUserName = dt.Rows[0]["full_name"].ToString();
                currentUserRole = dt.Rows[0]["role"].ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// On any exception the user sees a message box and the caller still gets a table, usually
        /// empty. Callers therefore cannot tell an error apart from an empty result.
        /// </summary>
        public static DataTable ExecuteQuery(string query, NpgsqlParameter[] parameters = null)
        {
            DataTable dt = new DataTable();
            try
            {
                using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
                {
                    conn.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                    {
                        if (parameters != null) cmd.Parameters.AddRange(parameters);
                        using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd))
                        {
                            adapter.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка базы данных: {ex.Message}", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return dt;
        }

        /// <summary>
        /// Returns true only when the command reports more than zero affected rows. A successful
        /// statement that changes no rows also returns false, just like a failure.
        /// </summary>
        public static bool ExecuteNonQuery(string query, NpgsqlParameter[] parameters = null)
        {
            try
            {
                using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
                {
                    conn.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                    {
                        if (parameters != null) cmd.Parameters.AddRange(parameters);
                        int affected = cmd.ExecuteNonQuery();
                        return affected > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка выполнения операции: {ex.Message}", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Only tries to open a connection. Any failure returns false silently, without the message
        /// box the other helpers show.
        /// </summary>
        public static bool TestConnection()
        {
            try
            {
                using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
                {
                    conn.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
