/*
 * Connection factory for Entity Framework that turns every connection string into a SQLite
 * connection.
 */
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
	public class SQLiteConnectionFactory : IDbConnectionFactory
	{
		public DbConnection CreateConnection( string connectionString )
		{
			return new SQLiteConnection( connectionString );
		}
	}
}
