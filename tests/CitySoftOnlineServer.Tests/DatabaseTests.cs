using System;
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
            var path = Path.Combine(Path.GetTempPath(), "citysoft-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var db = new OnlineDataContext(path))
                {
                    db.Settings.Add(new Setting { Key = "RequirePassword", Value = "True" });
                    db.SaveChanges();
                }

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
    }
}
