/*
 * Drives a grid-style surface page. It decides on each first load whether to show the grid,
 * compare panel, form or view, and answers the grid's paging, filter and header-button events. On
 * a first (non-postback) load it first looks for a parcel left in session, then for query string
 * keys; when those name an item, child or surface, it builds a new oSurfaceControlParcel, stores
 * it in Session["SurfaceControlParcel"] and redirects to the same path with only mode=view or
 * mode=form. The next request picks that parcel up and removes it. If no redirect happens it
 * resets item state, sets paging, binds filters and the grid, then applies surface flags that may
 * redirect again. The paging and filter handlers keep page state in txbPageNumber,
 * ddSurfaceEntries and lblCount, and rebind through BindSurfaceGrid and
 * BindSurfaceGridColumnFilters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// Load event; gets the app item and surface entity object if they exist. Then populates the rest of the
    /// parcel object that gets passed into the ISurfaceBase class. Binds the grid and related components as well.
    /// uses the ISurfaceBase class
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any exception here is logged through exception.HandleException and the user is sent to
        // /error. Redirect(url, false) does not end the request, so code after each redirect in
        // this method keeps running unless it returns.
        try
        {
            // The user is read once up front; its userType, mimicUserType and recId drive the New
            // button's visibility and the Self-access branch further down.
            oUser _user = handler.ReturnUser();
            oSurfaceControlParcel _parcelEntry = new oSurfaceControlParcel();

            // With no SurfaceApp the whole load is skipped, including the grid edit type default
            // at the end.
            if (this.SurfaceApp != null)
            {
                // Routing and binding run only on the first request; postbacks go straight to the
                // grid edit type check, and the paging and filter handlers rebind the grid
                // themselves.
                if (!this.Page.IsPostBack)
                {
                    #region view/form from session, querystring

                    #region session
                    // A parcel in session takes priority over the query string: its values are
                    // copied onto the control's properties, so the grid branch below runs with the
                    // parent and child context the previous request chose.
                    if (utils.verifySession("SurfaceControlParcel"))
                    {
                        _parcelEntry = (oSurfaceControlParcel)Session["SurfaceControlParcel"];

                        this.SurfaceApp = _parcelEntry.SurfaceApp;
                        this.SurfaceAppItem = _parcelEntry.SurfaceAppItem;

                        // Every parcel stored in this method and in btnNew_Click sets
                        // SurfaceAppItem, which this read of recId depends on.
                        this.SurfaceAppItemId = _parcelEntry.SurfaceAppItem.recId;
                        this.ParentSurfaceItemId = _parcelEntry.ParentSurfaceItemId;
                        this.ParentSurfaceId = _parcelEntry.ParentSurfaceId;
                        this.ChildParentSurfaceId = _parcelEntry.ChildParentSurfaceId;
                        this.ChildParentSurfaceItemId = _parcelEntry.ChildParentSurfaceItemId;
                        this.IsChildSurface = _parcelEntry.IsChildSurface;
                        this.IsSubChildSurface = _parcelEntry.IsSubChildSurface;
                        this.IsClone = _parcelEntry.IsClone;

                        // The parcel is removed once consumed, so a later first load falls through
                        // to the query string or plain grid handling instead of reapplying it.
                        utils.disposeSession("SurfaceControlParcel");
                    }
                    #endregion
                    #region querystring
                    else if (Request.QueryString["i"] != null && Request.QueryString["i"] != string.Empty)
                    {
                        #region view
                        // The view branch needs i, c and v all non-empty; i alone, or i with only
                        // one of c and v, goes to the form branch further down.
                        if (Request.QueryString["c"] != null && Request.QueryString["c"] != string.Empty && Request.QueryString["v"] != null && Request.QueryString["v"] != string.Empty)
                        {
                            int surfaceItemId = 0;
                            // TryParse leaves 0 when the value is not numeric, and 0 fails every >
                            // 0 check below, so such values fall through without a redirect.
                            int.TryParse(Request.QueryString["i"], out surfaceItemId);

                            int surfaceChildItemId = 0;
                            int.TryParse(Request.QueryString["c"], out surfaceChildItemId);

                            bool isView = false;
                            // Only the exact value "1" gives a view; "0" or any other non-empty
                            // value gives false, which the parcel carries as IsView.
                            if (Request.QueryString["v"] == "1")
                                isView = true;


                            if (surfaceItemId > 0)
                            {
                                oSurfaceItem _surfaceItem = new oSurfaceItem();

                                // When several records match, the last one wins. When none match,
                                // _surfaceItem stays a newly constructed item, and its surfaceId
                                // and recId are what get copied into the parent fields below.
                                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_"))
                                    _surfaceItem = item;


                                // A positive c takes precedence over s; when c is not positive,
                                // the s branch is tried instead.
                                if (surfaceChildItemId > 0)
                                {
                                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceChildItemId.ToString(), "", "pal_"))
                                    {
                                        var _childSurfaceItem = item;

                                        // Looks up the surface that owns the child item, so the
                                        // redirect opens that surface rather than the current one.
                                        var _childSurface = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", _childSurfaceItem.surfaceId.ToString(), "", "pal_");

                                        foreach (oSurface obj in _childSurface)
                                        {
                                            var _secondChildSurface = obj;

                                            // BuildControl is called only when no file named
                                            // surfacePath + surface name + "_view.ascx" exists on
                                            // disk, and it runs before the parcel is handed to the
                                            // next request.
                                            if (!System.IO.File.Exists(Server.MapPath(surfacePath + _secondChildSurface.name + "_view.ascx")))
                                                BuildControl(_secondChildSurface);

                                            var _childSurfaceParcel = new oSurfaceControlParcel();
                                            _childSurfaceParcel.SurfaceApp = _secondChildSurface;
                                            _childSurfaceParcel.SurfaceAppItem = _childSurfaceItem;
                                            _childSurfaceParcel.IsView = isView;

                                            //if it has a surface id then its a child within a child (name carry over, poor naming song and dance)
                                            var _surfaceItemId = 0;
                                            // t is optional; a positive value marks the child as
                                            // nested one level deeper, and the item it names
                                            // supplies the child-parent ids.
                                            if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty)
                                                int.TryParse(Request.QueryString["t"], out _surfaceItemId);


                                            // Example: i=10, c=20, t=30 gives parent ids from item
                                            // 10, child-parent ids from item 30, and both
                                            // IsChildSurface and IsSubChildSurface true. If item
                                            // 30 is not found, none of the parent or flag fields
                                            // are assigned.
                                            if(_surfaceItemId > 0)
                                            {
                                                foreach(oSurfaceItem s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _surfaceItemId.ToString(), "", "pal_"))
                                                {
                                                    var _realSurface = s;
                                                    _childSurfaceParcel.ParentSurfaceId = _surfaceItem.surfaceId;
                                                    _childSurfaceParcel.ParentSurfaceItemId = _surfaceItem.recId;

                                                    _childSurfaceParcel.ChildParentSurfaceId = _realSurface.surfaceId;
                                                    _childSurfaceParcel.ChildParentSurfaceItemId = _realSurface.recId;

                                                    _childSurfaceParcel.IsChildSurface = true;
                                                    _childSurfaceParcel.IsSubChildSurface = true;
                                                    _childSurfaceParcel.IsClone = false;
                                                }
                                            }
                                            else
                                            {
                                                // Without t the child hangs directly under item i;
                                                // the child-parent ids are zeroed so no stale nested
                                                // context is carried.
                                                _childSurfaceParcel.ParentSurfaceId = _surfaceItem.surfaceId;
                                                _childSurfaceParcel.ParentSurfaceItemId = _surfaceItem.recId;
                                                _childSurfaceParcel.ChildParentSurfaceId = 0;
                                                _childSurfaceParcel.ChildParentSurfaceItemId = 0;
                                                _childSurfaceParcel.IsChildSurface = true;
                                                _childSurfaceParcel.IsSubChildSurface = false;
                                                _childSurfaceParcel.IsClone = false;
                                            }

                                            // The parcel is read back by the session branch on the
                                            // next load; childAppName is stored alongside it for
                                            // use elsewhere.
                                            Session["SurfaceControlParcel"] = _childSurfaceParcel;
                                            Session["childAppName"] = _secondChildSurface.name;
                                            // All query values except mode are dropped from the
                                            // redirect URL. The return both stops the rest of
                                            // Page_Load (the redirect does not end the request)
                                            // and leaves both loops after the first surface found.
                                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                            return;
                                        }
                                    }
                                }
                                #region child
                                else if (Request.QueryString["s"] != null && Request.QueryString["s"] != string.Empty)
                                {
                                    // When c is absent or not positive, s names a surface
                                    // directly. A blank item with recId 0 is built for it, so the
                                    // child opens in form mode for a new record.
                                    int surfaceId = 0;
                                    int.TryParse(Request.QueryString["s"], out surfaceId);
                                    if (surfaceId > 0)
                                    {
                                        foreach (oSurface item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
                                        {
                                            var _childSurface = item;

                                            var _childSurfaceItem = new oSurfaceItem();
                                            _childSurfaceItem.recId = 0;
                                            _childSurfaceItem.surfaceId = _childSurface.recId;

                                            var _childSurfaceParcel = new oSurfaceControlParcel();
                                            _childSurfaceParcel.SurfaceApp = _childSurface;
                                            _childSurfaceParcel.SurfaceAppItem = _childSurfaceItem;
                                            _childSurfaceParcel.IsView = isView;

                                            //if it has a surface id then its a child within a child (name carry over, poor naming song and dance)
                                            var _surfaceItemId = 0;
                                            if (Request.QueryString["t"] != null && Request.QueryString["t"] != string.Empty)
                                                int.TryParse(Request.QueryString["t"], out _surfaceItemId);


                                            if (_surfaceItemId > 0)
                                            {
                                                foreach (oSurfaceItem s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _surfaceItemId.ToString(), "", "pal_"))
                                                {
                                                    var _realSurface = s;

                                                    // _surfaceItem here is the item looked up from i, so
                                                    // the parent context matches the c branch above.
                                                    _childSurfaceParcel.ParentSurfaceId = _surfaceItem.surfaceId;
                                                    _childSurfaceParcel.ParentSurfaceItemId = _surfaceItem.recId;

                                                    _childSurfaceParcel.ChildParentSurfaceId = _realSurface.surfaceId;
                                                    _childSurfaceParcel.ChildParentSurfaceItemId = _realSurface.recId;

                                                    _childSurfaceParcel.IsChildSurface = true;
                                                    _childSurfaceParcel.IsSubChildSurface = true;
                                                    _childSurfaceParcel.IsClone = false; ;
                                                }
                                            }
                                            else
                                            {
                                                _childSurfaceParcel.ParentSurfaceId = _surfaceItem.surfaceId;
                                                _childSurfaceParcel.ParentSurfaceItemId = _surfaceItem.recId;
                                                _childSurfaceParcel.ChildParentSurfaceId = 0;
                                                _childSurfaceParcel.ChildParentSurfaceItemId = 0;
                                                _childSurfaceParcel.IsChildSurface = true;
                                                _childSurfaceParcel.IsSubChildSurface = false;
                                                _childSurfaceParcel.IsClone = false;
                                            }
                                                

                                            Session["SurfaceControlParcel"] = _childSurfaceParcel;
                                            Session["childAppName"] = _childSurface.name;
                                            // Unlike the c branch, which goes to mode=view, a
                                            // surface named by s always redirects to mode=form.
                                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                            return;
                                        }
                                    }
                                }
                                #endregion

                            }
                        }
                        #endregion
                        #region form
                        else
                        {
                            // Form branch: i is present without both c and v. A positive id opens
                            // that item in view mode; anything else opens a blank form.
                            int surfaceItemId = 0;
                            int.TryParse(Request.QueryString["i"], out surfaceItemId);

                            if (surfaceItemId > 0)
                            {
                                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_"))
                                {
                                    this.SurfaceAppItem = item;
                                    this.SurfaceAppItemId = item.recId;
                                    this.ActiveTabPanel = string.Empty;
                                    // isWizzard is cleared on the shared SurfaceApp object itself
                                    // before it is placed in the parcel, so the next load sees it
                                    // off.
                                    this.SurfaceApp.isWizzard = false;

                                    var _parcel = new oSurfaceControlParcel();
                                    _parcel.SurfaceApp = this.SurfaceApp;
                                    _parcel.SurfaceAppItem = item;
                                    // The current parent and child context is copied from the
                                    // control's properties into the parcel; on a first load with
                                    // no session parcel these hold whatever the properties already
                                    // carry.
                                    _parcel.ParentSurfaceId = this.ParentSurfaceId;
                                    _parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                    _parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                    _parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                    _parcel.IsChildSurface = this.IsChildSurface;
                                    _parcel.IsSubChildSurface = this.IsSubChildSurface;
                                    _parcel.IsClone = this.IsClone;

                                    Session["SurfaceControlParcel"] = _parcel;
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                                    // Returns after the first matching item; if no record matches,
                                    // nothing redirects and the grid is shown instead.
                                    return;
                                }
                            }
                            else
                            {
                                // A non-positive or non-numeric i (for example "0" or "new")
                                // builds a blank item with recId 0 for the current surface and
                                // redirects to the form to add one.
                                oSurfaceItem _surfaceItem = new oSurfaceItem();
                                _surfaceItem.recId = 0;
                                _surfaceItem.surfaceId = SurfaceApp.recId;

                                var _parcel = new oSurfaceControlParcel();
                                _parcel.SurfaceApp = this.SurfaceApp;
                                _parcel.SurfaceAppItem = _surfaceItem;
                                _parcel.ParentSurfaceId = this.ParentSurfaceId;
                                _parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                _parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                _parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                _parcel.IsChildSurface = this.IsChildSurface;
                                _parcel.IsSubChildSurface = this.IsSubChildSurface;
                                _parcel.IsClone = this.IsClone;

                                Session["SurfaceControlParcel"] = _parcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                return;
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #endregion

                    // Reached only when no redirect has returned. Item selection is reset so the
                    // grid starts with nothing selected and no tab open.
                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true;
                    this.SurfaceAppItem = null;
                    this.SurfaceAppItemId = 0;
                    this.SurfaceAppGridEditTypeId = 0;
                    this.ActiveTabPanel = string.Empty;

                    #region intitial pagination and default pages

                    // Defaults are page 0 and 50 rows; a positive pagingCount replaces the limit.
                    int dataBoundPage = 0;
                    int dataBoundLimit = 50; // default to 50 entry

                    if (MainGridOptions.pagingCount > 0)
                    {
                        dataBoundLimit = MainGridOptions.pagingCount;

                        // The dropdown is synced only if it has an entry equal to pagingCount.
                        // Example: pagingCount 25 with entries 10, 50 and 100 binds 25 rows here,
                        // but the dropdown keeps its own selection, which the paging handlers
                        // later read as the limit.
                        if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                            ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
                    }

                    // Non-mimic users are compared on userType and mimic users on mimicUserType.
                    // Example: with addAccessType 3, a non-mimic user of type 4 sees New, while a
                    // mimic user whose mimicUserType is 2 does not.
                    btnNew.Visible = ((_user.userType >= MainGridOptions.addAccessType && _user.userType != (int)uiControlEnums.Accesslevel.Mimic) || (_user.mimicUserType >= MainGridOptions.addAccessType && _user.userType == (int)uiControlEnums.Accesslevel.Mimic)) ? true : false;


                    // Filters are bound with false first. For the STUD-1 setup on the Profiles
                    // surface, a preselection is applied and the filters rebound with true, both
                    // before the grid is bound.
                    BindSurfaceGridColumnFilters(false);

                    // preselect current student only
                    if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles")
                    {
                        STUD1_PreSelectProfilesFilter();
                        BindSurfaceGridColumnFilters(true);
                    }

                    BindSurfaceGrid(dataBoundPage, dataBoundLimit);

                    #endregion
                    #region bind form data? oddly organized

                    // Decides what replaces the grid: a form, the compare panel, or a view of a
                    // single item. A referred item, if any, is handled after that.
                    oSurface _surfaceEntry = SurfaceApp;
                    _parcelEntry = new oSurfaceControlParcel();

                    var isAppItem = false;
                    // An item id left in session makes that item current and sets isAppItem. The
                    // key is removed whether or not a record matched.
                    if (utils.verifySession("surfaceItemId"))
                    {
                        // The break keeps only the first match.
                        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString(), "", "pal_"))
                        {
                            var _surfaceItem = item;

                            SurfaceAppItem = _surfaceItem;
                            SurfaceAppItemId = _surfaceItem.recId;
                            isAppItem = true;

                            break;
                        }

                        utils.disposeSession("surfaceItemId");
                    }

                    // isDefaultToForm is checked before isComparable and the row-limit rule, so a
                    // surface with both flags never shows the compare panel on load.
                    if (_surfaceEntry.isDefaultToForm)
                    {
                        var _appItem = new oSurfaceItem();
                        _appItem.surfaceId = _surfaceEntry.recId;
                        var _isView = false;

                        // Self users with an existing active, non-deleted linked item stay on the
                        // grid. Those without one lose the New button and go to the form, loaded
                        // with their latest active linked item if any exists.
                        if (_user.userType == (int)uiControlEnums.Accesslevel.Self)// calculate _selfAccount
                        {
                            // The criteria values are comma-joined in field order. Example:
                            // surface 7 and user 42 give "7,<Active value>,0,42", with the newest
                            // item first.
                            var _items = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,isDeleted,userLink", _surfaceEntry.recId + "," + (int)uiControlEnums.InputStatus.Active + ",0," + _user.recId, "dateCreated Desc", "pal_");
                            if (_items.Count > 0)
                            {
                                TogglePanels("pnlSurfaceGrid");
                                _isView = true;
                            }
                            else
                            {
                                btnNew.Visible = false;

                                // This lookup leaves out isDeleted, so it can also match deleted
                                // items; the break keeps the newest one.
                                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", _surfaceEntry.recId + "," + (int)uiControlEnums.InputStatus.Active + "," + _user.recId, "dateCreated Desc", "pal_"))
                                {
                                    var _surfaceItem = item;

                                    SurfaceAppItem = _surfaceItem;
                                    SurfaceAppItemId = _surfaceItem.recId;
                                    _appItem = _surfaceItem;

                                    break;
                                }

                                _parcelEntry.SurfaceApp = this.SurfaceApp;
                                _parcelEntry.SurfaceAppItem = _appItem;
                                _parcelEntry.ParentSurfaceId = this.ParentSurfaceId;
                                _parcelEntry.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                _parcelEntry.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                _parcelEntry.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                _parcelEntry.IsChildSurface = this.IsChildSurface;
                                _parcelEntry.IsSubChildSurface = this.IsSubChildSurface;
                                _parcelEntry.IsClone = this.IsClone;

                                Session["SurfaceControlParcel"] = _parcelEntry;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }

                        // Every non-Self user reaches this with _isView false, so surfaces that
                        // default to form always send them to a form with a blank item for the
                        // surface.
                        if (!_isView)
                        {
                            _parcelEntry.SurfaceApp = this.SurfaceApp;
                            _parcelEntry.SurfaceAppItem = _appItem;
                            _parcelEntry.ParentSurfaceId = this.ParentSurfaceId;
                            _parcelEntry.ParentSurfaceItemId = this.ParentSurfaceItemId;
                            _parcelEntry.ChildParentSurfaceId = this.ChildParentSurfaceId;
                            _parcelEntry.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            _parcelEntry.IsChildSurface = this.IsChildSurface;
                            _parcelEntry.IsSubChildSurface = this.IsSubChildSurface;
                            _parcelEntry.IsClone = this.IsClone;

                            Session["SurfaceControlParcel"] = _parcelEntry;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        }// adds
                    }
                    else if (_surfaceEntry.isComparable)
                    {
                        // Comparable surfaces show the compare panel with its dropdowns filled,
                        // plus a link back to the grid view.
                        BindCompareDropdowns(_surfaceEntry, "");

                        lnkGridView.Visible = true;

                        TogglePanels("pnlSurfaceCompare");
                    }
                    else if ((this.RowLimit == 1 || isAppItem) && SurfaceAppItem != null)
                    {
                        _parcelEntry.SurfaceApp = this.SurfaceApp;
                        _parcelEntry.SurfaceAppItem = this.SurfaceAppItem;
                        _parcelEntry.ParentSurfaceId = this.ParentSurfaceId;
                        _parcelEntry.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        _parcelEntry.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        _parcelEntry.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        _parcelEntry.IsChildSurface = this.IsChildSurface;
                        _parcelEntry.IsSubChildSurface = this.IsSubChildSurface;
                        _parcelEntry.IsClone = this.IsClone;

                        Session["SurfaceControlParcel"] = _parcelEntry;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                    else
                        TogglePanels("pnlSurfaceGrid");

                    // Checked after all the branches above, even when they already redirected,
                    // because Redirect(url, false) keeps running. A referred item overwrites the
                    // session parcel and sends the user to that item's form.
                    if (utils.verifySession("referItem"))
                    {
                        // int.Parse throws on a non-numeric value, which the catch turns into a
                        // redirect to /error.
                        var _referItemId = int.Parse(Session["referItem"].ToString());

                        utils.disposeSession("referItem");

                        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _referItemId.ToString(), "", "pal_"))
                        {
                            var _referItem = item;

                            isAppItem = true;

                            _parcelEntry.SurfaceApp = this.SurfaceApp;
                            _parcelEntry.SurfaceAppItem = _referItem;
                            _parcelEntry.ParentSurfaceId = this.ParentSurfaceId;
                            _parcelEntry.ParentSurfaceItemId = this.ParentSurfaceItemId;
                            _parcelEntry.ChildParentSurfaceId = this.ChildParentSurfaceId;
                            _parcelEntry.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            _parcelEntry.IsChildSurface = this.IsChildSurface;
                            _parcelEntry.IsSubChildSurface = this.IsSubChildSurface;
                            _parcelEntry.IsClone = this.IsClone;

                            Session["SurfaceControlParcel"] = _parcelEntry;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);

                            break;
                        }
                    }
                    #endregion
                }

                // Runs on every load, postbacks included; on a first load it was just zeroed, so
                // the grid options' edit type is always applied there.
                if (this.SurfaceAppGridEditTypeId <= 0)
                {
                    this.SurfaceAppGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #region pagination events
    /// <summary>
    /// A page size change rebinds at the page number held in the hidden field (0 if empty or not
    /// numeric) with the newly chosen size.
    /// </summary>
    protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e)
    {
        int dataBoundPage = 0;
        int.TryParse(txbPageNumber.Value, out dataBoundPage);

        // Dropdown values must be integers; anything else throws, and this handler has no catch.
        int dataBoundLimit = int.Parse(ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(dataBoundPage, dataBoundLimit);
    }

    /// <summary>
    /// The total count is parsed back from the count label and held as a decimal, so the page ratio
    /// keeps its fraction instead of rounding down.
    /// </summary>
    protected void btnPageNext_Click(object sender, EventArgs e)
    {
        decimal _totalCount = 0;
        int totalCount = 0;
        int.TryParse(lblCount.Text, out totalCount);
        _totalCount = totalCount;

        int dataBoundPage = 0;
        int.TryParse(txbPageNumber.Value, out dataBoundPage);

        int dataBoundLimit = int.Parse(ddSurfaceEntries.SelectedValue);

        // A zero or unreadable count makes the button do nothing.
        if (_totalCount > 0)
        {
            // Example with 120 rows and limit 50, ratio 2.4: pages 0 and 1 pass 0 < 2.4 and 1 <
            // 2.4; page 2 passes 1 < 2.4; page 3 passes 2 < 2.4; page 4 stops at 3 < 2.4.
            if (dataBoundPage > 1)
            {
                if ((dataBoundPage - 1) < (_totalCount / dataBoundLimit))
                {
                    // The field shows the incremented page, while BindSurfaceGrid receives the
                    // value read before the increment.
                    txbPageNumber.Value = (dataBoundPage + 1).ToString();
                    BindSurfaceGrid(dataBoundPage, dataBoundLimit);
                }
            }
            else
            {
                if ((dataBoundPage) < (_totalCount / dataBoundLimit))
                {
                    txbPageNumber.Value = (dataBoundPage + 1).ToString();
                    BindSurfaceGrid(dataBoundPage, dataBoundLimit);
                }
            }
        }
    }

    /// <summary>
    /// Back works only above page 1. The field is decremented, but BindSurfaceGrid receives the
    /// value read before it: field 3 becomes 2 and the grid binds with 3.
    /// </summary>
    protected void btnPageBack_Click(object sender, EventArgs e)
    {
        int dataBoundPage = 0;
        int dataBoundLimit = int.Parse(ddSurfaceEntries.SelectedValue);
        int.TryParse(txbPageNumber.Value, out dataBoundPage);

        if (dataBoundPage > 1)
        {
            txbPageNumber.Value = (dataBoundPage - 1).ToString();
            BindSurfaceGrid(dataBoundPage, dataBoundLimit);
        }
    }
    /// <summary>
    /// Search rebinds the grid at the current page and size, then rebinds the filters with true.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        int dataBoundPage = 0;
        int.TryParse(txbPageNumber.Value, out dataBoundPage);
        int dataBoundLimit = int.Parse(ddSurfaceEntries.SelectedValue);

        BindSurfaceGrid(dataBoundPage, dataBoundLimit);
        BindSurfaceGridColumnFilters(true);
    }
    #endregion
    #region filtering events
    /// <summary>
    /// Rebinds only the filter controls; the grid keeps its current rows.
    /// </summary>
    protected void lnkRefreshFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceGridColumnFilters(true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Resets the filters with false, then reapplies the same STUD-1 Profiles preselection as the
    /// first load. The grid itself is not rebound here.
    /// </summary>
    protected void lnkRemoveFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceGridColumnFilters(false);

            // preselect current student only
            if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles")
            {
                STUD1_PreSelectProfilesFilter();
                BindSurfaceGridColumnFilters(true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Does the same as search, but inside a try so failures go to /error.
    /// </summary>
    protected void lnkFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            int dataBoundPage = 0;
            int.TryParse(txbPageNumber.Value, out dataBoundPage);
            int dataBoundLimit = int.Parse(ddSurfaceEntries.SelectedValue);

            BindSurfaceGrid(dataBoundPage, dataBoundLimit);
            BindSurfaceGridColumnFilters(true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region event callbacks
    /// <summary>
    /// uses ISurfaceBase method
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        // Does nothing without a SurfaceApp. Otherwise it builds a blank item with recId 0 for the
        // current surface, carries the current parent and child context in the parcel, and opens
        // the form.
        try
        {
            if (this.SurfaceApp != null)
            {
                oSurfaceItem _surfaceItem = new oSurfaceItem();
                _surfaceItem.recId = 0;
                _surfaceItem.surfaceId = this.SurfaceApp.recId;

                oSurfaceControlParcel _parcel = new oSurfaceControlParcel();
                _parcel.SurfaceApp = this.SurfaceApp;
                _parcel.SurfaceAppItem = _surfaceItem;
                _parcel.ParentSurfaceId = this.ParentSurfaceId;
                _parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                _parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                _parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                _parcel.IsChildSurface = this.IsChildSurface;
                _parcel.IsSubChildSurface = this.IsSubChildSurface;
                _parcel.IsClone = this.IsClone;

                Session["SurfaceControlParcel"] = _parcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Most of these are custom button events for header cta
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        // Every header button shares this handler: its ID picks the action, and its
        // CommandArgument carries the item id, converted with Convert.ToInt32. IDs not listed fall
        // through and do nothing.
        try
        {
            LinkButton linkButton = (LinkButton)sender;
            string name = linkButton.ID;
            string commandArg = linkButton.CommandArgument;
            switch (name)
            {
                #region sbf profile
                    case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    // Both button IDs produce the same report.
                    case "ProfileHeader_SBFCandidateReport":
                        {
                            // The hh specifier is 12-hour, so an item exported at 02:05 and at
                            // 14:05 on the same day gets the same name,
                            // SBF_<arg>_<yyyy-MM-dd>-02-05.pdf, and the later file takes that
                            // path.
                            string _html = xSurfaceCustomMethod.GenerateSBFProfileReport(SurfaceApp.recId, Convert.ToInt32(commandArg));
                            string _filename = "SBF_" + commandArg + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                            string _uploadFolder = HttpContext.Current.Server.MapPath("~/upload/documents/");
                            
                            // The upload folder is validated before the PDF is written into it.
                            utils.validateFolder(_uploadFolder);

                            // The file is streamed only if conversion reports success; otherwise
                            // the postback simply renders the page again.
                            if (utils.ConvertHTMLToPDFFile(_html, _uploadFolder + _filename, true, "", "", false, ""))
                            {
                                Response.Clear();
                                Response.ContentType = "Application/pdf";
                                Response.BufferOutput = true;
                                Response.AppendHeader("Content-Disposition", "attachment; filename=" + _filename);
                                Response.TransmitFile(_uploadFolder + _filename);
                                Response.Flush();

                                // SuppressContent and CompleteRequest stop the page's own markup
                                // from being appended after the PDF bytes.
                                Response.SuppressContent = true;
                                ApplicationInstance.CompleteRequest();
                            }
                            break;
                        }
                #endregion
                #region dictated
                    // Finds the Boolean field named PatientProfileHeader_Dictated on this surface
                    // and flips its stored value for the item in CommandArgument. It then saves
                    // the value, refreshes the item's query-table copy and recolours the button to
                    // match.
                    case "PatientInformation_PatientDetails_Dictated":
                        {
                            // The button text is blanked, so only its colour class shows the
                            // state.
                            linkButton.Text = " ";
                            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName",(int)uiControlEnums.SurfaceFieldTypes.Boolean + "," + SurfaceApp.recId + ",PatientProfileHeader_Dictated", "", "pal_"))
                            {
                                foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId",SurfaceApp.recId + "," + commandArg + "," + surfaceField.recId,"","pal_"))
                                {
                                    surfaceFieldData.surfaceFieldValueBool = !surfaceFieldData.surfaceFieldValueBool;
                                    xData.UpdateTyped("recId", surfaceFieldData.recId.ToString(), typeof(oSurfaceFieldData), surfaceFieldData, "pal_");
                                    xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(commandArg), false, false);
                                    if (surfaceFieldData.surfaceFieldValueBool)
                                    {
                                        // Both classes are removed before one is added, so the
                                        // button ends with exactly one of them whatever it had
                                        // before.
                                        linkButton.RemoveCssClass("btn-danger");
                                        linkButton.RemoveCssClass("btn-success");
                                        linkButton.AddCssClass("btn-success");
                                    }
                                    else
                                    {
                                        linkButton.RemoveCssClass("btn-success");
                                        linkButton.RemoveCssClass("btn-danger");
                                        linkButton.AddCssClass("btn-danger");
                                    }
                                }
                            }
                            break;
                        }
                        #endregion
                        #region sent
                    // Same toggle as the Dictated case, but on the PatientProfileHeader_Sent
                    // field.
                    case "PatientInformation_PatientDetails_Sent":
                        {
                            linkButton.Text = " ";
                            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", (int)uiControlEnums.SurfaceFieldTypes.Boolean + "," + SurfaceApp.recId + ",PatientProfileHeader_Sent", "", "pal_"))
                            {
                                foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", SurfaceApp.recId + "," + commandArg + "," + surfaceField.recId, "", "pal_"))
                                {
                                    surfaceFieldData.surfaceFieldValueBool = !surfaceFieldData.surfaceFieldValueBool;
                                    xData.UpdateTyped("recId", surfaceFieldData.recId.ToString(), typeof(oSurfaceFieldData), surfaceFieldData, "pal_");
                                    xData.SaveSurfaceItemToQueryTable(SurfaceApp.recId, Convert.ToInt32(commandArg), false, false);
                                    if (surfaceFieldData.surfaceFieldValueBool)
                                    {
                                        linkButton.RemoveCssClass("btn-danger");
                                        linkButton.RemoveCssClass("btn-success");
                                        linkButton.AddCssClass("btn-success");
                                    }
                                    else
                                    {
                                        linkButton.RemoveCssClass("btn-success");
                                        linkButton.RemoveCssClass("btn-danger");
                                        linkButton.AddCssClass("btn-danger");
                                    }
                                }
                            }
                            break;
                        }
                        #endregion
                }
            }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches to the grid panel, clears any earlier bulk update result, refreshes the bulk update
    /// panel, then opens the bulk update modal on the client.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");

        //reset modal
        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;
        upBulkUpdate.Update();

        // The startup script runs in the browser once the response loads; the key keeps it from
        // being registered twice in one response.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", @"$('#modBulkUpdate').modal('show');", true);
    }
    #endregion
}
