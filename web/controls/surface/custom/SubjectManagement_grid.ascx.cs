using System;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// the members of the subject grid that no piece in src/ holds
/// </summary>
public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// the site's application (what the page compiler gives a control under this name)
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// the text a grid cell shows for a pick list value: the display of the lookup entry whose
    /// recId it is (a published surface's row keeps the entry's recId), else the value itself
    /// </summary>
    protected string LookupDisplay(object value)
    {
        int lookupId = 0;
        if (int.TryParse(Convert.ToString(value), out lookupId) && lookupId > 0)
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_"))
                return lookup.display;
        return Convert.ToString(value);
    }

    /// <summary>
    /// fills compare column groupId (the digit after "ddlCompare_") with the values of the item
    /// chosen in its dropdown: each label lblC_{column}{field} in pnlSurfaceCompare (with
    /// "__" + the parent part of the dropdown's ID when it has one) shows the item's value
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList tb = (DropDownList)sender;
            var groupId = System.Convert.ToInt32(tb.ID.Substring(tb.ID.IndexOf('_') + 1, 1));

            string surfaceItemPrimaryValueIndex = "";
            if (tb.ID.Length - tb.ID.Replace("__", "").Length > 2)
                surfaceItemPrimaryValueIndex = tb.ID.Substring(tb.ID.LastIndexOf("__") + 2);

            int itemId = 0;
            if (!int.TryParse(tb.SelectedValue, out itemId) || itemId <= 0)
                return;

            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
            {
                DataTable itemData = xData.GetSurfaceItemData(surfaceItem.surfaceId, surfaceItem.recId, false);
                if (itemData.Rows.Count == 0)
                    break;

                foreach (DataColumn column in itemData.Columns)
                {
                    string labelId = "lblC_" + groupId.ToString() + column.ColumnName + (surfaceItemPrimaryValueIndex != "" ? "__" + surfaceItemPrimaryValueIndex : "");
                    Label lblCompare = pnlSurfaceCompare.FindControl(labelId) as Label;
                    if (lblCompare != null)
                        lblCompare.Text = HttpUtility.HtmlEncode(itemData.Rows[0][column].ToString());
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
