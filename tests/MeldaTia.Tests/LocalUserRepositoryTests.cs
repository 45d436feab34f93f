/*
 * Checks that LocalUserRepository.AuthenticateUser, given the users.db file beside the test
 * binaries, answers with the stored access level for a matching username and password and with 0
 * otherwise. Each test deletes that file first, so neither depends on what the other left behind.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace MeldaTia.Tests
{
    public class LocalUserRepositoryTests
    {
        private static readonly string DbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.db");

        [Fact]
        public void AnswersWithTheCodesOfULogin()
        {
            // Deleting first keeps CREATE TABLE from failing on a table left by an earlier run.
            File.Delete(DbPath);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + DbPath))
            {
                connection.Open();
                new SQLiteCommand("CREATE TABLE users (username TEXT PRIMARY KEY, password TEXT NOT NULL, access_level INTEGER NOT NULL);"
                    + "INSERT INTO users VALUES ('admin', 'secret', 2), ('user', 'pass', 1);", connection).ExecuteNonQuery();
            }
            LocalUserRepository repository = new LocalUserRepository();

            Assert.Equal(2, repository.AuthenticateUser("admin", "secret"));
            Assert.Equal(1, repository.AuthenticateUser("user", "pass"));
            // A known user with another user's password still gets 0.
            Assert.Equal(0, repository.AuthenticateUser("admin", "pass"));
            Assert.Equal(0, repository.AuthenticateUser("nobody", "secret"));
        }

        [Fact]
        public void NoFileAnswersZero()
        {
            File.Delete(DbPath);

            Assert.Equal(0, new LocalUserRepository().AuthenticateUser("admin", "secret"));
        }
    }
}
