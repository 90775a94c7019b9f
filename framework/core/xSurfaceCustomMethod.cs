using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text;
using System.Web;
using framework_library;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// The reports the surfaces' buttons produce.
    /// </summary>
    public static class xSurfaceCustomMethod
    {
        /// <summary>
        /// The profile report of a surface item as an HTML document (the surfaces turn it into a
        /// PDF): the surface's title and, for each active field in sequence, its display name and
        /// the item's value. A published surface's values come from its typed publ_ table row
        /// (itemID), the others' from the item's field data (pal_surfaceFieldData), a lookup value
        /// shown by its display.
        /// </summary>
        public static string GenerateSBFProfileReport(int surfaceId, int surfaceItemId)
        {
            oSurface surface = new oSurface();
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                surface = s;
                break;
            }

            Dictionary<string, string> values = surface.isPublished && surface.name.Length > 0
                ? PublishedValues(surface.name, surfaceItemId)
                : FieldDataValues(surfaceId, surfaceItemId);

            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>").Append(HttpUtility.HtmlEncode(surface.surface)).Append("</title></head><body>");
            html.Append("<h1>").Append(HttpUtility.HtmlEncode(surface.surface)).Append("</h1>");
            html.Append("<p>Item ").Append(surfaceItemId).Append(", ").Append(utils.fixDate(DateTime.Now)).Append("</p>");
            html.Append("<table>");
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",1", "sequence", "pal_", false))
            {
                string value;
                if (!values.TryGetValue(field.surfaceFieldName.ToLower(), out value) || value.Length == 0) continue;
                string label = field.surfaceFieldDisplay.Length > 0 ? field.surfaceFieldDisplay : field.surfaceFieldName;
                html.Append("<tr><th>").Append(HttpUtility.HtmlEncode(label)).Append("</th><td>").Append(HttpUtility.HtmlEncode(value)).Append("</td></tr>");
            }
            html.Append("</table></body></html>");
            return html.ToString();
        }

        /// <summary>
        /// The item's stored field values by field name (lower case).
        /// </summary>
        private static Dictionary<string, string> FieldDataValues(int surfaceId, int surfaceItemId)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceId + "," + surfaceItemId, "", "pal_", false))
            {
                string value = string.Empty;
                if (data.surfaceFieldLookupID > 0)
                {
                    foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString(), "", "pal_", false))
                        value = lookup.display;
                }
                else if (!string.IsNullOrEmpty(data.surfaceFieldValueChar)) value = data.surfaceFieldValueChar;
                else if (data.surfaceFieldValueDate.Year > 1901) value = utils.formatDateToString(data.surfaceFieldValueDate);
                else if (data.surfaceFieldValueDecimal != 0) value = utils.returnFormattedDecimal(data.surfaceFieldValueDecimal.ToString());
                else if (data.surfaceFieldValueNum != 0) value = data.surfaceFieldValueNum.ToString();
                else if (data.surfaceFieldValueBool) value = "Yes";
                values[data.surfaceFieldName.ToLower()] = value;
            }
            return values;
        }

        /// <summary>
        /// The item's row of the published surface's typed table publ_{name}, by column name
        /// (lower case).
        /// </summary>
        private static Dictionary<string, string> PublishedValues(string surfaceName, int surfaceItemId)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            DataTable table = new DataTable();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("SELECT * FROM publ_" + surfaceName + " WHERE itemID = @itemId", connection))
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
            {
                command.Parameters.AddWithValue("itemId", surfaceItemId);
                adapter.Fill(table);
            }
            if (table.Rows.Count == 0) return values;
            foreach (DataColumn column in table.Columns)
            {
                object value = table.Rows[0][column];
                if (value == DBNull.Value) continue;
                if (value is DateTime) values[column.ColumnName.ToLower()] = ((DateTime)value).Year > 1901 ? utils.formatDateToString((DateTime)value) : string.Empty;
                else values[column.ColumnName.ToLower()] = Convert.ToString(value);
            }
            return values;
        }
    }
}
