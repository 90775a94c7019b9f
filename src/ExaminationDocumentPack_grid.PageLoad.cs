/*
 * Drives the grid view of a surface: the first page load works out which surface and item to show,
 * then either redirects to form or view mode or binds the paged, filtered grid, while the event
 * handlers rebind, page, create items and run per-row button actions. Context passes between
 * requests through Session["SurfaceControlParcel"]: each redirect stores a parcel with the
 * surface, the item, the parent ids and the child and clone flags, and the next first load copies
 * them back into this control's properties and disposes the key. Every redirect other than to
 * /error strips the query string and adds only mode=view or mode=form, so the parcel is the only
 * carrier of ids across that hop. Page_Load and several handlers log failures through
 * exception.HandleException and then send the user to /error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.IO;
using System.Reflection;

using System.Data.SqlClient;


using Telerik.Web.UI;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase {
    /// <summary>
    /// Does its work only when SurfaceApp is already set; the large non-postback block runs once
    /// per fresh request, while the edit-type default at the end also runs on postbacks.
    /// Response.Redirect is called with false, which does not end the request, so a branch that
    /// must stop returns right after redirecting, and a branch without a return keeps running the
    /// later steps.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
        try {
            // Fetched up front because the New-button visibility rule and the default-to-form
            // lookup below both test its userType and recId.
            oUser user = handler.ReturnUser();
            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
            if (SurfaceApp != null) {
                if (!Page.IsPostBack) {
                    // A parcel left by an earlier redirect takes precedence over the query string:
                    // its values are copied into this control's properties and the key is
                    // disposed, so only one load consumes it.
                    if (utils.verifySession("SurfaceControlParcel")) {
                        parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];

                        SurfaceApp = parcel.SurfaceApp;
                        SurfaceAppItem = parcel.SurfaceAppItem;
                        // SurfaceAppItemId is read through the parcel's item, so a parcel with a
                        // null SurfaceAppItem throws here and ends in the catch block.
                        SurfaceAppItemId = parcel.SurfaceAppItem.recId;
                        ParentSurfaceItemId = parcel.ParentSurfaceItemId;
                        ParentSurfaceId = parcel.ParentSurfaceId;
                        ChildParentSurfaceId = parcel.ChildParentSurfaceId;
                        ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;
                        IsChildSurface = parcel.IsChildSurface;
                        IsSubChildSurface = parcel.IsSubChildSurface;
                        IsClone = parcel.IsClone;

                        utils.disposeSession("SurfaceControlParcel");
                    } else {
                        // Without a parcel the query string decides: i is required, and c and v
                        // together select the child-surface route; with i alone the else branch
                        // further down opens item i or a blank form.
                        if (Request.QueryString["i"] != null && Request.QueryString["i"] != string.Empty) {
                            if (Request.QueryString["c"] != null && Request.QueryString["c"] != string.Empty && Request.QueryString["v"] != null && Request.QueryString["v"] != string.Empty) {
                                int surfaceId = 0;
                                // TryParse leaves 0 for text that is not a number, and 0 fails the
                                // > 0 tests below, so a bad i or c skips the lookups instead of
                                // throwing.
                                int.TryParse(Request.QueryString["i"], out surfaceId);
                                int childSurfaceId = 0;
                                int.TryParse(Request.QueryString["c"], out childSurfaceId);
                                bool viewMode = false;
                                // Only the exact text "1" turns on view mode; "0", "true" or any
                                // other value leaves it false.
                                if (Request.QueryString["v"]=="1") { viewMode = true; }

                                if (surfaceId > 0) {
                                    oSurfaceItem surface = new oSurfaceItem();
                                    // The lookup returns a list and the loop keeps the last match;
                                    // when i matches nothing, surface stays a new oSurfaceItem
                                    // whose default ids then go into the parcel as the parent ids.
                                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceId.ToString(), "", "pal_", false)) {
                                        surface = surfaceItem;
                                    }

                                    // c names a surface item; its surfaceId loads the child
                                    // surface definition, and the parcel opens that stored item
                                    // with IsView following the v flag.
                                    if (childSurfaceId > 0) {
                                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childSurfaceId.ToString(), "", "pal_", false)) {
                                            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false)) {
                                                // The child's view control is generated only when
                                                // its _view.ascx file is not already under
                                                // surfacePath, so an existing file is reused as it
                                                // is.
                                                if (!File.Exists(Server.MapPath(surfacePath + childSurface.name + "_view.ascx"))) {
                                                    BuildControl(childSurface);
                                                }
                                                oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
                                                controlParcel.SurfaceApp = childSurface;
                                                controlParcel.SurfaceAppItem = surfaceItem;
                                                controlParcel.IsView = viewMode;

                                                int childItemId = 0;
                                                // Optional t names an intermediate parent item; when
                                                // it parses to a positive id the parcel records that
                                                // item as the child's parent and sets
                                                // IsSubChildSurface, otherwise the child hangs
                                                // directly off item i.
                                                if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty) { int.TryParse(Request.QueryString["t"], out childItemId); }
                                                if (childItemId > 0) {
                                                    // If t matches no item the loop body never runs and
                                                    // the parcel keeps its default parent fields, unlike
                                                    // the branch for a missing t, which sets them
                                                    // explicitly.
                                                    foreach (oSurfaceItem ocParentSurfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childItemId.ToString(), "", "pal_", false)) {
                                                        controlParcel.ParentSurfaceId = surface.surfaceId;
                                                        controlParcel.ParentSurfaceItemId = surface.recId;
                                                        controlParcel.ChildParentSurfaceId = ocParentSurfaceItem.surfaceId;
                                                        controlParcel.ChildParentSurfaceItemId = ocParentSurfaceItem.recId;
                                                        controlParcel.IsChildSurface = true;
                                                        controlParcel.IsSubChildSurface = true;
                                                        controlParcel.IsClone = false;
                                                    }
                                                } else {
                                                    controlParcel.ParentSurfaceId = surface.surfaceId;
                                                    controlParcel.ParentSurfaceItemId = surface.recId;
                                                    controlParcel.ChildParentSurfaceId = 0;
                                                    controlParcel.ChildParentSurfaceItemId = 0;
                                                    controlParcel.IsChildSurface = true;
                                                    controlParcel.IsSubChildSurface = false;
                                                    controlParcel.IsClone = false;
                                                }

                                                Session["SurfaceControlParcel"] = controlParcel;
                                                Session["childAppName"] = childSurface.name;

                                                // Split('?')[0] drops the whole query string, so for
                                                // example …/grid?i=5&c=7&v=1 becomes
                                                // …/grid?mode=view, and from here on the ids travel
                                                // only in the session parcel.
                                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                                // The return is needed because Redirect with false
                                                // lets Page_Load continue; without it the grid setup
                                                // below would run and could store a different parcel
                                                // in the session.
                                                return;
                                            }
                                        }
                                    } else {
                                        // This route is taken when c is present but does not parse
                                        // to a positive id, for example c=0; s then names a
                                        // surface whose blank item opens in form mode.
                                        if (Request.QueryString["s"] != null && Request.QueryString["s"] != string.Empty) {
                                            int appid = 0;
                                            int.TryParse(Request.QueryString["s"], out appid);
                                            if (appid > 0) {
                                                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", appid.ToString(), "", "pal_", false)) { 
                                                    // A blank item with recId 0 and the child surface's
                                                    // recId, the same shape btnNew_Click builds for the
                                                    // current surface.
                                                    oSurfaceItem childSItem = new oSurfaceItem();
                                                    childSItem.recId = 0;
                                                    childSItem.surfaceId = childSurface.recId;

                                                    oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
                                                    controlParcel.SurfaceApp = childSurface;
                                                    controlParcel.SurfaceAppItem = childSItem;
                                                    controlParcel.IsView = viewMode;

                                                    int childItemId = 0;
                                                    // Parent fields follow the same t rule as the view
                                                    // route above, with item i as the top-level parent.
                                                    if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty) { int.TryParse(Request.QueryString["t"], out childItemId); }
                                                    if (childItemId > 0) {
                                                        foreach (oSurfaceItem ocParentSurfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childItemId.ToString(), "", "pal_", false)) {
                                                            controlParcel.ParentSurfaceId = surface.surfaceId;
                                                            controlParcel.ParentSurfaceItemId = surface.recId;
                                                            controlParcel.ChildParentSurfaceId = ocParentSurfaceItem.surfaceId;
                                                            controlParcel.ChildParentSurfaceItemId = ocParentSurfaceItem.recId;
                                                            controlParcel.IsChildSurface = true;
                                                            controlParcel.IsSubChildSurface = true;
                                                            controlParcel.IsClone = false;
                                                        }
                                                    } else {
                                                        controlParcel.ParentSurfaceId = surface.surfaceId;
                                                        controlParcel.ParentSurfaceItemId = surface.recId;
                                                        controlParcel.ChildParentSurfaceId = 0;
                                                        controlParcel.ChildParentSurfaceItemId = 0;
                                                        controlParcel.IsChildSurface = true;
                                                        controlParcel.IsSubChildSurface = false;
                                                        controlParcel.IsClone = false;
                                                    }

                                                    Session["SurfaceControlParcel"] = controlParcel;
                                                    Session["childAppName"] = childSurface.name;

                                                    // This route redirects to mode=form, while the c
                                                    // route above goes to mode=view.
                                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            } else {
                                // Reached when i is set but c or v is missing or empty; i is then
                                // read as the item to open on the current SurfaceApp instead of as
                                // a parent.
                                int formSurfId = 0;
                                int.TryParse(Request.QueryString["i"], out formSurfId);

                                if (formSurfId > 0) {
                                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", formSurfId.ToString(), "", "pal_", false)) {
                                        this.SurfaceAppItem = surfaceItem;
                                        this.SurfaceAppItemId = surfaceItem.recId;
                                        // isWizzard is cleared on the same SurfaceApp instance
                                        // that goes into the parcel below, and ActiveTabPanel is
                                        // reset on this control before redirecting.
                                        this.ActiveTabPanel = string.Empty;
                                        SurfaceApp.isWizzard = false;

                                        oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
                                        controlParcel.SurfaceApp = SurfaceApp;
                                        controlParcel.SurfaceAppItem = SurfaceAppItem;
                                        controlParcel.ParentSurfaceId = ParentSurfaceId;
                                        controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                        controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                        controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                        controlParcel.IsChildSurface = IsChildSurface;
                                        controlParcel.IsSubChildSurface = IsSubChildSurface;
                                        controlParcel.IsClone = IsClone;

                                        Session["SurfaceControlParcel"] = controlParcel;

                                        // Only the first match is used, because the return inside
                                        // the loop ends Page_Load after redirecting to view mode.
                                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                        return;
                                    }
                                } else {
                                    // When i is not a positive number, for example i=0 or i=abc, a
                                    // blank item of the current surface opens in form mode,
                                    // keeping the current parent, child and clone context.
                                    oSurfaceItem csurfaceItem = new oSurfaceItem();
                                    csurfaceItem.recId = 0;
                                    csurfaceItem.surfaceId = SurfaceApp.recId;

                                    oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
                                    controlParcel.SurfaceApp = SurfaceApp;
                                    controlParcel.SurfaceAppItem = csurfaceItem;
                                    controlParcel.ParentSurfaceId = ParentSurfaceId;
                                    controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                    controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                    controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                    controlParcel.IsChildSurface = IsChildSurface;
                                    controlParcel.IsSubChildSurface = IsSubChildSurface;
                                    controlParcel.IsClone = IsClone;

                                    Session["SurfaceControlParcel"] = controlParcel;

                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    return;
                                }
                            }
                        }
                    }

                    // From here the first load sets up list mode; the selection is cleared so the
                    // steps below can tell whether a session item was found.
                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true;
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;
                    ActiveTabPanel = string.Empty;

                    // page starts at 0 and count at 50 rows unless MainGridOptions.pagingCount is
                    // positive. The dropdown moves to that size only if it has a matching option,
                    // so pagingCount 25 with no "25" entry binds 25 rows while the dropdown keeps
                    // its default, which the paging handlers later read.
                    int page = 0;
                    int count = 50;
                    if (MainGridOptions.pagingCount > 0) {
                        count = MainGridOptions.pagingCount;
                        if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString())  != null) {
                            ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
                        } 
                    }

                    // Non-candidates qualify by their own userType, candidates only by
                    // mimicUserType. Example: with addAccessType 3, a candidate whose
                    // mimicUserType is 1 does not see New, and one whose mimicUserType is 3 does.
                    btnNew.Visible = (user.userType >= MainGridOptions.addAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >=  MainGridOptions.addAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE) ? true : false;

                    // Filters are built in base form first; for setup STUD-1 on the Profiles
                    // surface the preset filters are applied and the filters are rebuilt with
                    // true, all before BindSurfaceGrid below. lnkRemoveFilterSurfaceGrid_Click
                    // repeats this sequence.
                    BindSurfaceGridColumnFilters(false);
                   
                    oSetup appSetup = handler.ReturnSetup(false);

                    //Preselect Profiles Filters
                    if (appSetup.code == "STUD-1" && SurfaceApp.name == "Profiles") {
                        STUD1_PreSelectProfilesFilter();
                        //Redo the base tempalte query filter
                        BindSurfaceGridColumnFilters(true);
                    }

                    BindSurfaceGrid(page, count);

                    oSurface currentSurface = SurfaceApp;
                    oSurfaceControlParcel childSurfaceParcel = new oSurfaceControlParcel();
                    // Becomes true when a session surfaceItemId resolves to an item; that item
                    // then opens in view mode even when RowLimit is not 1.
                    bool prionorityToItem = false;

                    // surfaceItemId is consumed once: the first matching item becomes the
                    // selection, and the key is disposed whether or not a match was found.
                    if (utils.verifySession("surfaceItemId")) {
                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString(), "", "pal_", false)) {
                            SurfaceAppItem = surfaceItem;
                            SurfaceAppItemId = surfaceItem.recId;

                            prionorityToItem = true;

                            break;
                        }
                        utils.disposeSession("surfaceItemId");
                    }

                    // Surfaces flagged isDefaultToForm open a form for every user except a type 1
                    // user who has an active, undeleted item linked to them, who is shown the grid
                    // here instead.
                    if (currentSurface.isDefaultToForm) {
                        oSurfaceItem defaultItem = new oSurfaceItem();
                        defaultItem.surfaceId = currentSurface.recId;

                        bool userNotSuper = false;

                        if (user.userType == 1) {
                            // Criteria names and values are comma lists matched by position:
                            // surfaceId, isActive = 1, isDeleted = 0 and userLink = this user's
                            // recId, newest first.
                            if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,isDeleted,userLink", currentSurface.recId.ToString() + ",1,0," + user.recId, "dateCreated Desc", "pal_", false).Count > 0) { 
                                TogglePanels("pnlSurfaceGrid");

                                userNotSuper = true;
                            }
                            else {
                                // With no active undeleted item, New is hidden and the newest
                                // active item linked to the user is opened; this query has no
                                // isDeleted filter, and when nothing matches, defaultItem stays
                                // the new item that carries only surfaceId.
                                btnNew.Visible = false;

                                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", currentSurface.recId.ToString() + ",1," + user.recId, "dateCreated Desc", "pal_", false)) { 
                                    SurfaceAppItem = surfaceItem;
                                    SurfaceAppItemId = surfaceItem.recId;
                                    defaultItem = surfaceItem;

                                    break;
                                }

                                childSurfaceParcel.SurfaceApp = SurfaceApp;
                                childSurfaceParcel.SurfaceAppItem = defaultItem;
                                childSurfaceParcel.ParentSurfaceId = ParentSurfaceId;
                                childSurfaceParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                childSurfaceParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                childSurfaceParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                childSurfaceParcel.IsChildSurface = IsChildSurface;
                                childSurfaceParcel.IsSubChildSurface = IsSubChildSurface;
                                childSurfaceParcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = childSurfaceParcel;

                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }

                        // Reached by every user other than type 1, and also by type 1 when the
                        // branch above has already redirected; the parcel carries defaultItem,
                        // which outside that branch holds only the surface id.
                        if (!userNotSuper) {
                            childSurfaceParcel.SurfaceApp = SurfaceApp;
                            childSurfaceParcel.SurfaceAppItem = defaultItem;
                            childSurfaceParcel.ParentSurfaceId = ParentSurfaceId;
                            childSurfaceParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            childSurfaceParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            childSurfaceParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            childSurfaceParcel.IsChildSurface = IsChildSurface;
                            childSurfaceParcel.IsSubChildSurface = IsSubChildSurface;
                            childSurfaceParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = childSurfaceParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        }
                    } else {
                        // Comparable surfaces show the compare panel with its dropdowns and a link
                        // back to the grid instead of the list.
                        if (currentSurface.isComparable) {
                            BindCompareDropdowns(currentSurface, "");

                            lnkGridView.Visible = true;

                            TogglePanels("pnlSurfaceCompare");
                        } else {
                            // SurfaceAppItem was nulled above and only the surfaceItemId lookup
                            // sets it again on this path, so RowLimit 1 on its own still shows the
                            // grid; with an item the load goes straight to view mode.
                            if ((this.RowLimit == 1 || prionorityToItem) && SurfaceAppItem != null) {
                                childSurfaceParcel.SurfaceApp = SurfaceApp;
                                childSurfaceParcel.SurfaceAppItem = SurfaceAppItem;
                                childSurfaceParcel.ParentSurfaceId = ParentSurfaceId;
                                childSurfaceParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                childSurfaceParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                childSurfaceParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                childSurfaceParcel.IsChildSurface = IsChildSurface;
                                childSurfaceParcel.IsSubChildSurface = IsSubChildSurface;
                                childSurfaceParcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = childSurfaceParcel;

                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                            } else {
                                TogglePanels("pnlSurfaceGrid");
                            }
                        }
                    }

                    // referItem is checked last and its redirect has no return, so when it
                    // resolves it replaces whatever parcel an earlier branch stored and sends the
                    // user to form mode. The key is disposed before the lookup, and int.Parse
                    // throws on a non-numeric value, which lands in the catch block.
                    if (utils.verifySession("referItem")) {
                        int id = int.Parse(Session["referItem"].ToString());
                        utils.disposeSession("referItem");

                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false)) {
                            prionorityToItem = true;

                            childSurfaceParcel.SurfaceApp = SurfaceApp;
                            childSurfaceParcel.SurfaceAppItem = surfaceItem;
                            childSurfaceParcel.ParentSurfaceId = ParentSurfaceId;
                            childSurfaceParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            childSurfaceParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            childSurfaceParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            childSurfaceParcel.IsChildSurface = IsChildSurface;
                            childSurfaceParcel.IsSubChildSurface = IsSubChildSurface;
                            childSurfaceParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = childSurfaceParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);

                            break;
                        }
                    }
                }

                // Runs on postbacks as well: the first load reset the id to 0, so it is refilled
                // from MainGridOptions.surfaceGridEditTypeId, while a positive value that is
                // already set is kept.
                if (SurfaceAppGridEditTypeId <= 0) {
                    int editType = 1;

                    editType = MainGridOptions.surfaceGridEditTypeId;

                    SurfaceAppGridEditTypeId = editType;
                }
            }
        } catch (Exception ex) {
            // Any failure, such as a parse error or a parcel without an item, is logged with the
            // method name and the session user before the redirect to /error.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #region Control Events
        /// <summary>
        /// Rebinds at the page number held in txbPageNumber with the newly chosen page size.
        /// </summary>
        protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e) {
            int page = 0;
            int.TryParse(txbPageNumber.Value, out page);

            int count = int.Parse(ddSurfaceEntries.SelectedValue);

            BindSurfaceGrid(page, count);
        }

        /// <summary>
        /// lblCount holds the total that bounds paging, and the number advances only while it stays
        /// below the total divided by the page size. Example: 120 rows at 50 per page gives 2.4, so
        /// page 1 checks 1 &lt; 2.4 and page 2 checks 1 &lt; 2.4, and both advance; a count of 0 or
        /// unparsable text does nothing.
        /// </summary>
        protected void btnPageNext_Click(object sender, EventArgs e) {
            int count = 0;
            int.TryParse(lblCount.Text, out count);

            int page = 0;
            int.TryParse(txbPageNumber.Value, out page);

            int pagecount = int.Parse(ddSurfaceEntries.SelectedValue);

            if (count > 0) {
                if (page > 1) {
                    if ((page - 1) < ((decimal)count/pagecount)) {
                        txbPageNumber.Value = (page + 1).ToString();

                        BindSurfaceGrid(page, pagecount);
                    }
                } else {
                    if (page < ((decimal)count/pagecount)) {
                        txbPageNumber.Value = (page + 1).ToString();

                        BindSurfaceGrid(page, pagecount);
                    }
                }
            }
        }

        /// <summary>
        /// Steps back only from page 2 or higher, so page 1 and an empty or non-numeric box stay
        /// put.
        /// </summary>
        protected void btnPageBack_Click(object sender, EventArgs e) {
            int page = 0;
            int pagecount = int.Parse(ddSurfaceEntries.SelectedValue);

            int.TryParse(txbPageNumber.Value, out page);

            if (page > 1) {
                txbPageNumber.Value = (page - 1).ToString();

                BindSurfaceGrid(page, pagecount);
            }
        }
     
        /// <summary>
        /// Binds the grid and then rebuilds the filters with true; lnkFilterSurfaceGrid_Click runs
        /// the same sequence inside a try block.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e) {
            int page = 0;
            int.TryParse(txbPageNumber.Value, out page);

            int count = int.Parse(ddSurfaceEntries.SelectedValue);

            BindSurfaceGrid(page, count);

            BindSurfaceGridColumnFilters(true);
        }

        /// <summary>
        /// Rebuilds the filter controls with true without rebinding the grid rows.
        /// </summary>
        protected void lnkRefreshFilterSurfaceGrid_Click(object sender, EventArgs e) {
            try {
                BindSurfaceGridColumnFilters(true);
            } catch (Exception ex) {
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Resets the filters to their base form and reapplies the STUD-1 Profiles preset, the same
        /// sequence as the first page load; the grid rows are not rebound here.
        /// </summary>
        protected void lnkRemoveFilterSurfaceGrid_Click(object sender, EventArgs e) {
            try{                
                BindSurfaceGridColumnFilters(false);

                oSetup appSetup = handler.ReturnSetup(false);

                //Preselect Profiles Filters
                if (appSetup.code == "STUD-1" && SurfaceApp.name == "Profiles") {
                    STUD1_PreSelectProfilesFilter();

                    //Redo the base tempalte query filter
                    BindSurfaceGridColumnFilters(true);
                }

            } catch (Exception ex) {
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }

        protected void lnkFilterSurfaceGrid_Click(object sender, EventArgs e) {
            try{                
                int page = 0;
                int.TryParse(txbPageNumber.Value, out page);

                int count = int.Parse(ddSurfaceEntries.SelectedValue);

                BindSurfaceGrid(page, count);

                BindSurfaceGridColumnFilters(true);
            } catch (Exception ex) {
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Builds a blank item (recId 0) for the current surface, carries over the parent, child
        /// and clone context, and redirects to form mode; nothing happens when SurfaceApp is null.
        /// </summary>
        protected void btnNew_Click(object sender, EventArgs e){
            try{
                if (SurfaceApp != null) {
                    oSurfaceItem surfaceItem = new oSurfaceItem();
                    surfaceItem.recId = 0;
                    surfaceItem.surfaceId = SurfaceApp.recId;

                    oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = surfaceItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsSubChildSurface = IsSubChildSurface;
                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;

                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
            } catch (Exception ex){
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
	    }

        #region Additional Method

        /// <summary>
        /// Row buttons share this handler and are told apart by their ID. CommandArgument holds the
        /// surface item id, and Convert.ToInt32 throws on non-numeric text, which the catch turns
        /// into the /error redirect. Unknown IDs fall to default and do nothing.
        /// </summary>
        protected void surfaceButton_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;

                string sButtonID = btn.ID;
                string sSurfaceItemId = btn.CommandArgument;

                switch (sButtonID) {
                    case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    case "ProfileHeader_SBFCandidateReport":
                        // Both report button IDs produce the same PDF: report HTML for this
                        // surface and item is converted into a file under ~/upload/documents,
                        // named from SBF_, the item id and a yyyy-MM-dd-hh-mm stamp, so item 42
                        // gives SBF_42_ followed by the stamp.
                        string sHTML = xSurfaceCustomMethod.GenerateSBFProfileReport(SurfaceApp.recId, Convert.ToInt32(sSurfaceItemId));

                        string sNewName = "SBF_" + sSurfaceItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                        string sPath = HttpContext.Current.Server.MapPath("~/upload/documents/");
                        utils.validateFolder(sPath);
                        // The download is sent only when the conversion reports success; otherwise
                        // the postback renders the page as usual.
                        if (utils.ConvertHTMLToPDFFile(sHTML, sPath+sNewName, true, "", "", false, "")) {
                            // Clear drops the page markup already buffered, TransmitFile streams
                            // the saved PDF as an attachment, SuppressContent keeps the rest of
                            // the page render out of the response, and CompleteRequest skips the
                            // remaining pipeline without the thread abort that Response.End would
                            // raise.
                            Response.Clear();
                            Response.ContentType = "Application/pdf";
                            Response.BufferOutput = true;
                            Response.AppendHeader("Content-Disposition", "attachment; filename=" + sNewName);
                            Response.TransmitFile(sPath+sNewName);
                            Response.Flush();
                            Response.SuppressContent = true;
                            ApplicationInstance.CompleteRequest();
                        }
                        break;
                    // Toggles a stored yes/no value: the Interactive field named
                    // PatientProfileHeader_Dictated on this surface is found, its value for the
                    // clicked item is flipped and saved, SaveSurfaceItemToQueryTable runs for the
                    // item, and the button is recoloured.
                    case "PatientInformation_PatientDetails_Dictated":
                        btn.Text = " ";
                        foreach (oSurfaceField oSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", ((int)eSurfaceFieldDataType.Interactive).ToString() + "," + SurfaceApp.recId.ToString() + ",PatientProfileHeader_Dictated", "", "pal_", false)) {
                            foreach (oSurfaceFieldData oSurfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", SurfaceApp.recId + "," + sSurfaceItemId + "," + oSurfaceField.recId, "", "pal_", false)) {
                                oSurfaceFieldData.surfaceFieldValueBool = !oSurfaceFieldData.surfaceFieldValueBool;
                                xData.UpdateTyped("recId", oSurfaceFieldData.recId.ToString(), typeof(oSurfaceFieldData), oSurfaceFieldData, "pal_", false);
                                xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(sSurfaceItemId), false, false);

                                // Both colour classes are removed before one is added, so the
                                // button ends with only btn-success for true or only btn-danger
                                // for false.
                                if (oSurfaceFieldData.surfaceFieldValueBool) {
                                    btn.RemoveCssClass("btn-danger");
                                    btn.RemoveCssClass("btn-success");
                                    btn.AddCssClass("btn-success");
                                } else {
                                    btn.RemoveCssClass("btn-success");
                                    btn.RemoveCssClass("btn-danger");
                                    btn.AddCssClass("btn-danger");
                                }
                            }
                        }
                        break;
                    // The same toggle as the Dictated case, applied to the field
                    // PatientProfileHeader_Sent.
                    case "PatientInformation_PatientDetails_Sent":
                        btn.Text = " ";
                        foreach (oSurfaceField oSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", ((int)eSurfaceFieldDataType.Interactive).ToString() + "," + SurfaceApp.recId.ToString() + ",PatientProfileHeader_Sent", "", "pal_", false)) {
                            foreach (oSurfaceFieldData oSurfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", SurfaceApp.recId + "," + sSurfaceItemId + "," + oSurfaceField.recId, "", "pal_", false)) {
                                oSurfaceFieldData.surfaceFieldValueBool = !oSurfaceFieldData.surfaceFieldValueBool;
                                xData.UpdateTyped("recId", oSurfaceFieldData.recId.ToString(), typeof(oSurfaceFieldData), oSurfaceFieldData, "pal_", false);
                                xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(sSurfaceItemId), false, false);

                                if (oSurfaceFieldData.surfaceFieldValueBool) {
                                    btn.RemoveCssClass("btn-danger");
                                    btn.RemoveCssClass("btn-success");
                                    btn.AddCssClass("btn-success");
                                } else {
                                    btn.RemoveCssClass("btn-success");
                                    btn.RemoveCssClass("btn-danger");
                                    btn.AddCssClass("btn-danger");
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

            } catch (Exception ex) {
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Prepares the bulk-update modal: the grid panel stays shown, the previous result is
        /// cleared, upBulkUpdate is refreshed so the cleared state reaches the browser on a partial
        /// postback, and a startup script opens #modBulkUpdate through Bootstrap's jQuery modal
        /// call.
        /// </summary>
        protected void btnBulkUpdate_Click(object sender, EventArgs e) {
            TogglePanels("pnlSurfaceGrid");
            
            lblBulkUpdateResult.Text = "";
            pnlBulkUpdateResult.Visible = false;
            upBulkUpdate.Update();

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
        }

        #endregion
    #endregion
}
