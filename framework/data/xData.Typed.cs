using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// typed reads and writes: one table per entity type, columns named as its mapped properties
    /// </summary>
    public static partial class xData
    {
        #region reads

        /// <summary>
        /// the rows of a type's table that match the criteria lists, as instances of the type
        /// ("surfaceId,isActive" with "12,1" reads the rows with surfaceId 12 and isActive 1);
        /// ordered by orderBy, else by the key field
        /// </summary>
        public static TypedList GetTypedByCriteriaSpecific(string keyField, Type type, string criteriaFields, string criteriaValues, string orderBy = "", string prefix = defaultPrefix, bool cache = false)
        {
            return ToTyped(type, GetTypedByCriteriaSpecificTable(keyField, type, criteriaFields, criteriaValues, orderBy, prefix, cache));
        }

        /// <summary>
        /// the rows of a type's table that match the criteria lists, as a DataTable
        /// </summary>
        public static DataTable GetTypedByCriteriaSpecificTable(string keyField, Type type, string criteriaFields, string criteriaValues, string orderBy = "", string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + TableName(type, prefix)
                    + CriteriaClause(type, criteriaFields, criteriaValues, command)
                    + OrderClause(type, keyField, orderBy);
                DataTable table = Fill(command);
                NameColumns(table, type);
                return table;
            }
        }

        /// <summary>
        /// all rows of a type's table, as instances of the type
        /// </summary>
        public static TypedList GetTypedCollection(string keyField, Type type, string orderBy = "", string prefix = defaultPrefix, bool cache = false)
        {
            return ToTyped(type, GetTypedTable(keyField, type, orderBy, prefix, cache));
        }

        /// <summary>
        /// all rows of a type's table, as a DataTable
        /// </summary>
        public static DataTable GetTypedTable(string keyField, Type type, string orderBy = "", string prefix = defaultPrefix, bool cache = false)
        {
            return GetTypedByCriteriaSpecificTable(keyField, type, string.Empty, string.Empty, orderBy, prefix, cache);
        }

        #endregion

        #region writes

        /// <summary>
        /// inserts an instance into its type's table (every mapped property but the key field) and
        /// returns the new key, which is also set on the instance
        /// </summary>
        public static int SaveTyped(string keyField, Type type, object item, string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
                return Insert(connection, null, keyField, type, item, prefix);
        }

        /// <summary>
        /// updates the row whose key field holds keyValue with every mapped property of the instance
        /// (but the key field); true when a row was updated
        /// </summary>
        public static bool UpdateTyped(string keyField, string keyValue, Type type, object item, string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
                return Update(connection, null, keyField, keyValue, type, item, prefix);
        }

        /// <summary>
        /// deletes the rows whose key field holds keyValue; true when a row was deleted
        /// </summary>
        public static bool DeleteTyped(string keyField, string keyValue, Type type, string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM " + TableName(type, prefix) + " WHERE " + CompareColumn(type, keyField, keyValue, command, "@key");
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// inserts every instance of the collection (in one transaction), setting their new keys;
        /// true when all were saved
        /// </summary>
        public static bool SaveTypedCollection(string keyField, Type type, IEnumerable items, string prefix = defaultPrefix, bool cache = false)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                foreach (object item in items)
                    Insert(connection, transaction, keyField, type, item, prefix);
                transaction.Commit();
                return true;
            }
        }

        /// <summary>
        /// updates every instance of the collection by its key (in one transaction); an instance whose
        /// key is still 0 (one the caller made new among the loaded ones) is inserted; true when each
        /// one updated or inserted its row
        /// </summary>
        public static bool UpdateTypedCollection(string keyField, Type type, IEnumerable items, string prefix = defaultPrefix, bool cache = false)
        {
            bool all = true;
            PropertyInfo key = FindProperty(type, keyField);
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                foreach (object item in items)
                {
                    string keyValue = key == null ? string.Empty : Convert.ToString(key.GetValue(item, null), System.Globalization.CultureInfo.InvariantCulture);
                    if (key != null && keyValue == "0")
                        Insert(connection, transaction, keyField, type, item, prefix);
                    else if (!Update(connection, transaction, keyField, keyValue, type, item, prefix))
                        all = false;
                }
                transaction.Commit();
            }
            return all;
        }

        /// <summary>
        /// inserts one instance and sets its new key
        /// </summary>
        private static int Insert(NpgsqlConnection connection, NpgsqlTransaction transaction, string keyField, Type type, object item, string prefix)
        {
            PropertyInfo key = FindProperty(type, keyField);
            string keyColumn = key != null ? key.Name : keyField;
            List<PropertyInfo> columns = MappedProperties(type).Where(p => p != key).ToList();

            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                StringBuilder names = new StringBuilder();
                StringBuilder values = new StringBuilder();
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0)
                    {
                        names.Append(", ");
                        values.Append(", ");
                    }
                    names.Append(ColumnName(columns[i].Name));
                    values.Append("@p" + i);
                    command.Parameters.AddWithValue("@p" + i, ToDbValue(columns[i].GetValue(item, null)));
                }
                command.CommandText = "INSERT INTO " + TableName(type, prefix)
                    + (columns.Count == 0 ? " DEFAULT VALUES" : " (" + names + ") VALUES (" + values + ")")
                    + " RETURNING " + keyColumn;

                int newKey = Convert.ToInt32(command.ExecuteScalar());
                if (key != null)
                    key.SetValue(item, ChangeType(newKey, key.PropertyType), null);
                return newKey;
            }
        }

        /// <summary>
        /// updates one row from an instance
        /// </summary>
        private static bool Update(NpgsqlConnection connection, NpgsqlTransaction transaction, string keyField, string keyValue, Type type, object item, string prefix)
        {
            PropertyInfo key = FindProperty(type, keyField);
            List<PropertyInfo> columns = MappedProperties(type).Where(p => p != key).ToList();

            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                StringBuilder set = new StringBuilder();
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0)
                        set.Append(", ");
                    set.Append(ColumnName(columns[i].Name) + " = @p" + i);
                    command.Parameters.AddWithValue("@p" + i, ToDbValue(columns[i].GetValue(item, null)));
                }
                command.CommandText = "UPDATE " + TableName(type, prefix) + " SET " + set
                    + " WHERE " + CompareColumn(type, keyField, keyValue, command, "@key");
                return command.ExecuteNonQuery() > 0;
            }
        }

        #endregion
    }
}
