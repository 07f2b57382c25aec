/*
 * Adds a BindFunction overload that takes only the function instance. It reads the function's
 * name, argument count and kind from the SQLiteFunctionAttribute on the instance's class,
 * inherited attributes included, and binds the instance to this connection.
 */
using System;
using System.Data.SQLite;
using System.Linq;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
    internal static class SQLiteExtensions
    {
        //---------------------------------------------------------------------
        public static void BindFunction(this SQLiteConnection connection, SQLiteFunction function)
        {
            var attributes = function.GetType().GetCustomAttributes(typeof(SQLiteFunctionAttribute), true).Cast<SQLiteFunctionAttribute>().ToArray();

            // When several attributes are found, the first one returned by reflection is used.
            if (attributes.Length == 0)
                throw new InvalidOperationException("SQLiteFunction doesn't have SQLiteFunctionAttribute");

            var attr = attributes[0];
            connection.BindFunction(attr, function);
        }
    }
}
