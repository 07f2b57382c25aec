/*
 * Tells Entity Framework which provider factory serves a connection: SQLite connections get
 * SQLiteFactory, entity connections get EntityProviderFactory, and any other connection type
 * raises NotSupportedException naming that type.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
	internal class SQLiteProviderResolver : IDbProviderFactoryResolver
	{
		public DbProviderFactory ResolveProviderFactory( DbConnection connection )
		{
			if( connection is SQLiteConnection )
			{
				return SQLiteFactory.Instance;
			}

			if( connection is EntityConnection )
			{
				return EntityProviderFactory.Instance;
			}

			throw new NotSupportedException( "Тип соединения " + connection.GetType().FullName + " не поддерживается." );
		}
	}
}
