using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void SecondOpenReusesTheDatabaseCreatedByTheFirst()
        {
            // A random file name keeps runs apart; the file is deleted even when an assert fails.
            var path = Path.Combine(Path.GetTempPath(), "citysoft-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var db = new OnlineDataContext(path))
                {
                    db.Settings.Add(new Setting { Key = "RequirePassword", Value = "True" });
                    db.SaveChanges();
                }

                // The second context must open the existing schema and data instead of recreating
                // them, which the read-back setting shows.
                using (var db = new OnlineDataContext(path))
                {
                    Assert.Equal("True", db.Settings.Single(x => x.Key == "RequirePassword").Value);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void UpgradeOfUserAndDocumentKeepsTheTablesThatReferToThem()
        {
            var path = Path.Combine(Path.GetTempPath(), "citysoft-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                // The first context creates the current schema; the dropped and added columns then
                // give it the older layout.
                new OnlineDataContext(path).Dispose();
                // база версии до 1.4.20: пароль пользователя открытым текстом, у документа нет CreateDocumentUserId
                Execute(path, "alter table User drop column LocalPasswordHash; alter table User drop column LocalPasswordHashAlg; " +
                    "alter table User drop column LocalPasswordSalt; alter table User add column LocalPassword text null; " +
                    "alter table Document drop column CreateDocumentUserId");

                // Reopening upgrades User and Document. A reference to UserOld or DocumentOld left
                // in any schema entry's SQL fails the test.
                new OnlineDataContext(path).Dispose();

                // SQLite returns count(*) as Int64, hence 0L.
                Assert.Equal(0L, Execute(path, "select count(*) from sqlite_master where instr(sql, 'UserOld') + instr(sql, 'DocumentOld') > 0"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static object Execute(string path, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + path))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                // For the ALTER statements nothing is returned and the result is ignored.
                return command.ExecuteScalar();
            }
        }
    }
}
