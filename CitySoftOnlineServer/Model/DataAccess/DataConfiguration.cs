/*
 * Registers SQLite with Entity Framework 6. It sets the ADO.NET factory, the EF provider services
 * under two invariant names, a provider-factory resolver and the default connection factory, all
 * in the constructor.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
    internal class DataConfiguration : DbConfiguration
    {
        public DataConfiguration()
        {
            SetProviderFactoryResolver(new SQLiteProviderResolver());
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices) SQLiteProviderFactory.Instance.GetService(typeof (DbProviderServices)));
            // The same provider services object is registered under the ".EF6" name as well.
            // Either invariant name then resolves to SQLite services.
            SetProviderServices("System.Data.SQLite.EF6", (DbProviderServices) SQLiteProviderFactory.Instance.GetService(typeof (DbProviderServices)));
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
        }
    }
}
