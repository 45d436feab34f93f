using System;
using System.Data.SQLite;
using System.IO;

namespace MeldaTia
{
    /// <summary>
    /// The local account store that sign-in falls back to when the server cannot answer: users.db
    /// in the program's folder. It answers with the same codes as u_login: 1 user, 2 admin, 0 no
    /// match.
    /// </summary>
    public class LocalUserRepository
    {
        public int AuthenticateUser(string username, string password)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                using (SQLiteCommand create = new SQLiteCommand("CREATE TABLE IF NOT EXISTS users (username TEXT PRIMARY KEY, password TEXT NOT NULL, access_level INTEGER NOT NULL)", connection))
                {
                    create.ExecuteNonQuery();
                }
                using (SQLiteCommand query = new SQLiteCommand("SELECT access_level FROM users WHERE username = @username AND password = @password", connection))
                {
                    query.Parameters.AddWithValue("@username", username);
                    query.Parameters.AddWithValue("@password", password);
                    object result = query.ExecuteScalar();
                    return result == null ? 0 : Convert.ToInt32(result);
                }
            }
        }
    }
}
