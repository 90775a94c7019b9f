using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using framework_library;
using Npgsql;
using NpgsqlTypes;

namespace framework_business
{
    /// <summary>
    /// the callers' own SQL and the stored procedures (sp_... functions of db/schema.sql)
    /// </summary>
    public static partial class xData
    {
        /// <summary>
        /// runs the caller's own SQL (SQL Server dialect that the schema lets PostgreSQL run) and
        /// returns its rows
        /// </summary>
        public static DataTable GetCustomTypedTable(string sql, bool cache = false)
        {
            return Query(sql);
        }

        /// <summary>
        /// runs a stored procedure (a function of the schema) with named parameters, one per
        /// oDynamicParam (paramDisplayName => paramObject), and returns its rows. The values go in
        /// untyped, so the function's own parameter types decide how they are read; parameters a
        /// caller leaves out take the function's defaults. A procedure whose columns depend on the
        /// data returns a cursor, whose rows are returned instead. keyField, type and prefix name
        /// the typed table the caller thinks of; the procedure alone decides the rows.
        /// </summary>
        public static DataTable GetTypedTableByProc(string keyField, Type type, string procName, IEnumerable<oDynamicParam> parameters, string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                StringBuilder arguments = new StringBuilder();
                if (parameters != null)
                {
                    int i = 0;
                    foreach (oDynamicParam dynamicParam in parameters)
                    {
                        if (arguments.Length > 0)
                            arguments.Append(", ");
                        arguments.Append(dynamicParam.paramDisplayName + " => @a" + i);
                        object value = dynamicParam.paramObject;
                        NpgsqlParameter parameter = new NpgsqlParameter("@a" + i, NpgsqlDbType.Unknown);
                        parameter.Value = value == null ? (object)DBNull.Value : Convert.ToString(value is bool ? ((bool)value ? 1 : 0) : value, CultureInfo.InvariantCulture);
                        command.Parameters.Add(parameter);
                        i++;
                    }
                }
                command.CommandText = "SELECT * FROM " + procName + "(" + arguments + ")";

                // a procedure with data-dependent columns returns a cursor: its rows are read instead
                string cursor = null;
                DataTable table;
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 1 && reader.GetDataTypeName(0) == "refcursor")
                    {
                        if (reader.Read() && !reader.IsDBNull(0))
                            cursor = reader.GetString(0);
                        table = new DataTable();
                    }
                    else
                        table = Load(reader);
                }
                if (cursor != null)
                {
                    using (NpgsqlCommand fetch = connection.CreateCommand())
                    {
                        fetch.Transaction = transaction;
                        fetch.CommandText = "FETCH ALL FROM \"" + cursor.Replace("\"", "\"\"") + "\"";
                        table = Fill(fetch);
                    }
                }

                transaction.Commit();
                return table;
            }
        }
    }
}
