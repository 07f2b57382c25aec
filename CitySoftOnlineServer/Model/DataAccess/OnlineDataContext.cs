/*
 * Entity Framework context over a SQLite database file: the base class gets the file name and the
 * creation DDL, and the constructor then brings an existing file up to the current schema through
 * a chain of guarded upgrade steps. Some steps rebuild tables with SQLite's rename, create, copy
 * and drop sequence, and register custom SQL functions for GUID conversion, salt creation and
 * password hashing on the open connection so the data can be rewritten. After construction,
 * callers edit tracked entities and then call SaveAllInTransaction while holding an upgraded lock.
 * Because automatic change detection is off, that method detects changes itself and commits them
 * in one transaction.
 */
using System;
using System.Linq;
using System.Threading;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;
using log4net;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Data.Common;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;


namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
	/// <summary>
	///  онтекст данных, инкапсулирующий подключение  онлайновой базе данных BraroLinIxbeNiaOnline.
	/// </summary>
	internal class OnlineDataContext : DataContextBase
	{
		/// <summary>
		/// Logger for this context type; it is only used to record a failed rollback in
		/// SaveAllInTransaction.
		/// </summary>
		private readonly ILog _log;

		/// <summary>
		/// Runs once per process before any instance is built: the null initializer stops Entity
		/// Framework from creating, checking or migrating the database, leaving the schema to the
		/// creation script and UpgradeDatabase.
		/// </summary>
		static OnlineDataContext()
		{
			Database.SetInitializer<OnlineDataContext>( new NullDatabaseInitializer<OnlineDataContext>() );
		}

		/// <summary>
		/// ¬ыполн€ет инициализацию экземпл€ра OnlineDataContext с указанием файла,
		/// который будет открыт. “екст DDL дл€ создани€ базы будет прочитан из ресурсов сварки.
		/// </summary>
		public OnlineDataContext( string filename )
			: base( filename, Properties.Resources.CreateDatabaseScript )
		{
			// With automatic detection off, edits to tracked entities are invisible to the change
			// tracker until DetectChanges runs, which SaveAllInTransaction does explicitly.
			Configuration.AutoDetectChangesEnabled = false;

			// The logger is set before the upgrade runs; UpgradeDatabase executes on every
			// construction, so each of its steps must be a no-op on a database that already has
			// that change.
			_log = Program.GetLogger( GetType() );
			UpgradeDatabase();
		}

		/// <summary>
		/// Steps run in version order, and later ones depend on earlier ones: the 1.3.2 rebuild
		/// copies SessionId and SerialNumber added above, the box columns need DocumentBox to
		/// exist, and the 1.4.24 rebuilds read ReadByBox, BoxId, SessionId and CreateSessionId.
		/// Each step is guarded by a table, column, index or definition check, so a current
		/// database passes through unchanged.
		/// </summary>
		private void UpgradeDatabase()
		{
			// »зменени€ в версии 1.2.0
			AddColumnIfAbsent( "DocumentUser", "OnHold",
				"bit not null " +
				"constraint DF_DocumentUser_OnHold default( 0 )"
			);

			// SessionId is added only while DocumentUserId is missing; once the 1.4.24 rebuild
			// below has replaced SessionId with DocumentUserId, this keeps the old column from
			// coming back on later starts.
			if( !ColumnExists( "DocumentLineOperation", "DocumentUserId" ) )
			{
				AddColumnIfAbsent( "DocumentLineOperation", "SessionId", "uniqueidentifier null" );
			}

			// Same guard for Document: CreateSessionId is only needed until the 1.4.24 rebuild
			// converts it into CreateDocumentUserId.
			if( !ColumnExists( "Document", "CreateDocumentUserId" ) )
			{
				AddColumnIfAbsent( "Document", "CreateSessionId", "uniqueidentifier null" );
			}

			AddColumnIfAbsent( "Document", "ArchiveStatus",
				"int not null " +
				"constraint DF_Document_ArchiveStatus default( 0 )"
			);

			// »зменени€ в версии 1.2.1
			AddColumnIfAbsent( "Session", "DemoMode",
				"bit not null " +
				"constraint DF_Session_DemoMode default( 0 )"
			);

			//»зменени€ в версии 1.3.2
			AddColumnIfAbsent( "DocumentLineOperation", "SerialNumber", "text null" );

			// The plural-named table is dropped, together with any rows it holds, before the
			// singular DocumentLineSerialNumber table is created.
			if( TableExists( "DocumentLineSerialNumbers" ) )
			{
				Database.ExecuteSqlCommand( "drop table DocumentLineSerialNumbers" );
			}

			AddTableIfAbsent( "DocumentLineSerialNumber", @"
				create table DocumentLineSerialNumber
				(
					Id                uniqueidentifier  not null  constraint PK_DocumentLineSerialNumber primary key,
					LineId            uniqueidentifier  not null  constraint FK_DocumentLineSerialNumber_DocumentLine references DocumentLine( Id ),
					SerialNumber      text              not null
				)" );

			AddIndexIfAbsent( "IX_DocumentLineSerialNumber_LineId", @"create index IX_DocumentLineSerialNumber_LineId on DocumentLineSerialNumber( LineId )" );

			// Matches the old definition where UserLogin is declared not null, allowing any
			// whitespace between the words. SQLite cannot change a column's nullability in place,
			// so the table is rebuilt by rename, create, copy and drop. The index is recreated
			// only after the drop, because the index of that name moves with the renamed table and
			// disappears with it.
			if( Regex.IsMatch( GetTableDefinition( "DocumentLineOperation" ), @"\bUserLogin\s+text\s+not\s+null" ) )
			{
				// From version 1.0.2 to 1.3.2
				using( var tran = Database.BeginTransaction() )
				{
					Database.ExecuteSqlCommand( "alter table DocumentLineOperation rename to DocumentLineOperationOld" );

					Database.ExecuteSqlCommand( @"
						create table DocumentLineOperation
						(
							Id                uniqueidentifier  not null  constraint PK_DocumentLineOperation primary key,
							LineId            uniqueidentifier  not null  constraint FK_DocumentLineOperation_DocumentLine references DocumentLine( Id ),
							PackageId         uniqueidentifier  not null,
							SessionId         uniqueidentifier  null,
							Quantity          money             not null,
							Time              datetime          not null,
							UserLogin         text              null,
							SerialNumber      text              null
						)"
					);

					Database.ExecuteSqlCommand( @"
						insert into DocumentLineOperation( Id, LineId, PackageId, SessionId, Quantity, Time, UserLogin, SerialNumber )
						select Id, LineId, PackageId, SessionId, Quantity, Time, UserLogin, SerialNumber
						from DocumentLineOperationOld"
					);

					Database.ExecuteSqlCommand( "drop table DocumentLineOperationOld" );
					Database.ExecuteSqlCommand( "create index IX_DocumentLineOperation_LineId on DocumentLineOperation( LineId )" );

					// The commit makes the rebuild all-or-nothing; leaving the using block without
					// it rolls the transaction back.
					tran.Commit();
				}
			}

			// A missing IX_Session_DocumentId marks a database older than 1.2.0 whose GUID columns
			// hold 16-byte blobs. That index is only created further down, after this block, so
			// the conversion runs once and must stay above that index step.
			if( !IndexExists( "IX_Session_DocumentId" ) )
			{
				// From version 1.0.2 to 1.2.0

				var connection = ( SQLiteConnection )Database.Connection;
				// Registers the scalar function on this connection only, so that the update
				// statements below can call it.
				connection.BindFunction( new BinaryGuidToStringFunction() );

				using( var tran = Database.BeginTransaction() )
				{
					// Defers foreign key checks to the commit, so parent keys and the child
					// columns that reference them can be rewritten in separate updates without
					// failing in between.
					Database.ExecuteSqlCommand( "pragma defer_foreign_keys = true" );

					// Values that are not 16-byte blobs, such as nulls or keys already in text
					// form, come back unchanged from BinaryGuidToString.
					Database.ExecuteSqlCommand( @"
						update Document
						set Id = BinaryGuidToString( Id ),
							CreateSessionId = BinaryGuidToString( CreateSessionId )"
					);

					Database.ExecuteSqlCommand( @"
						update DocumentUser
						set Id = BinaryGuidToString( Id ),
							DocumentId = BinaryGuidToString( DocumentId )"
					);

					Database.ExecuteSqlCommand( @"
						update Session
						set Id = BinaryGuidToString( Id ),
							DocumentId = BinaryGuidToString( DocumentId )"
					);

					Database.ExecuteSqlCommand( @"
						update DocumentLine
						set Id = BinaryGuidToString( Id ),
							DocumentId = BinaryGuidToString( DocumentId ),
							NomenclatureId = BinaryGuidToString( NomenclatureId ),
							CharacteristicId = BinaryGuidToString( CharacteristicId ),
							PackageId = BinaryGuidToString( PackageId )"
					);

					Database.ExecuteSqlCommand( @"
						update DocumentLineOperation
						set Id = BinaryGuidToString( Id ),
							LineId = BinaryGuidToString( LineId ),
							PackageId = BinaryGuidToString( PackageId ),
							SessionId = BinaryGuidToString( SessionId )"
					);

					tran.Commit();
				}
			}

			// These run whether or not the conversion above ran; creating IX_Session_DocumentId
			// also marks the GUID conversion as done.
			AddIndexIfAbsent( "IX_DocumentUser_UserLogin", @"create index IX_DocumentUser_UserLogin on DocumentUser( UserLogin )" );
			AddIndexIfAbsent( "IX_Session_UserLogin", @"create index IX_Session_UserLogin on Session( UserLogin )" );
			AddIndexIfAbsent( "IX_Session_DocumentId", @"create index IX_Session_DocumentId on Session( DocumentId )" );

			AddColumnIfAbsent( "Document", "TableName", "text null" );
			AddColumnIfAbsent( "Document", "CreateLogin", "text null" );

			// The default of 1 gives every existing user the permission when the column is added.
			AddColumnIfAbsent( "User", "CanAppendBarcode",
				"bit not null " +
				"constraint DF_User_CanAppendBarcode default( 1 )"
			);

			// »зменени€ в версии 1.3.3
			AddTableIfAbsent( "DocumentBox", @"
				create table DocumentBox
				(
					Id                uniqueidentifier  not null  constraint PK_DocumentBox primary key,
					DocumentId        uniqueidentifier  not null  constraint FK_DocumentBox_Document references Document( Id ),
					ParentBoxId       uniqueidentifier  null      constraint FK_DocumentBox_DocumentBox references DocumentBox( Id ),
					BoxNumber         text              not null,
					IsProcessed       bit               not null  constraint DF_DocumentBox_IsProcessed default( 0 )
				)" );

			// Box numbers are unique within a document, not across documents.
			AddIndexIfAbsent( "UQ_DocumentBox_BoxNumber", @"create unique index UQ_DocumentBox_BoxNumber on DocumentBox( DocumentId, BoxNumber )" );

			AddTableIfAbsent( "DocumentBoxLine", @"
				create table DocumentBoxLine
				(
					Id                uniqueidentifier  not null  constraint PK_DocumentBoxLine primary key,
					BoxId             uniqueidentifier  not null  constraint FK_DocumentBoxLine_DocumentBox references DocumentBox( Id ),
					LineId            uniqueidentifier  not null  constraint FK_DocumentBoxLine_DocumentLine references DocumentLine( Id ),
					Quantity          money             not null
				)" );

			// At most one row per pair of box and line.
			AddIndexIfAbsent( "UQ_DocumentBoxLine_BoxId_LineId", @"create unique index UQ_DocumentBoxLine_BoxId_LineId on DocumentBoxLine( BoxId, LineId )" );

			// This column and the next two reference DocumentBox, so they must follow its
			// creation.
			AddColumnIfAbsent( "DocumentLineSerialNumber", "BoxId",
				"uniqueidentifier null " +
				"constraint FK_DocumentLineSerialNumber_DocumentBox references DocumentBox( Id )"
			);

			AddColumnIfAbsent( "DocumentLineOperation", "ReadByBox",
				"bit not null " +
				"constraint DF_DocumentLineOperation_ReadByBox default( 0 )"
			);

			AddColumnIfAbsent( "DocumentLineOperation", "BoxId",
				"uniqueidentifier null " +
				"constraint FK_DocumentLineOperation_DocumentBox references DocumentBox( Id )"
			);

			if( !ColumnExists( "User", "LocalPasswordHash" ) )
			{
				// »зменени€ в версии 1.4.20
				var connection = ( SQLiteConnection )Database.Connection;
				connection.BindFunction( new CreateSaltFunction() );
				connection.BindFunction( new GetPasswordHashFunction() );

				// ‘ункци€ PRAGMA foreign_keys = OFF² недоступна внутри транзакций
				using( var command = new SQLiteCommand( "PRAGMA foreign_keys = OFF", connection ) )
				{
					command.ExecuteNonQuery();
				}

				using( var tran = Database.BeginTransaction() )
				{
					// With legacy_alter_table on, renaming User does not rewrite foreign keys in
					// other tables to point at UserOld, so they keep referring to the recreated
					// User table.
					Database.ExecuteSqlCommand( "PRAGMA legacy_alter_table = ON" );
					Database.ExecuteSqlCommand( "alter table User rename to UserOld" );

					Database.ExecuteSqlCommand( @"
						create table User
						(
							Login                 text              not null  constraint PK_User primary key,
							FullName              text              not null,
							LocalPasswordHash     text              null,
							LocalPasswordHashAlg  text              null,
							LocalPasswordSalt     text              null,
							Enabled               bit               not null,
							CanAppendBarcode      bit               not null constraint DF_User_CanAppendBarcode default( 1 )
						)" );

					// CreateSalt is invoked per row, so each user gets its own salt, while every
					// user gets the algorithm from Consts.PasswordHash.HashAlg.
					Database.ExecuteSqlCommand( @"
						insert into User( Login, FullName, LocalPasswordHashAlg, LocalPasswordSalt, Enabled, CanAppendBarcode )
						select Login, FullName, @LocalPasswordHashAlg, CreateSalt(), Enabled, CanAppendBarcode
						from UserOld",
						new SQLiteParameter( "@LocalPasswordHashAlg", Consts.PasswordHash.HashAlg )
					);

					// The hash needs the salt stored by the insert, so it is computed in a second
					// statement. Users whose old LocalPassword is null or empty keep a null hash,
					// because GetPasswordHash returns null for them.
					Database.ExecuteSqlCommand( @"
						update User
						set LocalPasswordHash = GetPasswordHash(
							( select LocalPassword from UserOld where UserOld.Login = User.Login ),
							LocalPasswordHashAlg,
							LocalPasswordSalt )"
					);

					Database.ExecuteSqlCommand( "drop table UserOld" );
					// Restores normal rename behaviour for the rest of the connection's life.
					Database.ExecuteSqlCommand( "PRAGMA legacy_alter_table = OFF" );

					tran.Commit();
				}

				// ‘ункци€ PRAGMA foreign_keys = ON² недоступна внутри транзакций
				using( var command = new SQLiteCommand( "PRAGMA foreign_keys = ON", connection ) )
				{
					// Foreign key enforcement is switched back on only after the commit, for the
					// same reason it was switched off before the transaction began.
					command.ExecuteNonQuery();
				}
			}

			// »зменени€ в версии 1.4.22
			AddTableIfAbsent( "Setting", @"
				create table Setting
				(
					Key               text  not null  constraint PK_Setting primary key,
					Value			  text  null  
				)" );

			// »зменени€ в DLOO в версии 1.4.24
			if( !ColumnExists( "DocumentLineOperation", "DocumentUserId" ) )
			{
				using( var tran = Database.BeginTransaction() )
				{
					Database.ExecuteSqlCommand( "alter table DocumentLineOperation rename to DocumentLineOperationOld" );

					Database.ExecuteSqlCommand( @"
						create table DocumentLineOperation
						(
							Id                uniqueidentifier  not null  constraint PK_DocumentLineOperation primary key,
							LineId            uniqueidentifier  not null  constraint FK_DocumentLineOperation_DocumentLine references DocumentLine( Id ),
							PackageId         uniqueidentifier  not null,
							DocumentUserId    uniqueidentifier  null,
							Quantity          money             not null,
							Time              datetime          not null,
							UserLogin         text              null,
							SerialNumber      text              null,
							ReadByBox         bit               not null  constraint DF_DocumentLineOperation_ReadByBox default( 0 ),
							BoxId             uniqueidentifier  null      constraint FK_DocumentLineOperation_DocumentBox references DocumentBox( Id )
						)"
					);

					Database.ExecuteSqlCommand( @"
						insert into DocumentLineOperation( Id, LineId, PackageId, Quantity, Time, UserLogin, SerialNumber, ReadByBox, BoxId, DocumentUserId )
						select Id, LineId, PackageId, Quantity, Time, UserLogin, SerialNumber, ReadByBox, BoxId,
							coalesce( ( select du.Id from DocumentUser du inner join DocumentLine l on l.Id = o.LineId where du.DocumentId = l.DocumentId and du.UserLogin = o.UserLogin ), o.SessionId ) as DocumentUserId
						from DocumentLineOperationOld o"
					);

					Database.ExecuteSqlCommand( "drop table DocumentLineOperationOld" );
					// Recreated after the drop, since the old index went away with
					// DocumentLineOperationOld.
					Database.ExecuteSqlCommand( "create index IX_DocumentLineOperation_LineId on DocumentLineOperation( LineId )" );

					tran.Commit();
				}
			}

			// »зменени€ в Document в версии 1.4.24
			if( !ColumnExists( "Document", "CreateDocumentUserId" ) )
			{
				var connection = ( SQLiteConnection )Database.Connection;

				// ‘ункци€ PRAGMA foreign_keys = OFF² недоступна внутри транзакций
				using( var command = new SQLiteCommand( "PRAGMA foreign_keys = OFF", connection ) )
				{
					command.ExecuteNonQuery();
				}

				using( var tran = Database.BeginTransaction() )
				{
					Database.ExecuteSqlCommand( "PRAGMA legacy_alter_table = ON" );
					Database.ExecuteSqlCommand( "alter table Document rename to DocumentOld" );

					Database.ExecuteSqlCommand( @"
						create table Document
						(
							Id                    uniqueidentifier  not null  constraint PK_Document primary key,
							Reference             text              not null,
							Number                text              not null,
							Date                  datetime          not null,
							Version               text              not null,
							TypeName              text              not null,
							DocumentType          int               not null,
							ArchiveStatus         int               not null constraint DF_Document_ArchiveStatus default( 0 ),
							FillMode              int               null,
							CreatedOnDevice       bit               not null,
							CreateDocumentUserId  uniqueidentifier  null,
							CreateLogin           text              null,
							TableName             text              null
						)"
					);

					Database.ExecuteSqlCommand( @"
						insert into Document( Id, Reference, Number, Date, Version, TypeName, DocumentType, ArchiveStatus, FillMode, CreatedOnDevice, CreateLogin, TableName, CreateDocumentUserId )
						select Id, Reference, Number, Date, Version, TypeName, DocumentType, ArchiveStatus, FillMode, CreatedOnDevice, CreateLogin, TableName,
							coalesce( ( select du.Id from DocumentUser du where du.DocumentId = d.Id and du.UserLogin = d.CreateLogin ), CreateSessionId ) as CreateDocumentUserId
						from DocumentOld d"
					);

					Database.ExecuteSqlCommand( "drop table DocumentOld" );
					Database.ExecuteSqlCommand( "PRAGMA legacy_alter_table = OFF" );

					tran.Commit();
				}

				// ‘ункци€ PRAGMA foreign_keys = ON² недоступна внутри транзакций
				using( var command = new SQLiteCommand( "PRAGMA foreign_keys = ON", connection ) )
				{
					command.ExecuteNonQuery();
				}
			}

			// The check constraint admits only 1 and 2, the two values of WeightMaskType.
			AddTableIfAbsent( "WeightMask", @"
				create table WeightMask
				(
					Id				  uniqueidentifier  not null constraint PK_WeightMask primary key,
					Name			  text				null,
					Type			  int				not null constraint CH_WeightMask_Type check( Type in ( 1,2 ) ),
					From1C			  bit				not null,
					MaskText		  text				not null
				)"
			);

		}

		#region Functions

		/// <summary>
		/// Turns a 16-byte blob into the GUID's text form through Guid(byte[]), which reads the
		/// first three fields little-endian. Any other value is returned as given, and null comes
		/// back when no argument is passed.
		/// </summary>
		[SQLiteFunction( Name = "BinaryGuidToString", Arguments = 1, FuncType = FunctionType.Scalar )]
		private class BinaryGuidToStringFunction : SQLiteFunction
		{
			public override object Invoke( object[] args )
			{
				if( args.Length >= 1 )
				{
					var data = args[ 0 ] as byte[];

					if( data != null && data.Length == 16 )
					{
						return new Guid( data ).ToString();
					}
					else
					{
						return args[ 0 ];
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Returns a fresh salt on each call, so every row touched by a statement gets a different
		/// one.
		/// </summary>
		[SQLiteFunction( Name = "CreateSalt", Arguments = 0, FuncType = FunctionType.Scalar )]
		private class CreateSaltFunction : SQLiteFunction
		{
			public override object Invoke( object[] args )
			{
				return PasswordTools.CreateSalt();
			}
		}

		/// <summary>
		/// Returns null unless all three arguments are non-empty strings, taken as password,
		/// algorithm name and salt in that order.
		/// </summary>
		[SQLiteFunction( Name = "GetPasswordHash", Arguments = 3, FuncType = FunctionType.Scalar )]
		private class GetPasswordHashFunction : SQLiteFunction
		{
			public override object Invoke( object[] args )
			{
				if( args.Length >= 3 )
				{
					var pwd = args[ 0 ] as string;
					var alg = args[ 1 ] as string;
					var salt = args[ 2 ] as string;

					if( !string.IsNullOrEmpty( pwd ) && !string.IsNullOrEmpty( alg ) && !string.IsNullOrEmpty( salt ) )
					{
						return PasswordTools.GetPasswordHash( pwd, alg, salt );
					}
				}

				return null;
			}
		}

		#endregion

		protected override void OnModelCreating( DbModelBuilder modelBuilder )
		{
			// Without pluralizing, entity User maps to table User rather than Users, matching the
			// singular table names in the DDL.
			modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

			// Call InheritedProperties mapping method to correctly map entities
			// with table-per-concrete-type inheritance strategy.
			modelBuilder.Entity<Document>().Map( m => m.MapInheritedProperties() );
		}

		/// <summary>
		/// „ерновое обновление данных в текущем экземпл€ре DbContext
		/// в транзакции заверенного чтени€.
		/// </summary>
		public bool SaveAllInTransaction( UpgradeableReadLock writer )
		{
			// The caller must hold the lock in upgraded (write) mode; otherwise nothing is saved
			// and SynchronizationLockException is thrown.
			if( !writer.IsUpgraded )
			{
				throw new SynchronizationLockException( "Для сохранения данных необходимо выполнить Upgrade — вызвать EnterWriteLock для объекта синхронизации." );
			}

			DbContextTransaction transaction = null;

			try
			{
				// This call is needed because automatic change detection is off; without it
				// HasChanges would not see edits to tracked entities.
				ChangeTracker.DetectChanges();

				if( !ChangeTracker.HasChanges() )
				{
					// No transaction is opened when nothing changed, and false tells the caller
					// that no write happened.
					return false;
				}

				// SaveChanges runs inside this explicit transaction, and true is returned only
				// after the commit succeeds.
				transaction = Database.BeginTransaction();

				SaveChanges();

				transaction.Commit();
				return true;
			}
			catch
			{
				// Any failure, including one in DetectChanges before a transaction exists, leads
				// to a rollback where possible. A rollback error is only logged, so that throw
				// rethrows the original exception with its stack.
				try
				{
					if( transaction != null ) transaction.Rollback();
				}
				catch( Exception rollbackException )
				{
					_log.Error( "Ошибка при откате транзакции", rollbackException );
				}

				throw;
			}
		}

		/// <summary>
		/// ”словные наборы записей. ѕодключаетс€ к описанному в базовом классе контексту по мере необходимости
		/// </summary>
		public DbSet<User> Users { get; set; }
		/// <summary>
		/// Set names are free; table names follow the entity class names because pluralization is
		/// removed.
		/// </summary>
		public DbSet<Document> Documents { get; set; }
		public DbSet<Session> Sessions { get; set; }
		public DbSet<DocumentUser> DocumentUsers { get; set; }
		public DbSet<DocumentLine> DocumentLines { get; set; }
		public DbSet<DocumentLineOperation> DocumentLineOperations { get; set; }
		public DbSet<DocumentLineSerialNumber> DocumentLineSerialNumbers { get; set; }
		public DbSet<DocumentBox> DocumentBoxes { get; set; }
		public DbSet<DocumentBoxLine> DocumentBoxLines { get; set; }
		public DbSet<Setting> Settings { get; set; }
		public DbSet<WeightMask> WeightMasks { get; set; }

	}
}
