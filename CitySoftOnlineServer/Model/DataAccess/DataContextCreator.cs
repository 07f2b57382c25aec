/*
 * Delegate type for factories that build a data context from a database file name.
 */
using System.Data.Entity;
using System.Data.SQLite;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
	internal delegate DataContextBase DataContextCreator( string filename );
}
