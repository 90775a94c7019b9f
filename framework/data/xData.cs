using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// The data layer over PostgreSQL: typed reads and writes of the entity tables (table = prefix +
    /// the type's name without its leading "o"), the surface data (query tables, published tables,
    /// child data, aggregations) and the stored procedures. Values always go in as parameters; the
    /// SQL strings that callers pass themselves (GetCustomTypedTable, orderBy, filter) run as they
    /// are. The cache flags are accepted and reads always go to the database.
    /// </summary>
    public static partial class xData
    {
        /// <summary>
        /// the table prefix used when a caller gives none (or an empty one)
        /// </summary>
        public const string defaultPrefix = "pal_";

        /// <summary>
        /// the longest identifier PostgreSQL keeps; longer names are cut to this length
        /// </summary>
        private const int maxIdentifierLength = 63;

        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> mappedProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        #region connection and commands

        /// <summary>
        /// opens a connection to the site's database
        /// </summary>
        private static NpgsqlConnection OpenConnection()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// runs a command and returns its rows as a DataTable (plain columns, no constraints)
        /// </summary>
        private static DataTable Fill(NpgsqlCommand command)
        {
            using (NpgsqlDataReader reader = command.ExecuteReader())
                return Load(reader);
        }

        /// <summary>
        /// reads the rows of a reader into a DataTable (plain columns, no constraints)
        /// </summary>
        private static DataTable Load(NpgsqlDataReader reader)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                // a repeated name (select a.x, b.x) gets a number, as DataTable needs unique names
                string unique = name;
                for (int n = 1; table.Columns.Contains(unique); n++)
                    unique = name + n;
                table.Columns.Add(unique, reader.GetFieldType(i));
            }

            object[] values = new object[reader.FieldCount];
            table.BeginLoadData();
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            table.EndLoadData();
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// runs a query with its parameters and returns the rows
        /// </summary>
        private static DataTable Query(string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return Fill(command);
            }
        }

        /// <summary>
        /// runs a query with its parameters and returns the first value of the first row
        /// </summary>
        private static object Scalar(string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// runs a statement with its parameters and returns the number of rows it changed
        /// </summary>
        private static int Execute(string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region types and tables

        /// <summary>
        /// the table of a type: prefix + the type's name without its leading "o"
        /// (oSurfaceField -> pal_surfaceField); an empty prefix means the default "pal_"
        /// </summary>
        public static string TableName(Type type, string prefix)
        {
            string name = type.Name;
            if (name.StartsWith("o") && name.Length > 1)
                name = name.Substring(1);
            return (string.IsNullOrEmpty(prefix) ? defaultPrefix : prefix) + name;
        }

        /// <summary>
        /// the properties of a type that are columns of its table: public, readable and writable,
        /// of a simple type and not marked [NotMapped]
        /// </summary>
        public static PropertyInfo[] MappedProperties(Type type)
        {
            return mappedProperties.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                         && !p.IsDefined(typeof(NotMappedAttribute), true) && IsColumnType(p.PropertyType))
                .ToArray());
        }

        /// <summary>
        /// true for the property types a column can hold
        /// </summary>
        private static bool IsColumnType(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        /// <summary>
        /// the mapped property of a type with this name (case-insensitive), or null
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            name = name.Trim();
            return MappedProperties(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// the column of a property: its name, or for a name longer than PostgreSQL keeps (names that
        /// would otherwise be cut to the same 63 characters) its first 54 characters, "_" and the first
        /// 8 hex digits of the name's MD5; a schema names such a column the same way
        /// </summary>
        public static string ColumnName(string name)
        {
            if (name.Length <= maxIdentifierLength)
                return name;
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name));
                return name.Substring(0, maxIdentifierLength - 9) + "_" + BitConverter.ToString(hash, 0, 4).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// gives the columns of a typed table the spelling of the type's properties
        /// </summary>
        private static void NameColumns(DataTable table, Type type)
        {
            foreach (PropertyInfo p in MappedProperties(type))
            {
                int i = table.Columns.IndexOf(ColumnName(p.Name));
                if (i >= 0)
                    table.Columns[i].ColumnName = p.Name;
            }
        }

        /// <summary>
        /// makes an instance of a type from a row: each mapped property takes the column of its name
        /// (case-insensitive); a missing column or NULL leaves the instance's default
        /// </summary>
        private static object CreateTyped(Type type, DataRow row)
        {
            object item = Activator.CreateInstance(type);
            foreach (PropertyInfo p in MappedProperties(type))
            {
                int i = row.Table.Columns.IndexOf(p.Name);
                if (i < 0)
                    i = row.Table.Columns.IndexOf(ColumnName(p.Name));
                if (i < 0 || row.IsNull(i))
                    continue;
                p.SetValue(item, ChangeType(row[i], p.PropertyType), null);
            }
            return item;
        }

        /// <summary>
        /// the rows of a table as instances of a type
        /// </summary>
        private static TypedList ToTyped(Type type, DataTable table)
        {
            TypedList list = new TypedList();
            foreach (DataRow row in table.Rows)
                list.Add(CreateTyped(type, row));
            return list;
        }

        /// <summary>
        /// converts a database value to a property's type
        /// </summary>
        private static object ChangeType(object value, Type target)
        {
            Type t = Nullable.GetUnderlyingType(target) ?? target;
            if (t.IsInstanceOfType(value))
                return value;
            if (t == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (t == typeof(bool))
            {
                string s = value as string;
                if (s != null)
                    return s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            }
            if (value is bool)
                value = (bool)value ? 1 : 0;
            if (t.IsEnum)
                return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (t == typeof(DateTime) && value is TimeSpan)
                return DateTime.MinValue.Add((TimeSpan)value);
            if (t == typeof(TimeSpan) && value is DateTime)
                return ((DateTime)value).TimeOfDay;
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// a property value as a parameter value
        /// </summary>
        private static object ToDbValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is Enum)
                return Convert.ToInt32(value);
            return value;
        }

        #endregion

        #region criteria

        /// <summary>
        /// the comparison of a column with a value a caller passes as text: numbers, flags and dates
        /// compare as the column's type; text compares without regard to case (as the code's original
        /// database did); a value that does not fit the column's type, or a column that is not a
        /// property of the type, compares as text
        /// </summary>
        private static string CompareColumn(Type type, string field, string value, NpgsqlCommand command, string parameterName)
        {
            PropertyInfo property = FindProperty(type, field);
            string column = property != null ? ColumnName(property.Name) : field.Trim();
            Type t = property == null ? null : (Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            string v = value ?? string.Empty;

            // a value written "~<>v" asks for the rows whose column is not v (the forms' uniqueness
            // checks leave the item itself out this way)
            if (v.StartsWith("~<>"))
                return "NOT (" + CompareColumn(type, field, v.Substring(3), command, parameterName) + ")";

            if (t != null && (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t.IsEnum))
            {
                long number;
                if (long.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    command.Parameters.AddWithValue(parameterName, number);
                    return column + " = " + parameterName;
                }
            }
            else if (t == typeof(bool))
            {
                string b = v.Trim().ToLowerInvariant();
                if (b == "1" || b == "0" || b == "true" || b == "false")
                {
                    command.Parameters.AddWithValue(parameterName, b == "1" || b == "true");
                    return column + " = " + parameterName;
                }
            }
            else if (t == typeof(decimal) || t == typeof(double) || t == typeof(float))
            {
                decimal number;
                if (decimal.TryParse(v.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                {
                    command.Parameters.AddWithValue(parameterName, number);
                    return column + " = " + parameterName;
                }
            }
            else if (t == typeof(DateTime))
            {
                DateTime date;
                if (DateTime.TryParse(v.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(v.Trim(), out date))
                {
                    command.Parameters.AddWithValue(parameterName, date);
                    return column + " = " + parameterName;
                }
            }
            else if (t == typeof(string))
            {
                command.Parameters.AddWithValue(parameterName, v);
                return "lower(" + column + ") = lower(" + parameterName + ")";
            }

            command.Parameters.AddWithValue(parameterName, v);
            return "lower(" + column + "::text) = lower(" + parameterName + ")";
        }

        /// <summary>
        /// the WHERE clause of a criteria list: "f1,f2" and "v1,v2" pair up by position, all must hold
        /// </summary>
        private static string CriteriaClause(Type type, string criteriaFields, string criteriaValues, NpgsqlCommand command)
        {
            if (string.IsNullOrWhiteSpace(criteriaFields))
                return string.Empty;

            string[] fields = criteriaFields.Split(',');
            string[] values = (criteriaValues ?? string.Empty).Split(',');
            StringBuilder where = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].Trim() == string.Empty)
                    continue;
                where.Append(where.Length == 0 ? " WHERE " : " AND ");
                where.Append(CompareColumn(type, fields[i], i < values.Length ? values[i] : string.Empty, command, "@c" + i));
            }
            return where.ToString();
        }

        /// <summary>
        /// the ORDER BY clause: the caller's order, else the key field when it is a column of the type
        /// </summary>
        private static string OrderClause(Type type, string keyField, string orderBy)
        {
            if (!string.IsNullOrWhiteSpace(orderBy))
                return " ORDER BY " + orderBy;
            PropertyInfo key = FindProperty(type, keyField);
            return key == null ? string.Empty : " ORDER BY " + key.Name;
        }

        #endregion
    }
}
