/*
 * Drives the grid page of a surface control. On first load it works out which surface item to
 * show, from a session parcel or from the query-string keys i, c, v, s and t. It then either
 * redirects to this same URL with mode=view or mode=form, or binds the paged, filtered grid. Every
 * hand-off stores an oSurfaceControlParcel in Session["SurfaceControlParcel"], holding the
 * surface, the item and the parent/child context; the first-load branch below reads that key back
 * and disposes it. Paging, filter and search handlers read the page number from txbPageNumber and
 * the page size from ddSurfaceEntries before rebinding. surfaceButton_Click serves per-row link
 * buttons that stream a PDF or toggle a checkbox field.
 */
using System;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Web;
using System.Reflection;
using System.Web.UI;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : framework_business.ISurfaceBase
{
        #region Page Load
        /// <summary>
        /// Runs on every request but does its routing only on the first load of a page that already
        /// has a SurfaceApp. Each redirect uses Redirect(url, false), which does not end the
        /// response, so the paths that must stop follow it with return. The last step, falling back
        /// to the grid's default edit type, also runs on postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
                try
                {
                        // Read once up front because the New-button permission check and the
                        // default-to-form lookup further down both depend on this user's type and
                        // recId.
                        oUser objUser = handler.ReturnUser();
                        // Starts as an empty parcel and is replaced or filled by whichever branch
                        // ends up handing state to the next request.
                        oSurfaceControlParcel surfaceControlParcelObject = new oSurfaceControlParcel();
                        if (SurfaceApp != null)
                        {
                                // Routing is only done on the first GET; on postbacks the control
                                // keeps the state it already has and only the edit-type fallback
                                // below runs.
                                if (!this.Page.IsPostBack)
                                {
                                    /*Tool Session*/
                                    /** parentSurface c1 */
                                    if (utils.verifySession("SurfaceControlParcel"))
                                    {
                                        // A parcel left by an earlier redirect takes priority over
                                        // the query string, so a mode=view or mode=form request
                                        // rebuilds its whole parent/child context from it.
                                        surfaceControlParcelObject = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                                        SurfaceApp = surfaceControlParcelObject.SurfaceApp;
                                        SurfaceAppItem = surfaceControlParcelObject.SurfaceAppItem;
                                        // Reads recId straight off SurfaceAppItem, so a parcel
                                        // stored with a null item throws here and ends in the
                                        // catch block's /error redirect.
                                        SurfaceAppItemId = surfaceControlParcelObject.SurfaceAppItem.recId;
                                        ParentSurfaceItemId = surfaceControlParcelObject.ParentSurfaceItemId;
                                        ParentSurfaceId = surfaceControlParcelObject.ParentSurfaceId;
                                        ChildParentSurfaceId = surfaceControlParcelObject.ChildParentSurfaceId;
                                        ChildParentSurfaceItemId = surfaceControlParcelObject.ChildParentSurfaceItemId;
                                        IsChildSurface = surfaceControlParcelObject.IsChildSurface;
                                        IsSubChildSurface = surfaceControlParcelObject.IsSubChildSurface;
                                        IsClone = surfaceControlParcelObject.IsClone;
                                        // The parcel is consumed once; without disposing it, every
                                        // later first load would reuse the same item instead of
                                        // reading the query string.
                                        utils.disposeSession("SurfaceControlParcel");
                                    }
                                    else if (Request.QueryString["i"] != null && Request.QueryString["i"] != string.Empty)
                                    {
                                            
                                        // Both c and v must be non-empty to take this branch. If
                                        // either is missing, the request falls to the branch
                                        // further down that treats i as an item of the current
                                        // SurfaceApp.
                                        if (Request.QueryString["c"] != null && Request.QueryString["c"] != string.Empty && Request.QueryString["v"] != null && Request.QueryString["v"] != string.Empty)
                                        {
                                            int pSurfaceItemId = 0;
                                            // TryParse leaves 0 on text that is not an integer, so
                                            // a bad i fails the pSurfaceItemId > 0 check and
                                            // nothing is resolved from the query string.
                                            int.TryParse(Request.QueryString["i"], out pSurfaceItemId);
                                            int surfaceId = 0;
                                            int.TryParse(Request.QueryString["c"], out surfaceId);
                                            bool isView = false;
                                            // Only the exact text "1" selects view mode; any other
                                            // value, including "true", leaves isView false.
                                            if (Request.QueryString["v"] == "1")
                                                isView = true;
                                            /*c1*/
                                            if (pSurfaceItemId > 0)
                                            {
                                                    // Stays an empty object if the lookup below matches
                                                    // nothing, so the parent ids copied from it later
                                                    // are then that object's default values rather than
                                                    // real ids.
                                                    oSurfaceItem pSurfaceItem = new oSurfaceItem();
                                                    // When the query returns several rows the last one
                                                    // wins, because each pass simply overwrites
                                                    // pSurfaceItem.
                                                    foreach (oSurfaceItem pSurfaceItemTmp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", pSurfaceItemId.ToString(), "", "pal_", false))
                                                    {
                                                        pSurfaceItem = pSurfaceItemTmp;
                                                    }
                                                    // The c value is looked up as an oSurfaceItem recId,
                                                    // and that item's surfaceId then selects the
                                                    // oSurface to open. The s branch is tried only when
                                                    // c parses to 0 or less.
                                                    if (surfaceId > 0)
                                                    {
                                                        foreach (oSurfaceItem surfaceItemObject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceId.ToString(), "", "pal_", false))
                                                        {
                                                                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItemObject.surfaceId.ToString(), "", "pal_", false))
                                                                {
                                                                        // The surface's view control is expected at
                                                                        // surfacePath + name + "_view.ascx". BuildControl
                                                                        // runs only when that file is missing, so an
                                                                        // existing file is never rebuilt here.
                                                                        if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + "_view.ascx")))
                                                                                BuildControl(surface);
                                                                        surfaceControlParcelObject = new oSurfaceControlParcel();
                                                                        surfaceControlParcelObject.SurfaceApp = surface;
                                                                        surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                                                        surfaceControlParcelObject.IsView = isView;
                                                                        int childParentSurfaceId = 0;
                                                                        // t is optional; when it parses to a positive id,
                                                                        // the opened surface is treated as a sub-child under
                                                                        // that item, otherwise as a direct child of the i
                                                                        // item.
                                                                        if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty)
                                                                                int.TryParse(Request.QueryString["t"], out childParentSurfaceId);
                                                                        // If t is positive but matches no item, the loop
                                                                        // below never runs, so ParentSurfaceId and the child
                                                                        // flags stay at the new parcel's defaults.
                                                                        if (childParentSurfaceId > 0)
                                                                        {
                                                                                foreach (oSurfaceItem childParentSurfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childParentSurfaceId.ToString(), "", "pal_", false))
                                                                                {
                                                                                        // In the sub-child case the parcel keeps two levels
                                                                                        // of context: i supplies the parent and t supplies
                                                                                        // the intermediate child-parent.
                                                                                        surfaceControlParcelObject.ParentSurfaceId = pSurfaceItem.surfaceId;
                                                                                        surfaceControlParcelObject.ParentSurfaceItemId = pSurfaceItem.recId;


                                                                                        surfaceControlParcelObject.ChildParentSurfaceId = childParentSurfaceItem.surfaceId;
                                                                                        surfaceControlParcelObject.ChildParentSurfaceItemId = childParentSurfaceItem.recId;
                                                                                        surfaceControlParcelObject.IsChildSurface = true;
                                                                                        surfaceControlParcelObject.IsSubChildSurface = true;
                                                                                        surfaceControlParcelObject.IsClone = false;
                                                                                }

                                                                        }
                                                                        else
                                                                        {
                                                                                // Without t, only the parent from i is recorded; the
                                                                                // child-parent ids are zeroed so no stale values
                                                                                // carry over into the next request.
                                                                                surfaceControlParcelObject.ParentSurfaceId = pSurfaceItem.surfaceId;
                                                                                surfaceControlParcelObject.ParentSurfaceItemId = pSurfaceItem.recId;


                                                                                surfaceControlParcelObject.ChildParentSurfaceId = 0;
                                                                                surfaceControlParcelObject.ChildParentSurfaceItemId = 0;
                                                                                surfaceControlParcelObject.IsChildSurface = true;
                                                                                surfaceControlParcelObject.IsSubChildSurface = false;
                                                                                surfaceControlParcelObject.IsClone = false;


                                                                        }
                                                                        Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                                                        // Stored alongside the parcel under its own key,
                                                                        // holding the opened surface's name.
                                                                        Session["childAppName"] = surface.name;
                                                                        // Redirects to the same page with the query string
                                                                        // replaced by mode=view. The return stops Page_Load
                                                                        // here, so only the first matching surface is used
                                                                        // and no grid is bound.
                                                                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                                                        return;


                                                                }

                                                        }

                                                    }
                                                    else if (Request.QueryString["s"] != null && Request.QueryString["s"] != string.Empty)
                                                    {
                                                        int surfaceIdInt = 0;
                                                        int.TryParse(Request.QueryString["s"], out surfaceIdInt);

                                                        if (surfaceIdInt > 0)
                                                        {
                                                            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceIdInt.ToString(), "", "pal_", false))
                                                            {
                                                                /* c1*/
                                                                oSurfaceItem surfaceItemObject = new oSurfaceItem();
                                                                // recId 0 marks the item as new; the mode=form
                                                                // redirect below opens it in the form for a new
                                                                // record.
                                                                surfaceItemObject.recId = 0;
                                                                surfaceItemObject.surfaceId = surface.recId;

                                                                surfaceControlParcelObject = new oSurfaceControlParcel();
                                                                surfaceControlParcelObject.SurfaceApp = surface;
                                                                surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                                                surfaceControlParcelObject.IsView = isView;
                                                                int childParentSurfaceId = 0;
                                                                if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty)
                                                                        int.TryParse(Request.QueryString["t"], out childParentSurfaceId);
                                                                if (childParentSurfaceId > 0)
                                                                {
                                                                        foreach (oSurfaceItem childParentSurfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childParentSurfaceId.ToString(), "", "pal_", false))
                                                                        {
                                                                                // Same parent and child-parent wiring as the c
                                                                                // branch; pSurfaceItem comes from i, which was
                                                                                // already required to be positive.
                                                                                surfaceControlParcelObject.ParentSurfaceId = pSurfaceItem.surfaceId;
                                                                                surfaceControlParcelObject.ParentSurfaceItemId = pSurfaceItem.recId;


                                                                                surfaceControlParcelObject.ChildParentSurfaceId = childParentSurfaceItem.surfaceId;
                                                                                surfaceControlParcelObject.ChildParentSurfaceItemId = childParentSurfaceItem.recId;
                                                                                surfaceControlParcelObject.IsChildSurface = true;
                                                                                surfaceControlParcelObject.IsSubChildSurface = true;
                                                                                surfaceControlParcelObject.IsClone = false;
                                                                        }

                                                                }
                                                                else
                                                                {
                                                                        surfaceControlParcelObject.ParentSurfaceId = pSurfaceItem.surfaceId;
                                                                        surfaceControlParcelObject.ParentSurfaceItemId = pSurfaceItem.recId;


                                                                        surfaceControlParcelObject.ChildParentSurfaceId = 0;
                                                                        surfaceControlParcelObject.ChildParentSurfaceItemId = 0;
                                                                        surfaceControlParcelObject.IsChildSurface = true;
                                                                        surfaceControlParcelObject.IsSubChildSurface = false;
                                                                        surfaceControlParcelObject.IsClone = false;

                                                                }
                                                                Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                                                Session["childAppName"] = surface.name;
                                                                // Unlike the c branch this goes to mode=form, since
                                                                // the item being opened has not been saved yet.
                                                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                                                return;

                                                            }
                                                        }

                                                    }



                                            }
                                        }
                                        else
                                        { /*c2*/



                                            int recId = 0;
                                            int.TryParse(Request.QueryString["i"], out recId);
                                            // A positive i opens that item in view mode; 0 or text
                                            // that is not a number opens a blank new item in the
                                            // form instead.
                                            if (recId > 0)
                                            {
                                                foreach (oSurfaceItem surfaceItemObject in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", recId.ToString(), "", "pal_", false))
                                                {
                                                        SurfaceAppItem = surfaceItemObject;
                                                        SurfaceAppItemId = surfaceItemObject.recId;
                                                        ActiveTabPanel = string.Empty;
                                                        // Clears the wizard flag on the shared SurfaceApp
                                                        // object before it goes into the parcel.
                                                        SurfaceApp.isWizzard = false;
                                                        surfaceControlParcelObject = new oSurfaceControlParcel();
                                                        surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                                        surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                                        surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                                        surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                                        surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                                        surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                                        surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                                        surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                                        surfaceControlParcelObject.IsClone = IsClone;
                                                        Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                                        // Returns inside the loop, so only the first
                                                        // matching item is used; if nothing matches,
                                                        // execution falls through to binding the grid.
                                                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                                        return;
                                                }
                                            }
                                            else
                                            {

                                                oSurfaceItem surfaceItemObject = new oSurfaceItem();
                                                surfaceItemObject.recId = 0;
                                                // New item for the current surface, recId 0,
                                                // carrying the same parent/child context the control
                                                // already holds.
                                                surfaceItemObject.surfaceId = SurfaceApp.recId;

                                                surfaceControlParcelObject = new oSurfaceControlParcel();
                                                surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                                surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                                surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                                surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                                surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                                surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                                surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                                surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                                surfaceControlParcelObject.IsClone = IsClone;
                                                Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                                return;
                                            }
                                            /*end c2 */

                                        }


                                    }
                        // From here on the request renders the grid: the item selection is reset
                        // so the grid starts with no row chosen, before the session checks below
                        // pick one.
                        pnlSurfaceGrid.Enabled = true;
                        btnNew.Enabled = true;
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;
                        int pageNumber = 0;
                        // Page size defaults to 50 rows unless the grid options set a positive
                        // pagingCount.
                        int recCount = 50;
                        if (MainGridOptions.pagingCount > 0)
                        {
                                recCount = MainGridOptions.pagingCount;
                                // The dropdown only shows the configured size if it already has
                                // that value as an item; otherwise paging uses pagingCount while
                                // the dropdown keeps its own selection.
                                if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                                        ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
                        }
                        btnNew.Visible = false;
                        // Since && binds tighter than ||, the New button shows when a normal
                        // user's own userType reaches addAccessType, or when a Mimic user's
                        // mimicUserType does. Example: addAccessType 3, userType 2 and not Mimic
                        // gives false; a Mimic user with mimicUserType 4 gives true.
                        if (objUser.userType >= MainGridOptions.addAccessType && objUser.userType != (int)pNums.UserType.Mimic || (objUser.mimicUserType >= MainGridOptions.addAccessType && objUser.userType == (int)pNums.UserType.Mimic))
                                btnNew.Visible = true;
                        // Filters are bound with false first, before any grid data is loaded.
                        BindSurfaceGridColumnFilters(false);
                        
                        // For a setup whose code is "STUD-1" and a surface named "Profiles", a
                        // preset filter is applied and the filters are bound again with true, the
                        // same argument the filter and search handlers pass after a user filters.
                        if(framework_business.handler.ReturnSetup(false).code=="STUD-1"&&SurfaceApp.name=="Profiles"){
                                STUD1_PreSelectProfilesFilter();
                                BindSurfaceGridColumnFilters(true);
                        }
                        // Always binds page 0 with the size chosen above on first load.
                        BindSurfaceGrid(pageNumber, recCount);
                        oSurface surfaceObject = SurfaceApp;
                        surfaceControlParcelObject = new oSurfaceControlParcel();


                        bool viewSurfaceItem = false;
                        // A one-shot session value naming an item to open straight away; it is
                        // disposed whether or not it matched, so it cannot fire again on a later
                        // load.
                        if (utils.verifySession("surfaceItemId"))
                        {
                                foreach (oSurfaceItem surfaceItemObject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString(), "", "pal_", false))
                                {
                                        SurfaceAppItem = surfaceItemObject;
                                        SurfaceAppItemId = surfaceItemObject.recId;
                                        viewSurfaceItem = true;
                                        // Stops at the first match; viewSurfaceItem then feeds the
                                        // view redirect further down.
                                        break;
                                }
                                utils.disposeSession("surfaceItemId");
                        }
                        // The branches below are exclusive and checked in order: default-to-form
                        // first, then compare mode, then opening a single item, and otherwise the
                        // plain grid.
                        if (surfaceObject.isDefaultToForm)
                        {
                                oSurfaceItem surfaceItemObject = new oSurfaceItem();
                                surfaceItemObject.surfaceId = surfaceObject.recId;
                                bool surfaceFormRecord = false;
                                // Only users of type User get the per-user record check; every
                                // other type goes straight to a blank form below.
                                if (objUser.userType == (int)pNums.UserType.User)
                                {
                                        // Criteria pair up by position: surfaceId = this surface,
                                        // isActive = 1, isDeleted = 0 and userLink = the user's
                                        // recId. Any such record means this user has already
                                        // submitted, so the grid is shown instead of the form.
                                        if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,isDeleted,userLink", surfaceObject.recId + ",1,0," + objUser.recId, "dateCreated Desc", "pal_", false).Count > 0)
                                        {
                                                TogglePanels("pnlSurfaceGrid");
                                                surfaceFormRecord = true;
                                        }
                                        else
                                        {
                                                // Hides New and looks for the user's newest active
                                                // record, with no isDeleted filter. The "dateCreated
                                                // Desc" sort plus break picks the latest one; if
                                                // none exists, the blank item made above is kept.
                                                btnNew.Visible = false;
                                                foreach (oSurfaceItem surfaceItemObjectTmp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", surfaceObject.recId + ",1," + objUser.recId, "dateCreated Desc", "pal_", false))
                                                {
                                                        SurfaceAppItem = surfaceItemObjectTmp;
                                                        SurfaceAppItemId = surfaceItemObjectTmp.recId;
                                                        surfaceItemObject = surfaceItemObjectTmp;
                                                        break;
                                                }
                                                surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                                surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                                surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                                surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                                surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                                surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                                surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                                surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                                surfaceControlParcelObject.IsClone = IsClone;
                                                Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                        }
                                }
                                // surfaceFormRecord is set true only when the user already has an
                                // active, non-deleted record; every other case builds the parcel
                                // with the chosen item and opens the form.
                                if (!surfaceFormRecord)
                                {
                                        surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                        surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                        surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                        surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                        surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                        surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                        surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                        surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                        surfaceControlParcelObject.IsClone = IsClone;
                                        Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                }

                        }
                        else if (surfaceObject.isComparable)
                        {
                                // Comparable surfaces open on the compare panel, with the
                                // grid-view link shown so the user can switch back.
                                BindCompareDropdowns(surfaceObject, "");
                                lnkGridView.Visible = true;
                                TogglePanels("pnlSurfaceCompare");
                        }
                        else if ((RowLimit == 1 || viewSurfaceItem) && SurfaceAppItem != null)
                        {

                                surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                surfaceControlParcelObject.SurfaceAppItem = SurfaceAppItem;
                                surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                surfaceControlParcelObject.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                        }
                        else
                        {
                                TogglePanels("pnlSurfaceGrid");
                        }

                        // Another one-shot session key, checked after the panel choice. A match
                        // overrides whatever parcel was built above and sends the item to the
                        // form.
                        if (utils.verifySession("referItem"))
                        {
                                // int.Parse throws on text that is not an integer; the exception
                                // goes to the catch block and the /error redirect. The key is not
                                // disposed in that case.
                                int referItem = int.Parse(Session["referItem"].ToString());
                                utils.disposeSession("referItem");
                                foreach (oSurfaceItem surfaceItemObject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", referItem.ToString(), "", "pal_", false))
                                {
                                        viewSurfaceItem = true;
                                        surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                        surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                        surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                        surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                        surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                        surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                        surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                        surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                        surfaceControlParcelObject.IsClone = IsClone;
                                        Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                        break;
                                }
                        }
                }
                // SurfaceAppGridEditTypeId is reset to 0 on first load, so it is always refilled
                // from the grid options there. On postbacks an already positive value is kept.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                        SurfaceAppGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                }
                        }
                }
                catch (Exception ex)
                {
                        // Logs the failure together with the session user, then sends the browser
                        // to /error without ending the current response.
                        exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                        Response.Redirect("/error", false);
                }
        }
        #endregion
        #region Pagecontrol Events
        /// <summary>
        /// Changing the page size rebinds at the page number held in the hidden field. The dropdown
        /// values must be integers for int.Parse to succeed.
        /// </summary>
        protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
                int pageNumber = 0;
                int.TryParse(txbPageNumber.Value, out pageNumber);
                int recCount = int.Parse(ddSurfaceEntries.SelectedValue);
                BindSurfaceGrid(pageNumber, recCount);
        }

        /// <summary>
        /// Total rows are read back from the lblCount label text. If it is 0 or not a number the
        /// click does nothing, so paging forward depends on the count the last bind displayed.
        /// </summary>
        protected void btnPageNext_Click(object sender, EventArgs e)
        {
                int totalRecords = 0;
                int.TryParse(lblCount.Text, out totalRecords);
                int pageNumber = 0;
                int.TryParse(txbPageNumber.Value, out pageNumber);
                int recCount = int.Parse(ddSurfaceEntries.SelectedValue);
                if (totalRecords > 0)
                {
                        if (pageNumber > 1)
                        {
                                // Decimal division keeps a partial last page in the limit: 120
                                // rows at 50 per page gives 2.4. With pageNumber 4, 3 >= 2.4
                                // returns without change; with pageNumber 2, 1 < 2.4 so the field
                                // becomes 3.
                                if (Convert.ToDecimal(pageNumber - 1) >= (Convert.ToDecimal(totalRecords) / Convert.ToDecimal(recCount)))
                                {
                                        return;
                                }
                                else
                                {
                                        txbPageNumber.Value = (pageNumber + 1).ToString();
                                        // The hidden field is incremented, but BindSurfaceGrid
                                        // receives pageNumber as it was read before the increment.
                                        BindSurfaceGrid(pageNumber, recCount);
                                }
                        }
                        else if (pageNumber < (Convert.ToDecimal(totalRecords) / Convert.ToDecimal(recCount)))
                        {
                                txbPageNumber.Value = (pageNumber + 1).ToString();
                                BindSurfaceGrid(pageNumber, recCount);
                        }
                }
        }

        /// <summary>
        /// Goes back only from page 2 or higher, so pages 0 and 1 stay put. As with Next, the grid
        /// is bound with the value read before the field changes.
        /// </summary>
        protected void btnPageBack_Click(object sender, EventArgs e)
        {
                int pageNumber = 0;
                int recCount = int.Parse(ddSurfaceEntries.SelectedValue);
                int.TryParse(txbPageNumber.Value, out pageNumber);
                if (pageNumber > 1)
                {
                        txbPageNumber.Value = (pageNumber - 1).ToString();
                        BindSurfaceGrid(pageNumber, recCount);
                }
        }

        /// <summary>
        /// Rebinds the grid before the filters, the same order lnkFilterSurfaceGrid_Click uses. The
        /// page number is kept, not reset.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
                int pageNumber = 0;
                int.TryParse(txbPageNumber.Value, out pageNumber);
                int recCount = int.Parse(ddSurfaceEntries.SelectedValue);
                BindSurfaceGrid(pageNumber, recCount);
                BindSurfaceGridColumnFilters(true);
        }
        #endregion
        #region GridFilter Events
        /// <summary>
        /// Only rebuilds the filter controls with true; the grid data itself is not reloaded here.
        /// </summary>
        protected void lnkRefreshFilterSurfaceGrid_Click(object sender, EventArgs e)
        {
                try
                {
                        BindSurfaceGridColumnFilters(true);
                }
                catch (Exception ex)
                {
                        exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                        Response.Redirect("/error", false);
                }
        }

        /// <summary>
        /// Resets the filters with false and then reapplies the STUD-1 Profiles preselection,
        /// matching first load, so that surface never ends up fully unfiltered.
        /// </summary>
        protected void lnkRemoveFilterSurfaceGrid_Click(object sender, EventArgs e)
        {
                try
                {
                        BindSurfaceGridColumnFilters(false);
                        if(framework_business.handler.ReturnSetup(false).code=="STUD-1"&&SurfaceApp.name=="Profiles"){
                                STUD1_PreSelectProfilesFilter();
                                BindSurfaceGridColumnFilters(true);
                        }
                }
                catch (Exception ex)
                {
                        exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                        Response.Redirect("/error", false);
                }
        }

        /// <summary>
        /// Does the same work as btnSearch_Click, but inside a try/catch that sends failures to
        /// /error.
        /// </summary>
        protected void lnkFilterSurfaceGrid_Click(object sender, EventArgs e)
        {
                try
                {
                        int pageNumber = 0;
                        int.TryParse(txbPageNumber.Value, out pageNumber);
                        int recCount = int.Parse(ddSurfaceEntries.SelectedValue);
                        BindSurfaceGrid(pageNumber, recCount);
                        BindSurfaceGridColumnFilters(true);
                }
                catch (Exception ex)
                {
                        exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                        Response.Redirect("/error", false);
                }
        }
        #endregion
        #region Buttons
        /// <summary>
        /// Opens a blank record in the form: recId 0 under the current surface, passed on through
        /// the session parcel with the control's parent/child context. Nothing happens if
        /// SurfaceApp is null.
        /// </summary>
        protected void btnNew_Click(object sender, EventArgs e)
        {
                try
                {
                        if (SurfaceApp != null)
                        {
                                oSurfaceItem surfaceItemObject = new oSurfaceItem();
                                surfaceItemObject.recId = 0;
                                surfaceItemObject.surfaceId = SurfaceApp.recId;
                                oSurfaceControlParcel surfaceControlParcelObject = new oSurfaceControlParcel();
                                surfaceControlParcelObject.SurfaceApp = SurfaceApp;
                                surfaceControlParcelObject.SurfaceAppItem = surfaceItemObject;
                                surfaceControlParcelObject.ParentSurfaceId = ParentSurfaceId;
                                surfaceControlParcelObject.ParentSurfaceItemId = ParentSurfaceItemId;
                                surfaceControlParcelObject.ChildParentSurfaceId = ChildParentSurfaceId;
                                surfaceControlParcelObject.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                surfaceControlParcelObject.IsChildSurface = IsChildSurface;
                                surfaceControlParcelObject.IsSubChildSurface = IsSubChildSurface;
                                surfaceControlParcelObject.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = surfaceControlParcelObject;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        }
                }
                catch (Exception ex)
                {
                        exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                        Response.Redirect("/error", false);
                }
        }
        #endregion


        /// <summary>
        /// Shared click handler for link buttons, dispatched on the button's ID; CommandArgument
        /// carries the item id. A sender that is not a LinkButton fails the cast and is handled by
        /// the catch.
        /// </summary>
        protected void surfaceButton_Click(object sender, EventArgs e)
        {
            try
            {
                
                    LinkButton lnkButton = (LinkButton)sender;
                    string buttonId = lnkButton.ID;
                    string buttonValue = lnkButton.CommandArgument;
                    switch (buttonId)
                    {
                    case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    case "ProfileHeader_SBFCandidateReport":
                       
                        // The report HTML is built for this surface and the item in
                        // CommandArgument; Convert.ToInt32 throws on text that is not a number,
                        // which ends in /error.
                        string formHTML = xSurfaceCustomMethod.GenerateSBFProfileReport(SurfaceApp.recId, Convert.ToInt32(buttonValue));
                        // The name combines the item id with a minute-resolution timestamp; hh is
                        // the 12-hour clock, so morning and afternoon times share the same digits.
                        string filename = "SBF_"+buttonValue+"_"+DateTime.Now.ToString("yyyy-MM-dd-hh-mm")+".pdf";
                        string folderPath = HttpContext.Current.Server.MapPath("~/upload/documents/");
                        // Makes sure the upload folder is in place before the PDF is written into
                        // it.
                        utils.validateFolder(folderPath);

                        // Only a successful conversion streams the file; on failure nothing is
                        // sent and the postback renders the page as usual.
                        if (utils.ConvertHTMLToPDFFile(formHTML, folderPath + filename, true, "", "", false, ""))
                        {
                            // Clears any buffered page output so the response body is only the
                            // PDF, sent as an attachment under the generated filename.
                            Response.Clear();
                            Response.ContentType = "Application/pdf";
                            Response.BufferOutput = true;
                            Response.AppendHeader("Content-Disposition", "attachment; filename=" + filename);
                            Response.TransmitFile(folderPath + filename);
                            Response.Flush();
                            // SuppressContent plus CompleteRequest stop the page markup from being
                            // appended after the file and skip the remaining pipeline events.
                            Response.SuppressContent = true;
                            ApplicationInstance.CompleteRequest();
                        }

                        break;

                    // Toggles the PatientProfileHeader_Dictated checkbox of the item in
                    // CommandArgument, then recolours the button. The text is blanked first, so it
                    // stays blank even if no stored value is found.
                    case "PatientInformation_PatientDetails_Dictated":
                       
                        ((LinkButton)sender).Text = " ";
                        // Finds the checkbox field of that name on this surface; the criteria
                        // string pairs field type, surface id and field name by position.
                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", (int)pNums.FieldType.Checkbox + "," + SurfaceApp.recId + ",PatientProfileHeader_Dictated", "", "pal_", false)){
                            foreach(oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", SurfaceApp.recId + "," + buttonValue+ ","+surfaceField.recId, "", "pal_", false)){
                                // Flips the stored value, writes the row back, and then refreshes
                                // the item's row in the query table, so lists built from it show
                                // the new value.
                                fieldData.surfaceFieldValueBool= !fieldData.surfaceFieldValueBool;
                                xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_", false);
                                xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(buttonValue), false, false);
                                // btn-success marks true and btn-danger marks false. Both classes
                                // are removed before one is added, so the button never carries
                                // both or a duplicate.
                                if (fieldData.surfaceFieldValueBool)
                                {
                                    ((LinkButton)sender).RemoveCssClass("btn-danger");
                                    ((LinkButton)sender).RemoveCssClass("btn-success");
                                    ((LinkButton)sender).AddCssClass("btn-success");
                                }
                                else
                                {
                                    ((LinkButton)sender).RemoveCssClass("btn-success");
                                    ((LinkButton)sender).RemoveCssClass("btn-danger");
                                    ((LinkButton)sender).AddCssClass("btn-danger");
                                }
                            }
                        }
                        break;
                    // Same toggle as the Dictated case, applied to the PatientProfileHeader_Sent
                    // checkbox field.
                    case "PatientInformation_PatientDetails_Sent":
                      
                        ((LinkButton)sender).Text = " ";
                        // If no field of that name exists on the surface, or the item has no
                        // stored value for it, the loops do nothing and the button keeps its old
                        // colour.
                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", (int)pNums.FieldType.Checkbox + "," + SurfaceApp.recId + ",PatientProfileHeader_Sent", "", "pal_", false)){
                            foreach(oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", SurfaceApp.recId + "," + buttonValue+ ","+surfaceField.recId, "", "pal_", false)){
                                fieldData.surfaceFieldValueBool= !fieldData.surfaceFieldValueBool;
                                xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_", false);
                                xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(buttonValue), false, false);
                                if (fieldData.surfaceFieldValueBool)
                                {
                                    ((LinkButton)sender).RemoveCssClass("btn-danger");
                                    ((LinkButton)sender).RemoveCssClass("btn-success");
                                    ((LinkButton)sender).AddCssClass("btn-success");
                                }
                                else
                                {
                                    ((LinkButton)sender).RemoveCssClass("btn-success");
                                    ((LinkButton)sender).RemoveCssClass("btn-danger");
                                    ((LinkButton)sender).AddCssClass("btn-danger");
                                }
                            }
                        }
                        break;
                    }
                
            }
                        catch (Exception ex)
                        {
                                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                                Response.Redirect("/error", false);
                        }
            
        
        }
        /// <summary>
        /// Prepares the bulk-update dialog: the grid panel is shown and any earlier result message
        /// is cleared and hidden.
        /// </summary>
        protected void btnBulkUpdate_Click(object sender, EventArgs e)
        {
                TogglePanels("pnlSurfaceGrid");
                lblBulkUpdateResult.Text = "";
                pnlBulkUpdateResult.Visible = false;
                // Refreshes the bulk-update UpdatePanel so the cleared result reaches the browser
                // on a partial postback.
                upBulkUpdate.Update();
                // Registers a startup script under the key "showBulkUpdateModal", so it is added
                // only once per response, which opens the #modBulkUpdate dialog through
                // Bootstrap's jQuery modal('show') call.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
        "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
        }



}
