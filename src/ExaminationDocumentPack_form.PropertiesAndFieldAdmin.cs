/*
 * Handles the designer side of a surface form: it saves the order of field controls, opens and
 * closes modal dialogs for field, picklist, category and grid editing, deletes fields, and exposes
 * ViewState-backed data lookups. Field records are located through xData by surface id plus field
 * name, with the "pal_" prefix. Actions that change the layout store a parcel in
 * Session["SurfaceControlParcel"] and redirect to the same page with mode=form so the next request
 * can rebuild from it. Errors go to exception.HandleException, and the user is then redirected to
 * /error.
 */
using framework_library;
using framework_business;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq.Expressions;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.CSharp;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Walks the top-level controls of pnlSurfaceForm in their rendered order and writes each
    /// matching field's position into its sequence. Nested controls are not visited. Each ID family
    /// has its own counter, so for controls li_fName, divfAddress, li_fPhone the sequences become
    /// Name=1, Phone=2 and Address=1.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            // With no SurfaceApp nothing is saved and no message is shown.
            if (SurfaceApp != null)
            {
                int sId = SurfaceApp.recId;
                ArrayList fields = new ArrayList();
                // Counters for "li_f" controls, "divf" controls and all other accepted controls
                // respectively.
                int cntF = 0, cntG = 0, cntL = 0;

                foreach (Control ctrl in pnlSurfaceForm.Controls)
                {
                    // Controls without an ID are skipped and advance no counter.
                    if (ctrl.ID != null)
                    {
                        string _recId = string.Empty;
                        int _seq = 0;

                        if (ctrl.ID.StartsWith("li_f"))
                        {
                            ++cntF;
                            _recId = ctrl.ID.Replace("li_f", "");
                            _seq = cntF;
                        }
                        else if (ctrl.ID.StartsWith("divf"))
                        {
                            ++cntG;
                            _recId = ctrl.ID.Replace("divf", "");
                            _seq = cntG;
                        }
                        else if (!ctrl.ID.StartsWith("val") && !ctrl.ID.StartsWith("lnk") && !ctrl.ID.StartsWith("up") && !ctrl.ID.StartsWith("req") && !ctrl.ID.StartsWith("pnl") && !ctrl.ID.StartsWith("lbl"))
                        {
                            ++cntL;
                            _recId = ctrl.ID;
                            _seq = cntL;
                        }

                        // Ignored controls leave _recId empty, so no lookup runs for them. When
                        // several records match, only the first gets the sequence, because of the
                        // break.
                        if (sId > 0 && _recId != string.Empty)
                        {
                            foreach (oSurfaceField s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sId.ToString() + "," + _recId, "", "pal_", false))
                            {
                                s.sequence = _seq;
                                fields.Add(s);
                                break;
                            }
                        }
                    }
                }

                // If no control matched a record, nothing is written and no message appears.
                if (fields.Count > 0)
                {
                    // All collected records are written in one call. The success message appears
                    // only when that call returns true; a false return is silent.
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), fields, "pal_", false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "Layout was saved successfully.";
                        // Refreshes the update panel so the message shows after a partial
                        // postback.
                        upSurface.Update();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Redirect with endResponse false does not abort the thread, so the remainder of the
            // page lifecycle still runs after this.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// SaveFieldPositions catches its own exceptions, so this handler only sees one that escapes
    /// that method's catch block.
    /// </summary>
    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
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
            // The save result is ignored here; compare btnCloseField_Click, which redirects only
            // on success.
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
            // Only a successful save leads to the parcel and redirect; on failure the page stays
            // as it is.
            if (surfaceField.SaveControlData())
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                // Keeps the current item id in session for the redirected request.
                Session["Inline"] = SurfaceAppItemId;

                // Child surfaces also carry both ChildParentSurface ids and the app name in
                // Session["childAppName"]. The non-child parcel omits these.
                if (IsChildSurface)
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;
                    Session["childAppName"] = SurfaceApp.name;

                    // Drops the whole query string and appends mode=form. For example,
                    // /page?id=5&mode=grid becomes /page?mode=form, and the parcel carries the
                    // state instead.
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                }
                else
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;

                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            // Queues client script that opens the #modLoookups dialog once the response is
            // rendered.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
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
            if (SurfaceApp != null)
            {
                // Puts the current surface into session, then reloads the grid-options control
                // before its dialog opens.
                Session["surface"] = SurfaceApp;
                surfaceGrids1.ReloadControl();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridOptionsModal", "$('#modGridOptions').modal();", true);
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
        try
        {
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                // This call passes true with a blank record, while lnkEditField_Click passes false
                // with the loaded record.
                surfaceField.ReloadControl(true, new oSurfaceField(), false);
                upSurfaceField.Update();
                // The dialog id is built from the surface name; a surface named Exam opens
                // #modFieldExam.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField" + SurfaceApp.name + "').modal();", true);
            }
            else
            {
                // Without a surface there is nothing to add a field to, so the user is sent home.
                Response.Redirect("/home", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField fld = new oSurfaceField();

        try
        {
            // Requires the exact LinkButton type; a subclass does not pass this check.
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp != null)
                {
                    // The parent field name is the button ID with "lnkInAd" removed, so
                    // lnkInAdAddress gives Address.
                    string _parentId = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                    int sId = SurfaceApp.recId;
                    fld.surfaceId = sId;

                    if (sId > 0 && _parentId != string.Empty)
                    {
                        foreach (oSurfaceField s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sId.ToString() + "," + _parentId, "", "pal_", false))
                        {
                            // When the parent is found, the new field gets type id 3 and points to
                            // the parent's recId. When it is not found, only surfaceId is set and
                            // the dialog still opens.
                            fld.surfaceFieldTypeId = 3;
                            fld.parentId = s.recId;
                            break;
                        }

                        Session["surface"] = SurfaceApp;
                        surfaceField.ReloadControl(true, fld, false);
                        upSurfaceField.Update();
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + "').modal();", true);
                    }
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
        oSurfaceField fld = new oSurfaceField();

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp != null)
                {
                    // The field name is the button ID with "lnkInEd" removed.
                    string _recId = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                    int sId = SurfaceApp.recId;

                    if (sId > 0 && _recId != string.Empty)
                    {
                        foreach (oSurfaceField s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sId.ToString() + "," + _recId, "", "pal_", false))
                        {
                            // Takes the first matching record. With no match, fld stays a blank
                            // new record and the dialog opens empty.
                            fld = s;
                            break;
                        }

                        Session["surface"] = SurfaceApp;
                        surfaceField.ReloadControl(false, fld, false);
                        upSurfaceField.Update();
                        // The ":first" selector opens only the first element whose id matches.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + ":first').modal();", true);
                    }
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
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The field name is the button ID with "lnkInDel" removed.
                string _recId = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                int sId = SurfaceApp.recId;

                if (sId > 0 && _recId != string.Empty)
                {
                    foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sId.ToString() + "," + _recId, "", "pal_", false))
                    {
                        // Deletes by recId. On success the form is rebuilt and the same
                        // parcel-and-redirect sequence as closing the field dialog runs; on
                        // failure nothing else happens.
                        if (xData.DeleteTyped("recId", f.recId.ToString(), typeof(oSurfaceField), "pal_", false))
                        {
                            BuildControl(SurfaceApp);

                            oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                            Session["Inline"] = SurfaceAppItemId;

                            if (IsChildSurface)
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = parcel;
                                Session["childAppName"] = SurfaceApp.name;

                                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                            }
                            else
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = parcel;


                                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                            }
                        }

                        // Stops after the first match whether or not the delete succeeded.
                        break;
                    }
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
            // Reloads the field control with a blank record and true as the third argument, then
            // toggles the picklist dialog. Toggle hides it if it is currently shown.
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModalHide", "$('#modLoookups').modal('toggle');", true);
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
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            // Also reloads the lookups control before the categories dialog is toggled.
            surfaceLookups1.ReloadControl();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLookupCategories').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            // Uses the "surfaceLookups" source tag rather than "surface:" used elsewhere in this
            // class.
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

    /// <summary>
    /// When no value is cached, the getter returns a new empty dictionary without storing it.
    /// Changes to that instance are therefore kept only after it is assigned back through the
    /// setter.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get { return ViewState["totalsDictionary"] == null ? new Dictionary<string, decimal>() : (Dictionary<string, decimal>)ViewState["totalsDictionary"]; }
        set { ViewState["totalsDictionary"] = value; }
    }

    public Dictionary<string, decimal> SurfaceGridAverages
    {
        // Behaves like SurfaceGridTotals but under the "averagesDictionary" key.
        get { return ViewState["averagesDictionary"] == null ? new Dictionary<string, decimal>() : (Dictionary<string, decimal>)ViewState["averagesDictionary"]; }
        set { ViewState["averagesDictionary"] = value; }
    }

    public oSurfaceGridOptions MainGridOptions
    {
        // When not cached, queries grid options by surfaceId and keeps the last match, since the
        // loop overwrites f each time. With no match it returns a default object. The result is
        // not written to ViewState.
        get { if (ViewState["mainGridOptions"] == null) { oSurfaceGridOptions f = new oSurfaceGridOptions(); foreach (oSurfaceGridOptions ff in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false)) { f = ff; } return f; } else { return (oSurfaceGridOptions)ViewState["mainGridOptions"]; } }
        set { ViewState["mainGridOptions"] = value; }
    }

    public ArrayList MainSurface
    {
        // There is no setter, and the getter does not cache, so each read without a ViewState
        // value queries the surface by recId again.
        get { return ViewState["mainSurface"] == null ? xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false) : (ArrayList)ViewState["mainSurface"]; }
    }

    public DataTable MainFieldTable
    {
        // When not cached, loads the active fields of the current surface ordered by sequence. The
        // criteria values pair up with the names, e.g. "12,1" means surfaceId 12 and isActive 1.
        get { return ViewState["mainFieldTable"] == null ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false) : (DataTable)ViewState["mainFieldTable"]; }
        set { ViewState["mainFieldTable"] = value; }
    }

    public DataTable ChildFieldTable
    {
        // Same query as MainFieldTable, but keyed by ParentSurfaceId instead of the current
        // surface.
        get { return ViewState["childFieldTable"] == null ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_", false) : (DataTable)ViewState["childFieldTable"]; }
        set { ViewState["childFieldTable"] = value; }
    }

    public DataTable SuburbTable
    {
        get
        {
            // Finds the active lookup category named "Suburbs" and loads its active lookups. If
            // several categories match, the last one wins; if none match, an empty DataTable with
            // no columns is returned. The result is not cached.
            if (ViewState["suburbTable"] == null)
            {
                DataTable dt = new DataTable();

                foreach (oSurfaceLookupCategory c in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                {
                    dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", c.recId.ToString() + ",1", "", "pal_", false);
                }

                return dt;
            }

            return (DataTable)ViewState["suburbTable"];
        }
    }

    public oUser User
    {
        // The getter reads through handler.ReturnUser, while the setter writes straight to
        // Session["user"].
        get { return handler.ReturnUser(); }
        set { Session["user"] = value; }
    }
}
