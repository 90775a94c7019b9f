/*
 * Holds the ViewState-backed data for a surface form: grid totals and averages, grid options,
 * field tables and suburb lookups. It also has the postback handlers an editor uses to lay out,
 * add, edit and remove the form's fields. Each cached property returns its ViewState entry when
 * one is present. Otherwise it queries xData on every read and does not store the result; only the
 * setters write ViewState. The field handlers find their oSurfaceField by stripping a fixed prefix
 * from the clicked LinkButton's ID, then look the field up by surface recId and field name. After
 * a save or delete, the current surface context goes into an oSurfaceControlParcel in Session and
 * the page redirects to itself in form mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Reflection.Emit;
using System.Web.Script.Serialization;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    #region Properties

    /// <summary>
    /// With no ViewState entry, a fresh empty dictionary is returned and not stored. Anything added
    /// to it is lost unless it is assigned back through the setter.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get
        {
            if (ViewState["totalsDictionary"] == null) return new Dictionary<string, decimal>();
            else return (Dictionary<string, decimal>)ViewState["totalsDictionary"];
        }
        set
        {
            ViewState["totalsDictionary"] = value;
        }
    }

    /// <summary>
    /// Same caching rule as SurfaceGridTotals, under the ViewState key averagesDictionary.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridAverages
    {
        get
        {
            if (ViewState["averagesDictionary"] == null) return new Dictionary<string, decimal>();
            else return (Dictionary<string, decimal>)ViewState["averagesDictionary"];
        }
        set
        {
            ViewState["averagesDictionary"] = value;
        }
    }

    /// <summary>
    /// Gets/Sets the main grid options
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            // With nothing cached, the loop overwrites options for each matching
            // oSurfaceGridOptions record, so the last match wins. With no match, a default
            // instance comes back. Neither result is written to ViewState.
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions options = new oSurfaceGridOptions();
                foreach (oSurfaceGridOptions o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    options = o;
                return options;
            }
            else return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set
        {
            ViewState["mainGridOptions"] = value;
        }
    }

    /// <summary>
    /// Gets the current surface
    /// </summary>
    public ArrayList MainSurface
    {
        get
        {
            // Without a cached value, every read queries the oSurface records whose recId equals
            // SurfaceApp.recId, so SurfaceApp must be set before this is read.
            if (ViewState["mainSurface"] == null) return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false);
            else return (ArrayList)ViewState["mainSurface"];
        }
    }

    public DataTable MainFieldTable
    {
        get
        {
            // The criteria are comma-joined names and values that pair up by position. For surface
            // 12 the values are "12,1", so only active fields of that surface are returned,
            // ordered by sequence.
            if (ViewState["mainFieldTable"] == null) return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false);
            else return (DataTable)ViewState["mainFieldTable"];
        }
        set
        {
            ViewState["mainFieldTable"] = value;
        }
    }

    public DataTable ChildFieldTable
    {
        get
        {
            // Uses ParentSurfaceId rather than SurfaceApp.recId, so the uncached result is the
            // active fields of the parent surface, ordered by sequence.
            if (ViewState["childFieldTable"] == null) return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_", false);
            else return (DataTable)ViewState["childFieldTable"];
        }
        set
        {
            ViewState["childFieldTable"] = value;
        }
    }

    public DataTable SuburbTable
    {
        get
        {
            // First finds the active lookup categories named Suburbs, then loads the active
            // lookups of each one. Every category replaces dt, so only the last one's rows are
            // kept. With no category, an empty DataTable with no columns is returned.
            if (ViewState["suburbTable"] == null)
            {
                DataTable dt = new DataTable();
                foreach (oSurfaceLookupCategory cat in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                    dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", cat.recId.ToString() + ",1", "", "pal_", false);
                return dt;
            }
            else return (DataTable)ViewState["suburbTable"];
        }
    }

    public oUser User
    {
        // Reads go through handler.ReturnUser(), while writes go straight to Session["user"], the
        // same key the catch blocks pass to exception.HandleException.
        get { return handler.ReturnUser(); }
        set { Session["user"] = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Saves the field positions
    /// </summary>
    private void SaveFieldPositions()
    {
        // Walks only the direct children of pnlSurfaceForm, in page order, and numbers them with
        // three separate counters: tabs (IDs starting li_f), groups (IDs starting divf) and plain
        // fields. For the controls li_fMain, divfContact, Name, lblNote and Phone, this gives
        // Main=1, Contact=1, Name=1 and Phone=2. lblNote is skipped.
        try
        {
            if (this.SurfaceApp != null)
            {
                int surfaceId = this.SurfaceApp.recId;
                int tabSeq = 0, groupSeq = 0, fieldSeq = 0;
                ArrayList orderedFields = new ArrayList();
                foreach (Control c in pnlSurfaceForm.Controls)
                {
                    if (c.ID != null)
                    {
                        ArrayList dataParts = new ArrayList();
                        string title = string.Empty;
                        int seq = 0;
                        if (c.ID.StartsWith("li_f") == true)
                        {
                            tabSeq = tabSeq + 1;
                            // Replace strips the li_f text to get the stored field name; for
                            // example, li_fMain is looked up as Main.
                            title = c.ID.Replace("li_f", "");
                            seq = tabSeq;
                        }
                        else if (c.ID.StartsWith("divf") == true)
                        {
                            groupSeq = groupSeq + 1;
                            title = c.ID.Replace("divf", "");
                            seq = groupSeq;
                        }
                        else if (c.ID.StartsWith("val") != true && c.ID.StartsWith("lnk") != true && c.ID.StartsWith("up") != true && c.ID.StartsWith("req") != true && c.ID.StartsWith("pnl") != true && c.ID.StartsWith("lbl") != true)
                        {
                            // IDs with the helper prefixes val, lnk, up, req, pnl or lbl are not
                            // counted. Any other ID is used whole as the field name.
                            fieldSeq = fieldSeq + 1;
                            title = c.ID;
                            seq = fieldSeq;
                        }
                        // Controls with no matching record, or a surfaceId of 0, add nothing. The
                        // break means only the first record found per control gets the new
                        // sequence.
                        if (surfaceId > 0 && title != string.Empty)
                            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + title, "", "pal_", false))
                            {
                                f.sequence = seq;
                                orderedFields.Add(f);
                                break;
                            }
                    }
                }
                // All new sequences are written in one UpdateTypedCollection call. The success
                // message appears only when at least one field matched and the update returned
                // true.
                if (orderedFields.Count > 0 && xData.UpdateTypedCollection("recId", typeof(oSurfaceField), orderedFields, "pal_", false))
                {
                    pnlResult.Visible = true;
                    lblResult.Text = "Layout was saved successfully.";
                    // Refreshes the upSurface update panel so the result message shows after a
                    // partial postback.
                    upSurface.Update();
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged here and the redirect passes false, so the response is not ended
            // and the caller's own catch block does not run for them.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Events

    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            // SaveFieldPositions catches its own exceptions, so this block only sees failures from
            // outside that call.
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveField_Click(object sender, EventArgs e)
    {
        try
        {
            // The boolean from SaveControlData is ignored here: the editor is saved but no
            // redirect follows, unlike btnCloseField_Click.
            surfaceField.SaveControlData();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            // The context is rebuilt only when the save succeeds. Session["Inline"] gets the item
            // id, and the parcel carries the surface, item, parent ids and clone flag.
            if (surfaceField.SaveControlData() == true)
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                Session["Inline"] = this.SurfaceAppItemId;
                // Child surfaces also carry the ChildParent ids and store the app name in
                // Session["childAppName"]. Top-level surfaces leave those untouched.
                if (this.IsChildSurface == true)
                {
                    parcel.SurfaceApp = this.SurfaceApp;
                    parcel.SurfaceAppItem = this.SurfaceAppItem;
                    parcel.ParentSurfaceId = this.ParentSurfaceId;
                    parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                    parcel.IsChildSurface = this.IsChildSurface;
                    parcel.IsClone = this.IsClone;
                    Session["SurfaceControlParcel"] = parcel;
                    Session["childAppName"] = this.SurfaceApp.name;
                    // Everything after the first ? is dropped and mode=form is appended, so
                    // /page?id=5 becomes /page?mode=form. The redirect passes false, so the rest
                    // of the page lifecycle still runs.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
                else
                {
                    parcel.SurfaceApp = this.SurfaceApp;
                    parcel.SurfaceAppItem = this.SurfaceAppItem;
                    parcel.ParentSurfaceId = this.ParentSurfaceId;
                    parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    parcel.IsChildSurface = this.IsChildSurface;
                    parcel.IsClone = this.IsClone;
                    Session["SurfaceControlParcel"] = parcel;
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the picklist dialog by registering a startup script that runs the jQuery .modal() call
    /// on the element with id modLoookups once the response loads.
    /// </summary>
    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            // Show the modal form
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#" + "modLoookups" + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.SurfaceApp != null)
            {
                // The current surface is placed in Session["surface"] before
                // surfaceGrids1.ReloadControl is called. The field handlers below make the same
                // hand-off before reloading surfaceField.
                Session["surface"] = this.SurfaceApp;
                surfaceGrids1.ReloadControl();
                // Show the modal form
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridOptionsModal", "$('#" + "modGridOptions" + "').modal();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewField_Click(object sender, EventArgs e)
    {
        oSurface s = new oSurface();
        try
        {
            // Without a SurfaceApp, the user is sent to /home. Otherwise the editor is reloaded
            // with a blank oSurfaceField and true as its first argument. The dialog opened is the
            // one whose id is modField followed by the surface name.
            if (this.SurfaceApp != null)
            {
                Session["surface"] = this.SurfaceApp;
                surfaceField.ReloadControl(true, new oSurfaceField(), false);
                upSurfaceField.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#" + "modField" + this.SurfaceApp.name + "').modal();", true);
            }
            else Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        ArrayList fields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton) && this.SurfaceApp != null)
            {
                // The clicked link's ID minus lnkInAd names the parent field; for example,
                // lnkInAdAddress gives Address.
                var sourceTitle = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                int surfaceId = this.SurfaceApp.recId;
                field.surfaceId = surfaceId;
                if (surfaceId > 0 && sourceTitle != string.Empty)
                {
                    // When the parent field is found, the new field becomes a Textbox pointing at
                    // it through parentId. If no field is found, the new field keeps only
                    // surfaceId and the editor still opens.
                    foreach (oSurfaceField src in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + sourceTitle, "", "pal_", false))
                    {
                        field.surfaceFieldTypeId = (int)pNums.FieldType.Textbox;
                        field.parentId = src.recId;
                        break;
                    }

                    Session["surface"] = this.SurfaceApp;
                    surfaceField.ReloadControl(true, field, false);
                    upSurfaceField.Update();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#" + "modField" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        ArrayList fields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton) && this.SurfaceApp != null)
            {
                // The link ID minus lnkInEd names the field to edit.
                var sourceTitle = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                int surfaceId = this.SurfaceApp.recId;
                if (surfaceId > 0 && sourceTitle != string.Empty)
                {
                    foreach (oSurfaceField src in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + sourceTitle, "", "pal_", false))
                    {
                        // If no record matches, field stays an empty oSurfaceField and is still
                        // loaded with false as the first argument.
                        field = src;
                        break;
                    }
                    // Open the modal form control
                    Session["surface"] = this.SurfaceApp;
                    surfaceField.ReloadControl(false, field, false);
                    upSurfaceField.Update();
                    // The :first selector limits the .modal() call to the first element matching
                    // the modField id for this surface.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#" + "modField" + this.SurfaceApp.name + ":first').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        ArrayList fields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The link ID minus lnkInDel names the field to delete. Only the first matching
                // record is tried, because the loop breaks whether or not the delete succeeds.
                var sourceTitle = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                int surfaceId = this.SurfaceApp.recId;
                if (surfaceId > 0 && sourceTitle != string.Empty)
                    foreach (oSurfaceField src in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + sourceTitle, "", "pal_", false))
                    {
                        // The rebuild and redirect happen only when DeleteTyped returns true. A
                        // failed delete leaves the page as it is, with no message.
                        if (xData.DeleteTyped("recId", src.recId.ToString(), typeof(oSurfaceField), "pal_", false))
                        {
                            // BuildControl rebuilds the form for the surface. The same
                            // parcel-and-redirect sequence as btnCloseField_Click then reloads the
                            // page in form mode.
                            BuildControl(this.SurfaceApp);
                            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                            Session["Inline"] = this.SurfaceAppItemId;
                            if (this.IsChildSurface == true)
                            {
                                parcel.SurfaceApp = this.SurfaceApp;
                                parcel.SurfaceAppItem = this.SurfaceAppItem;
                                parcel.ParentSurfaceId = this.ParentSurfaceId;
                                parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                parcel.IsChildSurface = this.IsChildSurface;
                                parcel.IsClone = this.IsClone;
                                Session["SurfaceControlParcel"] = parcel;
                                Session["childAppName"] = this.SurfaceApp.name;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                            else
                            {
                                parcel.SurfaceApp = this.SurfaceApp;
                                parcel.SurfaceAppItem = this.SurfaceAppItem;
                                parcel.ParentSurfaceId = this.ParentSurfaceId;
                                parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                parcel.IsChildSurface = this.IsChildSurface;
                                parcel.IsClone = this.IsClone;
                                Session["SurfaceControlParcel"] = parcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            // Resets the field editor with a blank field and true as the third argument, then
            // toggles the modLoookups dialog so it closes.
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            // Hide the modal form
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModalHide", "$('#" + "modLoookups" + "').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            // Resets the field editor and also reloads surfaceLookups1 before toggling the
            // modLookupCategories dialog.
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            surfaceLookups1.ReloadControl();
            // Hide the modal form
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#" + "modLookupCategories" + "').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            // Errors here are logged under the source surfaceLookups rather than surface:.
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

}
