using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using framework_library;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// the surface data: the query table of a surface (one row per item, one column per field, kept
    /// by the schema's surfaceQuery... functions), the publ_ table of a published surface, child
    /// data and the field aggregations
    /// </summary>
    public static partial class xData
    {
        /// <summary>
        /// marks at or above this count as passed
        /// </summary>
        public const decimal passMark = 50;

        /// <summary>
        /// marks at or above this count as a distinction
        /// </summary>
        public const decimal distinctionMark = 75;

        #region query table

        /// <summary>
        /// rewrites the query-table row of an item from its field data (so grids read its current
        /// values); useDraft and cache change nothing, the row always follows the saved field data
        /// </summary>
        public static void SaveSurfaceItemToQueryTable(int surfaceId, int surfaceItemId, bool useDraft = false, bool cache = false)
        {
            Scalar("SELECT surfaceQuerySaveItem(@surfaceId, @itemId)", new NpgsqlParameter("@surfaceId", surfaceId), new NpgsqlParameter("@itemId", surfaceItemId));
        }

        /// <summary>
        /// removes the query-table row of an item
        /// </summary>
        public static void DeleteSurfaceItemFromQueryTable(int surfaceId, int surfaceItemId, bool cache = false)
        {
            Scalar("SELECT surfaceQueryDeleteItem(@surfaceId, @itemId)", new NpgsqlParameter("@surfaceId", surfaceId), new NpgsqlParameter("@itemId", surfaceItemId));
        }

        /// <summary>
        /// a page of a surface's query rows: search (text found in any field, ignoring case), the
        /// items linked to userId (when not 0), the grid's filter SQL, ordered by orderBy (else
        /// itemId), maxRecords rows from startIndex; currentUserId, useDraft and cache change nothing
        /// </summary>
        public static DataTable GetSurfaceQueryDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string search, int currentUserId, int userId = 0, string filter = "", bool useDraft = false, bool cache = false)
        {
            return ReadSurfaceRows(QuerySource(surfaceId), search, userId, filter, orderBy, startIndex, maxRecords);
        }

        /// <summary>
        /// the number of a surface's query rows that GetSurfaceQueryDataPaged pages through
        /// </summary>
        public static int GetSurfaceQueryDataCount(int surfaceId, int userId, string search, string filter = "", bool cache = false)
        {
            return CountSurfaceRows(QuerySource(surfaceId), search, userId, filter);
        }

        /// <summary>
        /// the query row of one item (no row when the item has none)
        /// </summary>
        public static DataTable GetSurfaceQueryItemData(int surfaceId, int surfaceItemId, bool cache = false)
        {
            return ReadItemRow(QuerySource(surfaceId), surfaceItemId);
        }

        /// <summary>
        /// the child rows of a surface under a parent item (0: the rows without a parent), in the
        /// surface's grid sort, at most rowLimit rows (0: all) - as sp_GetChildSurfaceData
        /// </summary>
        public static DataTable GetChildSurfaceQueryData(int surfaceId, int parentSurfaceItemId = 0, int rowLimit = 0, bool cache = false)
        {
            return GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", ChildParameters(surfaceId, parentSurfaceItemId, rowLimit));
        }

        /// <summary>
        /// the child rows summarized: one row per distinct combination of the text fields, with the
        /// number fields added up - as sp_GetChildSurfaceDataSummarized
        /// </summary>
        public static DataTable GetChildSurfaceQueryDataSummarized(int surfaceId, int parentSurfaceItemId, int rowLimit = 0, bool cache = false)
        {
            return GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", ChildParameters(surfaceId, parentSurfaceItemId, rowLimit));
        }

        /// <summary>
        /// the parameters of the child-data procedures
        /// </summary>
        private static List<oDynamicParam> ChildParameters(int surfaceId, int parentSurfaceItemId, int rowLimit)
        {
            return new List<oDynamicParam>
            {
                new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = surfaceId },
                new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = parentSurfaceItemId },
                new oDynamicParam { paramDisplayName = "RowLimit", paramObject = rowLimit }
            };
        }

        #endregion

        #region published and surface data

        /// <summary>
        /// a page of a published surface's rows (its publ_ table), as GetSurfaceQueryDataPaged
        /// </summary>
        public static DataTable GetPublishedSurfaceDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string search, int currentUserId, int userId = 0, string filter = "", bool useDraft = false, bool cache = false)
        {
            return ReadSurfaceRows(PublishedSource(surfaceId), search, userId, filter, orderBy, startIndex, maxRecords);
        }

        /// <summary>
        /// the number of a published surface's rows that GetPublishedSurfaceDataPaged pages through
        /// </summary>
        public static int GetPublishedSurfaceDataCount(int surfaceId, int userId, string search, string filter = "", bool cache = false)
        {
            return CountSurfaceRows(PublishedSource(surfaceId), search, userId, filter);
        }

        /// <summary>
        /// removes an item's row from its surface's publ_ table (a surface without one has none to
        /// remove)
        /// </summary>
        public static void DeletePublishedSurfaceItem(int surfaceId, int surfaceItemId)
        {
            SurfaceSource source = PublishedSource(surfaceId);
            if (source.Columns.Count == 0)
                return;
            Execute("DELETE FROM " + source.Table + " WHERE itemId = @itemId", new NpgsqlParameter("@itemId", surfaceItemId));
        }

        /// <summary>
        /// the rows of a published surface under a parent item (its ParentSurfaceItemId column; 0:
        /// the rows without a parent), ordered by orderBy (else itemId), at most rowLimit rows (0:
        /// all); a surface restricted to linked users shows a portal user (userType 1) only the
        /// items linked to them, as the grids do
        /// </summary>
        public static DataTable GetChildPublishedSurfaceData(int surfaceId, int parentSurfaceItemId, int userId, int rowLimit = 0, string orderBy = "", bool cache = false)
        {
            SurfaceSource source = PublishedSource(surfaceId);
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                StringBuilder sql = new StringBuilder("SELECT * FROM " + source.Table + " WHERE ");
                sql.Append(source.Columns.Contains("parentsurfaceitemid") ? "coalesce(parentsurfaceitemid, 0) = @parent" : "@parent = 0");
                command.Parameters.AddWithValue("@parent", parentSurfaceItemId);

                sql.Append(" AND (NOT EXISTS (SELECT 1 FROM pal_surface s, pal_user u WHERE s.recId = @surfaceId AND s.linkUser AND u.recId = @userId AND u.userType = 1)"
                    + " OR itemId IN (SELECT recId FROM pal_surfaceItem WHERE userLink = @userId))");
                command.Parameters.AddWithValue("@surfaceId", surfaceId);
                command.Parameters.AddWithValue("@userId", userId);

                sql.Append(" ORDER BY " + (string.IsNullOrWhiteSpace(orderBy) ? "itemId" : orderBy));
                if (rowLimit > 0)
                    sql.Append(" LIMIT " + rowLimit);
                command.CommandText = sql.ToString();
                return source.Named(Fill(command));
            }
        }

        /// <summary>
        /// all rows of a surface's data (the publ_ table of a published surface, else the query
        /// table), by itemId; activeOnly and cache change nothing
        /// </summary>
        public static DataTable GetSurfaceDataAll(int surfaceId, bool activeOnly = true, bool cache = false)
        {
            return ReadSurfaceRows(DataSource(surfaceId), string.Empty, 0, string.Empty, string.Empty, 0, -1);
        }

        /// <summary>
        /// the row of one item of a surface's data (the publ_ table of a published surface, else the
        /// query table)
        /// </summary>
        public static DataTable GetSurfaceItemData(int surfaceId, int surfaceItemId, bool cache = false)
        {
            return ReadItemRow(DataSource(surfaceId), surfaceItemId);
        }

        /// <summary>
        /// a surface's items as a pick list: DataValue (the itemId) and DataText (the item's first
        /// non-empty field value, in the fields' sequence), by DataText
        /// </summary>
        public static DataTable GetSurfaceModulePicklist(int surfaceId, bool cache = false)
        {
            SurfaceSource source = DataSource(surfaceId);
            DataTable fields = Query("SELECT surfaceFieldName FROM pal_surfaceField WHERE surfaceId = @surfaceId ORDER BY sequence, recId",
                new NpgsqlParameter("@surfaceId", surfaceId));
            List<string> texts = new List<string>();
            foreach (DataRow field in fields.Rows)
            {
                string column = QueryColumn(field[0].ToString());
                if (column != "itemid" && source.Columns.Contains(column) && !texts.Contains(column))
                    texts.Add(column);
            }
            string text = "coalesce(" + string.Join(string.Empty, texts.Select(c => "nullif(\"" + c + "\"::text, ''), ")) + "itemId::text)";
            return Query("SELECT itemId AS \"DataValue\", " + text + " AS \"DataText\" FROM " + source.Table + " ORDER BY 2, 1");
        }

        #endregion

        #region aggregations

        /// <summary>
        /// the total of a field (fieldId) over the child items, on a surface (surfaceId), of an item
        /// </summary>
        public static decimal GetSurfaceAggregationSum(int surfaceId, int fieldId, int surfaceItemId, bool cache = false)
        {
            return Convert.ToDecimal(Scalar("SELECT coalesce(sum(surfaceFieldDataNumber(surfaceItemFieldData(c.item, @fieldId))), 0)"
                    + " FROM surfaceItemChildren(@itemId, @surfaceId) AS c(item)",
                new NpgsqlParameter("@surfaceId", surfaceId), new NpgsqlParameter("@fieldId", fieldId), new NpgsqlParameter("@itemId", surfaceItemId)));
        }

        /// <summary>
        /// the total of the item's values of the fields listed in fieldIds (field recIds separated by
        /// commas or semicolons)
        /// </summary>
        public static decimal GetSurfaceFieldAggregationSum(int surfaceItemId, string fieldIds, bool cache = false)
        {
            return FieldValues(surfaceItemId, fieldIds).Where(v => v.HasValue).Sum(v => v.Value);
        }

        /// <summary>
        /// the item's value of the first field listed in fieldIds less its values of the others
        /// </summary>
        public static decimal GetSurfaceFieldAggregationDiff(int surfaceItemId, string fieldIds, bool cache = false)
        {
            List<decimal?> values = FieldValues(surfaceItemId, fieldIds);
            if (values.Count == 0)
                return 0;
            return (values[0] ?? 0) - values.Skip(1).Where(v => v.HasValue).Sum(v => v.Value);
        }

        /// <summary>
        /// how many of the item's values of the listed fields are distinctions (distinctionMark or more)
        /// </summary>
        public static decimal GetSurfaceFieldAggregationDistinction(int surfaceItemId, string fieldIds, bool cache = false)
        {
            return FieldValues(surfaceItemId, fieldIds).Count(v => v.HasValue && v.Value >= distinctionMark);
        }

        /// <summary>
        /// how many of the item's values of the listed fields are passes (passMark or more)
        /// </summary>
        public static decimal GetSurfaceFieldAggregationPassed(int surfaceItemId, string fieldIds, bool cache = false)
        {
            return FieldValues(surfaceItemId, fieldIds).Count(v => v.HasValue && v.Value >= passMark);
        }

        /// <summary>
        /// how many of the item's values of the listed fields are fails (under passMark)
        /// </summary>
        public static decimal GetSurfaceFieldAggregationFailed(int surfaceItemId, string fieldIds, bool cache = false)
        {
            return FieldValues(surfaceItemId, fieldIds).Count(v => v.HasValue && v.Value < passMark);
        }

        /// <summary>
        /// the item's numeric values of the listed fields, in their order (null: no value stored)
        /// </summary>
        private static List<decimal?> FieldValues(int surfaceItemId, string fieldIds)
        {
            List<decimal?> values = new List<decimal?>();
            foreach (string id in (fieldIds ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int fieldId;
                if (!int.TryParse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out fieldId))
                    continue;
                object value = Scalar("SELECT surfaceFieldDataNumber(d) FROM surfaceItemFieldData(@itemId, @fieldId) d WHERE d.recId IS NOT NULL",
                    new NpgsqlParameter("@itemId", surfaceItemId), new NpgsqlParameter("@fieldId", fieldId));
                values.Add(value == null || value == DBNull.Value ? (decimal?)null : Convert.ToDecimal(value));
            }
            return values;
        }

        #endregion

        #region reading surface rows

        /// <summary>
        /// a table of surface rows: its name, its columns (lower case) and the select list that
        /// spells them as the fields
        /// </summary>
        private class SurfaceSource
        {
            public string Table;
            public HashSet<string> Columns;
            public string Select;
            public Type EntityType;

            /// <summary>
            /// gives the columns of rows read from a publ_ table the spelling of its entity's properties
            /// </summary>
            public DataTable Named(DataTable table)
            {
                if (EntityType != null)
                    NameColumns(table, EntityType);
                return table;
            }
        }

        /// <summary>
        /// the query table of a surface (created, with the columns of new fields, when needed)
        /// </summary>
        private static SurfaceSource QuerySource(int surfaceId)
        {
            DataTable table = Query("SELECT surfaceQueryTable(@surfaceId), surfaceQuerySelect(@surfaceId)", new NpgsqlParameter("@surfaceId", surfaceId));
            string name = table.Rows[0][0].ToString();
            return new SurfaceSource { Table = name, Columns = TableColumns(name), Select = table.Rows[0][1].ToString() };
        }

        /// <summary>
        /// the publ_ table of a published surface: publ_ + the surface's name
        /// </summary>
        private static SurfaceSource PublishedSource(int surfaceId)
        {
            string name = "publ_" + Convert.ToString(Scalar("SELECT name FROM pal_surface WHERE recId = @surfaceId", new NpgsqlParameter("@surfaceId", surfaceId)));
            Type entity = typeof(xData).Assembly.GetType("framework_business.o" + name.Substring(5), false, true);
            return new SurfaceSource { Table = name, Columns = TableColumns(name), Select = "*", EntityType = entity };
        }

        /// <summary>
        /// a surface's data: its publ_ table when it is published, else its query table
        /// </summary>
        private static SurfaceSource DataSource(int surfaceId)
        {
            object published = Scalar("SELECT isPublished FROM pal_surface WHERE recId = @surfaceId", new NpgsqlParameter("@surfaceId", surfaceId));
            return published is bool && (bool)published ? PublishedSource(surfaceId) : QuerySource(surfaceId);
        }

        /// <summary>
        /// the columns of a table (lower case)
        /// </summary>
        private static HashSet<string> TableColumns(string table)
        {
            DataTable columns = Query("SELECT attname FROM pg_attribute WHERE attrelid = to_regclass(@table) AND attnum > 0 AND NOT attisdropped",
                new NpgsqlParameter("@table", table.ToLowerInvariant()));
            return new HashSet<string>(columns.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        /// <summary>
        /// the query-table column of a field name, as the schema names it
        /// </summary>
        private static string QueryColumn(string fieldName)
        {
            string column = fieldName.ToLowerInvariant();
            return column.Length > maxIdentifierLength ? column.Substring(0, maxIdentifierLength) : column;
        }

        /// <summary>
        /// the WHERE of the search, user and filter of a grid
        /// </summary>
        private static string SurfaceWhere(SurfaceSource source, string search, int userId, string filter, NpgsqlCommand command)
        {
            StringBuilder where = new StringBuilder(" WHERE true");
            if (!string.IsNullOrWhiteSpace(search))
            {
                List<string> columns = source.Columns.Where(c => c != "itemid" && c != "recid").OrderBy(c => c).ToList();
                where.Append(columns.Count == 0 ? " AND false" : " AND (" + string.Join(" OR ", columns.Select(c => "\"" + c + "\"::text ILIKE @search")) + ")");
                command.Parameters.AddWithValue("@search", "%" + search.Trim() + "%");
            }
            if (userId != 0)
            {
                where.Append(" AND itemId IN (SELECT recId FROM pal_surfaceItem WHERE userLink = @userId)");
                command.Parameters.AddWithValue("@userId", userId);
            }
            if (!string.IsNullOrWhiteSpace(filter))
                where.Append(" AND (" + filter + ")");
            return where.ToString();
        }

        /// <summary>
        /// reads a page of surface rows (maxRecords under 0: all rows)
        /// </summary>
        private static DataTable ReadSurfaceRows(SurfaceSource source, string search, int userId, string filter, string orderBy, int startIndex, int maxRecords)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " + source.Select + " FROM " + source.Table
                    + SurfaceWhere(source, search, userId, filter, command)
                    + " ORDER BY " + (string.IsNullOrWhiteSpace(orderBy) ? "itemId" : orderBy)
                    + (maxRecords < 0 ? string.Empty : " OFFSET " + Math.Max(startIndex, 0) + " LIMIT " + maxRecords);
                return source.Named(Fill(command));
            }
        }

        /// <summary>
        /// counts surface rows
        /// </summary>
        private static int CountSurfaceRows(SurfaceSource source, string search, int userId, string filter)
        {
            using (NpgsqlConnection connection = OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT count(*) FROM " + source.Table + SurfaceWhere(source, search, userId, filter, command);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// reads the row of one item
        /// </summary>
        private static DataTable ReadItemRow(SurfaceSource source, int surfaceItemId)
        {
            return source.Named(Query("SELECT " + source.Select + " FROM " + source.Table + " WHERE itemId = @itemId", new NpgsqlParameter("@itemId", surfaceItemId)));
        }

        #endregion
    }
}
