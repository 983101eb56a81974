/*
 * Every helper goes through Query, which opens a fresh connection from the configured
 * HousingUtilities connection string, binds the values positionally as @p0, @p1 and so on, and
 * fills a DataTable. Ownership is found or created and then reset on first use, and cached after
 * that; EndedOwnership and Receipt build on it.
 */
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Npgsql;

namespace HousingUtilitiesApp.Tests
{
    /// <summary>
    /// The tests' own rows, read and written straight through Npgsql so that a failure throws
    /// instead of opening a message box: one owner's current ownership, whose receipts are cleared
    /// at the start of each run, and two services.
    /// </summary>
    static class Db
    {
        /// <summary>
        /// Cached for the whole test run, so the reset in Ownership happens once per process and
        /// later tests can see rows left by earlier ones.
        /// </summary>
        private static int? ownership;

        public static DataTable Query(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["HousingUtilities"].ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                // Value i becomes parameter pi, matching the @pi placeholder; Receipt, for
                // example, binds its four values to @p0 through @p3.
                cmd.Parameters.AddRange(values.Select((v, i) => new NpgsqlParameter("p" + i, v)).ToArray());
                var table = new DataTable();
                // Fill opens and closes the connection itself, and an UPDATE or DELETE still runs,
                // leaving the table empty.
                new NpgsqlDataAdapter(cmd).Fill(table);
                return table;
            }
        }

        public static object Scalar(string sql, params object[] values)
        {
            DataTable table = Query(sql, values);
            // Null only when no row came back; a SQL NULL in the first cell is returned as
            // DBNull.Value, which is not null.
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public static int Ownership
        {
            get
            {
                if (ownership == null)
                {
                    // Ordering by ownership_id picks the lowest id, so the later ownership that
                    // EndedOwnership adds for the same owner is not chosen here.
                    object id = Scalar(@"SELECT oh.ownership_id FROM ownership_history oh
                        JOIN owners o ON o.owner_id = oh.owner_id WHERE o.last_name = 'Тестов' ORDER BY oh.ownership_id");
                    if (id == null)
                    {
                        // Inserts the owner, the apartment and the ownership linking them in one
                        // statement and returns the new ownership_id.
                        id = Scalar(@"WITH o AS (INSERT INTO owners (last_name, first_name, middle_name) VALUES ('Тестов', 'Тест', 'Тестович') RETURNING owner_id),
                            a AS (INSERT INTO apartments (address) VALUES ('ул. Тестовая, д. 1, кв. 1') RETURNING apartment_id)
                            INSERT INTO ownership_history (owner_id, apartment_id) SELECT owner_id, apartment_id FROM o, a RETURNING ownership_id");
                    }
                    ownership = (int)id;
                    // Clearing end_date makes the ownership current again. Line items are deleted
                    // before receipts so that no detail row is left pointing at a removed receipt.
                    Query("UPDATE ownership_history SET end_date = NULL WHERE ownership_id = @p0", ownership);
                    Query("DELETE FROM receipt_details WHERE receipt_id IN (SELECT receipt_id FROM receipts WHERE ownership_id = @p0)", ownership);
                    Query("DELETE FROM receipts WHERE ownership_id = @p0", ownership);
                }
                return ownership.Value;
            }
        }

        /// <summary>The test owner's earlier, ended ownership of the same apartment, with no receipts.</summary>
        public static int EndedOwnership()
        {
            // The insert after ?? runs only when the apartment has no other ownership; it copies
            // the owner and apartment and sets end_date to today.
            object id = Scalar("SELECT ownership_id FROM ownership_history WHERE apartment_id = (SELECT apartment_id FROM ownership_history WHERE ownership_id = @p0) AND ownership_id <> @p0", Ownership)
                ?? Scalar("INSERT INTO ownership_history (owner_id, apartment_id, end_date) SELECT owner_id, apartment_id, CURRENT_DATE FROM ownership_history WHERE ownership_id = @p0 RETURNING ownership_id", Ownership);
            Query("DELETE FROM receipts WHERE ownership_id = @p0", id);
            return (int)id;
        }

        public static int Service(string name, decimal price)
        {
            object id = Scalar("SELECT service_id FROM services WHERE service_name = @p0", name);
            // The price is used only when the service is created; an existing service of that name
            // keeps its stored price.
            return (int)(id ?? Scalar("INSERT INTO services (service_name, unit, unit_price) VALUES (@p0, 'ед.', @p1) RETURNING service_id", name, price));
        }

        public static int Receipt(int month, int year, decimal total = 100m, int? ownershipId = null)
        {
            return (int)Scalar(@"INSERT INTO receipts (ownership_id, period_month, period_year, total_amount, penalty, issued_date, paid)
                VALUES (@p0, @p1, @p2, @p3, 0, CURRENT_DATE, false) RETURNING receipt_id", ownershipId ?? Ownership, month, year, total);
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            // Searches nested controls too; indexing [0] throws when no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
