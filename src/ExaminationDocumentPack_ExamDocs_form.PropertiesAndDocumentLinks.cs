/*
 * Exam document pack form: ViewState-backed properties that fall back to xData queries when
 * nothing is stored, plus click handlers for lookups, linked document views and adding a document.
 * The three link handlers all call ProcessDocAppDisplay, which copies the current surface context
 * into a parcel in Session and redirects to this page in form mode. btnAddExamDoc_Click saves a
 * new item on surface 3038, then its two field values, refreshes the query table and rebinds the
 * child grid before closing the modal. The event handlers catch exceptions, log them through
 * exception.HandleException and redirect to /error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using framework_library;
using framework_business;
using System.Data.SqlClient;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region event methods

    /// <summary>
    /// Reloads surfaceField with a fresh oSurfaceField and refreshes surfaceLookups1 on the server,
    /// then registers script that toggles #modLookupCategories shut in the browser.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            //Close Admin Picklist
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            surfaceLookups1.ReloadControl();
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myPicklistModal", "$('#modLookupCategories').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Response.Redirect does not end the response, so the rest of the
            // page lifecycle still runs after the redirect is queued.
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
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region properties

    /// <summary>
    /// With nothing in ViewState the getter returns a new empty dictionary without storing it, so
    /// changes to that dictionary are lost unless it is assigned back through the setter.
    /// </summary>
    public Dictionary<String, Decimal> SurfaceGridTotals
    {
        get
        {
            if (ViewState["totalsDictionary"] == null) { return (new Dictionary<String, Decimal>()); } 
            else { return ((Dictionary<String, Decimal>)ViewState["totalsDictionary"]); }
        }
        set { ViewState["totalsDictionary"] = value; }
    }

    /// <summary>
    /// Same rules as SurfaceGridTotals, under the averagesDictionary key.
    /// </summary>
    public Dictionary<String, Decimal> SurfaceGridAverages
    {
        get
        {
            if (ViewState["averagesDictionary"] == null) { return (new Dictionary<String, Decimal>()); } 
            else { return ((Dictionary<String, Decimal>)ViewState["averagesDictionary"]); }
        }
        set { ViewState["averagesDictionary"] = value; }
    }

    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            // The loaded options are not written back to ViewState, so every read repeats the
            // query until the setter is used.
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions mainGridOptions = new oSurfaceGridOptions();

                // The loop keeps the last matching record; with no match a blank
                // oSurfaceGridOptions is returned.
                foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    mainGridOptions = gridOptions;

                return mainGridOptions;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set { ViewState["mainGridOptions"] = value; }
    }

    /// <summary>
    /// There is no setter, so when ViewState holds nothing the oSurface rows matching
    /// SurfaceApp.recId are queried again on every read.
    /// </summary>
    public ArrayList MainSurface
    {
        get
        {
            if (ViewState["mainSurface"] == null)
                return (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false));
            else
                return (ArrayList)ViewState["mainSurface"];
        }
    }

    public DataTable MainFieldTable
    {
        get
        {
            // Field names and values are comma-joined in matching order: "surfaceId,isActive" with
            // "12,1" selects active fields of surface 12, ordered by sequence.
            if (ViewState["mainFieldTable"] == null)
                return (xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false));
            else
                return (DataTable)ViewState["mainFieldTable"];
        }
        set { ViewState["mainFieldTable"] = value; }
    }

    public DataTable ChildFieldTable
    {
        get
        {
            // Same query as MainFieldTable but keyed on ParentSurfaceId.
            if (ViewState["childFieldTable"] == null)
                return (xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_", false));
            else
                return (DataTable)ViewState["childFieldTable"];
        }
        set { ViewState["childFieldTable"] = value; }
    }

    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable suburbDT = new DataTable();

                // Finds active lookup categories named Suburbs, then loads the active lookups of
                // each; if several categories match, the last one's table is returned, and if none
                // match an empty DataTable is.
                foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory),
                    "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                
                    suburbDT = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup),
                        "categoryId,isActive", category.recId.ToString() + ",1", "", "pal_", false);

                return suburbDT;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }

    /// <summary>
    /// The setter writes Session["user"], the key the error handlers pass to HandleException, while
    /// the getter goes through handler.ReturnUser.
    /// </summary>
    public oUser User
    {
        get { return handler.ReturnUser(); }
        set { Session["user"] = value; }
    }

    /// <summary>
    /// Opens a linked document view for the current pack item; path is appended to the app name to
    /// form the child app name.
    /// </summary>
    private void ProcessDocAppDisplay(string path)
    {
        int appItemId = SurfaceAppItem.recId;

        // With no saved item (recId 0 or less) nothing happens and the click is just a postback.
        if (appItemId > 0)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", appItemId.ToString(), "", "pal_", false))
            {
                this.SurfaceAppItem = item;
                this.SurfaceAppItemId = item.recId;
                // Cleared before the parcel is built, so the SurfaceApp placed in the parcel
                // carries isWizzard set to false.
                this.ActiveTabPanel = string.Empty;
                this.SurfaceApp.isWizzard = false;

                oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                parcel.SurfaceApp = this.SurfaceApp;
                parcel.SurfaceAppItem = item;
                parcel.ParentSurfaceId = this.ParentSurfaceId;
                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;
                parcel.IsClone = IsClone;

                // The parcel in Session carries the surface context across the redirect, since
                // ViewState does not survive a new GET request.
                Session["SurfaceControlParcel"] = parcel;

                // An app named "ExamPack" with path "_ExamDocs" gives "ExamPack_ExamDocs"; pdView
                // is set to the same value.
                Session["childAppName"] = SurfaceApp.name + path;
                Session["pdView"] = Session["childAppName"];

                // Drops any query string and adds mode=form, so "/app?x=1" becomes
                // "/app?mode=form".
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=" + ("form"), false);
            }
        }
    }

    /// <summary>
    /// The three link handlers differ only in the suffix they pass.
    /// </summary>
    protected void lnkExamDocuments_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_ExamDocs");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkInternalModeration_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_InternalMod");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkExternalModeration_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_ExternalMod");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Clears the document name box and refreshes the upExamDoc update panel so the modal opens
    /// empty, then registers script to open #modAddExamDoc.
    /// </summary>
    private void OpenExamDocumentModal()
    {
        ExaminationDocuments_ExaminationDocumentDetails_DocumentName.Text = "";
        upExamDoc.Update();

        ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "OpenExamDocModal", "$('#modAddExamDoc').modal();", true);
    }

    protected void btnAddExamDoc_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceItem newItem = new oSurfaceItem();

            // Surface 3038 is repeated in both field rows and the grid rebind below; all of them
            // must match for the new document to appear.
            newItem.surfaceId = 3038;
            newItem.dateCreated = DateTime.Now;
            newItem.createdBy = handler.ReturnUser().recId;
            newItem.isActive = true;
            // The id returned by SaveTyped becomes recId; the field rows below are saved only when
            // it is positive.
            newItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), newItem, "pal_", false);

            if (newItem.recId > 0)
            {
                // Field 42 - Document Name
                oSurfaceFieldData documentNameData = new oSurfaceFieldData();
                documentNameData.surfaceFieldID = 42;
                documentNameData.surfaceId = 3038;
                documentNameData.surfaceItemId = newItem.recId;
                // The typed name is stored as a character value.
                documentNameData.surfaceFieldValueChar = ExaminationDocuments_ExaminationDocumentDetails_DocumentName.Text; 
                documentNameData.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), documentNameData , "pal_", false);

                // Field 45 - Exam Pack Item
                oSurfaceFieldData examPackItemData = new oSurfaceFieldData();
                examPackItemData.surfaceFieldID = 45;
                examPackItemData.surfaceId = 3038;
                examPackItemData.surfaceItemId = newItem.recId;
                // Stores the current pack item's id as a numeric value, linking the new document
                // to this pack.
                examPackItemData.surfaceFieldValueNum = SurfaceAppItem.recId; 
                examPackItemData.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), examPackItemData, "pal_", false);

                // Called after both field rows are saved, so they exist by the time the item is
                // written to the query table.
                xData.SaveSurfaceItemToQueryTable(newItem.surfaceId, newItem.recId, false, false);

                // The break means at most the first matching surface is bound.
                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", "3038", "", "pal_", false))
                {
                    BindChildGrid(surface);
                    break;
                }

                // The modal closes only on a successful save; if the item id is not positive it
                // stays open and no message is shown.
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "CloseExamDocModal", "$('#modAddExamDoc').modal('toggle');", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Exam Doc Pack:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
