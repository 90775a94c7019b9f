using System;
using System.Data;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    /// <summary>
    /// Each compare dropdown's ID holds its column position and the surface id
    /// ("ddlCompare_2__12"), so one handler serves every column: the selected item's grid values
    /// are shown in the column's literal (litCompare_ with the same ending). Only the single
    /// character after the first '_' is read, so positions run 0 to 9.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddl = (DropDownList)sender;
            int position = Convert.ToInt32(ddl.ID.Substring(ddl.ID.IndexOf('_') + 1, 1));
            Literal litCompare = pnlSurfaceCompare.FindControl(ddl.ID.Replace("ddlCompare_", "litCompare_")) as Literal;
            int selectedItemId = 0;
            // A placeholder or non-numeric selection returns here and leaves the literal's earlier
            // text in place. Column position 0 never shows a comparison.
            if (litCompare == null || position <= 0 || !int.TryParse(ddl.SelectedValue, out selectedItemId))
                return;

            // Only the first row of the selected item is shown; the columns are the surface's
            // active fields, in sequence, under their display names.
            StringBuilder sb = new StringBuilder();
            foreach (DataRow itemRow in xData.GetSurfaceItemData(SurfaceApp.recId, selectedItemId, false).Rows)
            {
                sb.AppendLine("<dl>");
                foreach (DataRow field in MainFieldTable.Rows)
                {
                    string fieldName = field["surfaceFieldName"].ToString();
                    if (!itemRow.Table.Columns.Contains(fieldName))
                        continue;
                    // Both the display name and the value are HTML-encoded because the literal
                    // writes its text as raw markup.
                    sb.AppendLine("<dt>" + HttpUtility.HtmlEncode(field["surfaceFieldDisplay"].ToString()) + "</dt><dd>" + HttpUtility.HtmlEncode(itemRow[fieldName].ToString()) + "</dd>");
                }
                sb.AppendLine("</dl>");
                break;
            }
            // With no item rows the literal is set to empty, which clears the previous comparison.
            litCompare.Text = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false keeps the response from ending at once, so no ThreadAbortException is
            // raised inside this catch.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The text a grid cell shows for a column of the row (empty when the row has no such column):
    /// a date shows its year; a pick list's lookup recId (the published table keeps it) shows the
    /// lookup's display and a subject's itemID the subject's name, as the view shows them (the query
    /// table already holds the display).
    /// </summary>
    protected string GridText(object dataItem, string column)
    {
        DataRowView row = dataItem as DataRowView;
        if (row == null || !row.DataView.Table.Columns.Contains(column) || row[column] == DBNull.Value)
            return string.Empty;

        if (row[column] is DateTime)
            return ((DateTime)row[column]).Year > 1901 ? ((DateTime)row[column]).Year.ToString() : string.Empty;

        string text = row[column].ToString();
        int recId = 0;
        // Zero, negative and non-numeric values are shown unchanged.
        if (!int.TryParse(text, out recId) || recId <= 0)
            return text;

        // A subject column whose itemID matches nothing falls through to the pick-list check and
        // then to the raw number.
        if (column.EndsWith("_SubjectName"))
            foreach (oSubjectManagement subject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubjectManagement), "itemID", recId.ToString(), "", "publ_", false))
                return subject.Subjects_SubjectDetails_SubjectName;

        foreach (DataRow field in MainFieldTable.Select("surfaceFieldName = '" + column + "' AND lookupCategory > 0"))
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", recId.ToString(), "", "pal_", false))
                return lookup.display;

        return text;
    }
}
