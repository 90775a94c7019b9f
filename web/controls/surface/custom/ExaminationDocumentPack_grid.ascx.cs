/*
 * Supplies the pack grid's typed application object and the handler for a compare column: when an
 * item is picked in the column's drop-down, its stored field values fill that column's labels,
 * with lookups and empty text resolved to readable values.
 */
using System;
using System.Reflection;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Members of the pack grid that the class uses and no piece of it holds.
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase {
    /// <summary>
    /// Gets the typed Application object of the class.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
    }

    /// <summary>
    /// Shows the values of the item picked in a compare column (ddlCompare_<column>__<surfaceId>[__<parent field>])
    /// in that column's labels, lblC_<column><field>[__<parent field>].
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e) {
        try {
            DropDownList ddlCompare = (DropDownList)sender;
            // The index is the single character after the first underscore, so "ddlCompare_2__15"
            // gives 2; a two-digit index would not be read in full.
            int indxCompare = Convert.ToInt32(ddlCompare.ID.Substring(ddlCompare.ID.IndexOf('_') + 1, 1));
            string fieldName = "";
            // Each "__" removes two characters, so a difference above 2 means a second "__" and
            // thus a parent field suffix; "ddlCompare_2__15__Paper" gives fieldName "Paper".
            if ((ddlCompare.ID.Length - ddlCompare.ID.Replace("__", "").Length) > 2)
                fieldName = ddlCompare.ID.Substring(ddlCompare.ID.LastIndexOf("__") + 2);

            // An empty selection leaves the labels as they are.
            if (ddlCompare.SelectedValue == string.Empty)
                return;

            foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId", ddlCompare.SelectedValue, "", "pal_", false)) {
                Label lblCompare = pnlSurfaceCompare.FindControl("lblC_" + indxCompare + fieldData.surfaceFieldName + (fieldName != "" ? "__" + fieldName : "")) as Label;
                if (lblCompare == null)
                    continue;

                // Precedence: a lookup's display text, then text, then, only when the text is
                // empty, the date, the decimal and finally the non-zero number.
                string value = fieldData.surfaceFieldValueChar;
                if (fieldData.surfaceFieldLookupID > 0)
                    foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", fieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                        value = lookup.display;
                else if (value == string.Empty && fieldData.surfaceFieldValueDate > DateTime.MinValue)
                    value = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                else if (value == string.Empty && fieldData.surfaceFieldValueDecimal != 0)
                    value = utils.returnFormattedDecimal(fieldData.surfaceFieldValueDecimal.ToString());
                else if (value == string.Empty && fieldData.surfaceFieldValueNum != 0)
                    value = fieldData.surfaceFieldValueNum.ToString();

                lblCompare.Text = value;
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
