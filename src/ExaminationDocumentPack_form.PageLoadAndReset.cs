using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Web;
using System.Data;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Clears every field on the surface form back to its empty or default state, one pass per
    /// field type, where the type comes from surfaceFieldTypeId on each MainFieldTable row.
    /// Controls are looked up by the field name and skipped when not found, so a field row with no
    /// matching control is ignored.
    /// </summary>
    private void ResetControls()
    {
        try
        {
            // Every row must have a non-null integer surfaceFieldTypeId, because Field<int> throws
            // on a DBNull value and the catch below would then send the user to the error page.
            EnumerableRowCollection<DataRow> fields = MainFieldTable.AsEnumerable();

            // labels
            foreach (DataRow label in fields.Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
            {
                string name = label["surfaceFieldName"].ToString();
                // Label controls are named "lbl" + field name + "Value", so a field called Surname
                // is looked up as lblSurnameValue.
                Label lbl = (Label)pnlSurfaceForm.FindControl("lbl" + name + "Value");
                if (lbl != null) lbl.Text = string.Empty;
            }
            // textboxes
            foreach (DataRow textbox in fields.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text)).ToList())
            {
                string name = textbox["surfaceFieldName"].ToString(); // get the field name
                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(name); // find the surface textbox control in the surface control
                if (txt != null) txt.Text = "";
            }
            // numboxes
            foreach (DataRow numbox in fields.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number)).ToList())
            {
                bool isControlled = false;
                // When isControlled cannot be parsed it stays false, and the box is simply cleared
                // like any other number box.
                bool.TryParse(numbox["isControlled"].ToString(), out isControlled);
                string name = numbox["surfaceFieldName"].ToString(); // get the field name
                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(name); // find the surface textbox control in the surface control
                // Controlled number boxes are not cleared. The current value goes up by one and
                // the box is locked, so a box holding 41 shows 42 after a reset. A box that is
                // empty or not numeric parses to 0 and shows 1.
                if (txt != null)
                    if (isControlled)
                    {
                        // get the number and increment it
                        int value = 0;
                        int.TryParse(txt.Text, out value);
                        value++;
                        txt.Enabled = false;
                        txt.Text = value.ToString();
                    }
                    else
                        txt.Text = "";
            }
            // decboxes
            foreach (DataRow decbox in fields.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList())
            {
                string name = decbox["surfaceFieldName"].ToString(); // get the field name
                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(name); // find the surface textbox control in the surface control
                if (txt != null) txt.Text = "";
            }
            // piclists
            foreach (DataRow piclist in fields.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.PickList)).ToList())
            {
                bool isCustomSource = false;
                bool.TryParse(piclist["isCustomSource"].ToString(), out isCustomSource);
                string name = piclist["surfaceFieldName"].ToString(); // get the field name
                piclist["surfaceFieldDisplay"].ToString();

                DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(name);
                // A picklist can have a companion text box named "reason" + field name, and it is
                // cleared together with the list.
                TextBox txtExt = (TextBox)pnlSurfaceForm.FindControl("reason" + name);
                if (txtExt != null) // clear the external source text box
                    txtExt.Text = "";
                if (ddl != null) // find the surface textbox control in the surface control
                {
                    // The list returns to its placeholder item when one exists, first trying the
                    // value "0" and then an empty value. If it has neither, the current selection
                    // is left as it is.
                    if (ddl.Items.FindByValue("0") != null) // there is a 'please select' item on the list, set to this to start with
                        ddl.SelectedValue = "0";
                    else if (ddl.Items.FindByValue("") != null)
                        ddl.SelectedValue = "";
                }
            }
            // mpiclists
            foreach (DataRow mpiclist in fields.Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ListBox)).ToList())
            {
                string name = mpiclist["surfaceFieldName"].ToString(); // get the field name
                ListBox lb = (ListBox)pnlSurfaceForm.FindControl(name);
                if (lb != null) lb.ClearSelection();
            }
            // dates
            foreach (DataRow date in fields.Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList())
            {
                string name = date["surfaceFieldName"].ToString(); // get the field name
                // bool.Parse throws on an empty or null defaultToCurrent, unlike the TryParse
                // calls used elsewhere, so every date field row needs this column set.
                bool defaultToCurrent = bool.Parse(date["defaultToCurrent"].ToString());
                string defaultValue = date["defaultValue"].ToString();
                int surfaceDateType = 0;
                int.TryParse(date["surfaceDateTypeId"].ToString(), out surfaceDateType);
                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(name); // find the surface date textbox control in the surface control
                if (txt != null)
                {
                    // Date type 2 gives "MMMM yyyy", for example "March 2024"; type 3 gives only
                    // the year; every other value falls back to day/month/year.
                    string formatType = "dd/MM/yyyy";
                    if (surfaceDateType == pNums.SurfaceDateType.MonthYear)
                        formatType = "MMMM yyyy"; // Month Year format
                    else if (surfaceDateType == pNums.SurfaceDateType.Year)
                        formatType = "yyyy"; // Year format

                    // Using the current date takes precedence over a stored default value. The
                    // stored default is written exactly as it is and is not reformatted.
                    if (defaultToCurrent)
                    {
                        txt.Text = DateTime.Now.ToString(formatType);
                    }
                    else if (defaultValue != "")
                    {
                        txt.Text = defaultValue;
                    }
                    else
                    {
                        txt.Text = "";
                    }
                }
            }
            // checkboxes
            foreach (DataRow checkbox in fields.Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBox)).ToList())
            {
                string name = checkbox["surfaceFieldName"].ToString(); // get the field name
                CheckBox cb = (CheckBox)pnlSurfaceForm.FindControl(name); // find the surface checkbox control in the surface control
                if (cb != null) cb.Checked = false;
            }
            // radiolists
            foreach (DataRow radiolist in fields.Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioButtonList)).ToList())
            {
                // whilst the list is bound the radio button comes out as selected since it has a default value
                string name = radiolist["surfaceFieldName"].ToString(); // get the list name
                RadioButtonList rb = (RadioButtonList)pnlSurfaceForm.FindControl(name); // find the surface radiolist control in the surface control
                TextBox txtExternal = (TextBox)pnlSurfaceForm.FindControl("reason" + name); // find the surface textbox control in the surface control

                RequiredFieldValidator rf = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + name); // find the validator
                if (rb != null)
                {
                    // Setting SelectedIndex to -1 clears the option that data binding selected by
                    // default. The companion reason box is cleared and disabled, and is only
                    // handled when the list itself is found.
                    rb.SelectedIndex = -1; // deselect the selected item
                    if (txtExternal != null)
                    {
                        txtExternal.Text = ""; // clear the external source text box
                        txtExternal.Enabled = false;
                    }
                }
            }
            // captions
            foreach (DataRow caption in fields.Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals(20)).ToList())
            {
                string name = caption["surfaceFieldName"].ToString(); // get the field name
                TextBox cap = (TextBox)pnlSurfaceForm.FindControl(name); // find the surface caption control in the surface control
                if (cap != null) cap.Text = "";
            }
            // addresses
            foreach (DataRow address in fields.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList())
            {
                string name = address["surfaceFieldName"].ToString(); // get the field name
                bool more = false;
                int i = 0;
                // Address lines are numbered text boxes, name1, name2 and so on. The loop stops at
                // the first missing number, so a gap in the numbering leaves the later lines
                // untouched, and it never goes past 50.
                do
                {
                    more = false;
                    i++;
                    TextBox txtAdd = (TextBox)pnlSurfaceForm.FindControl(name + i);
                    if (txtAdd != null)
                    {
                        txtAdd.Text = "";
                        more = true;
                    }
                } while (more == true && i < 50);
            }


            // checkboxlists
            foreach (DataRow checkblst in fields.Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList)).ToList())
            {
                string name = checkblst["surfaceFieldName"].ToString(); // get the field name
                Panel pnl = (Panel)pnlSurfaceForm.FindControl(name);

                if (pnl != null)
                    foreach (Control ctrl in pnl.Controls)
                        if (ctrl != null && ctrl.Controls.Count > 0)
                        {
                            // Each child of the checkbox-list panel is expected to hold its
                            // CheckBox as its first control. A matching text box named after the
                            // checkbox ID with "Text" on the end is cleared and disabled together
                            // with it.
                            Control ctrlNext = ctrl.Controls[0];
                            // The exact type check skips any control derived from CheckBox, not
                            // only other kinds of control.
                            if (ctrlNext.GetType() == typeof(CheckBox))
                            {
                                CheckBox chk = (CheckBox)ctrlNext;
                                chk.Checked = false;

                                TextBox txt = (TextBox)ctrl.FindControl(chk.ID + "Text");
                                if (txt != null)
                                {
                                    txt.Text = "";
                                    txt.Enabled = false;
                                }
                            }
                        }
            }
            // image
            foreach (DataRow image in fields.Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)).ToList())
            {
                string name = image["surfaceFieldName"].ToString();

                HtmlGenericControl imgDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(name + "Div");
                if (imgDiv != null)
                {
                    // Image fields are shown as a div background, so the reset points them back at
                    // the placeholder image.
                    string imageSource = "/images/placeholder.png";
                    imgDiv.Style.Add("background-image", "url(" + imageSource + ")");
                }
            }
        }
        catch (Exception e)
        {
            // Any failure is logged against the session user. The user is then redirected without
            // ending the response, so the rest of the page lifecycle still runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Applies conditional rules only for the field rows of type 28, passing each one to
    /// SetSurfaceControlState with the given item.
    /// </summary>
    private void RefreshControls(oSurfaceItem _item)
    {
        try
        {
            EnumerableRowCollection<DataRow> fields = MainFieldTable.AsEnumerable();
            foreach (DataRow fld in fields.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)enumSurfaceFieldType.MODELDROPDOWN)).ToList())
            {
                // apply conditional rules by cascading through to the follow on controls
                SetSurfaceControlState(_item, fld, null);
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Init(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// On the first request the form state is read from the SurfaceControlParcel session entry,
    /// which is removed once it has been read, so a refresh without a new parcel reloads the bare
    /// URL. A postback that finds no SurfaceApp stores a fresh parcel with an empty item and
    /// redirects back to the same URL.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        bool fillLastPage = false;
        try
        {
            if(!Page.IsPostBack)
            {
                // Clears any redirect left over from an earlier save before this form starts.
                utils.disposeSession("SaveSurfaceActionRedirect");

                if ((utils.verifySession("SurfaceControlParcel")))
                {
                    oSurfaceControlParcel controlParcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    SurfaceApp = controlParcel.SurfaceApp;
                    SurfaceAppItem = controlParcel.SurfaceAppItem;
                    SurfaceAppItemId = controlParcel.SurfaceAppItem.recId;
                    base.ParentSurfaceItemId = controlParcel.ParentSurfaceItemId;
                    ParentSurfaceId = controlParcel.ParentSurfaceId;
                    ChildParentSurfaceId = controlParcel.ChildParentSurfaceId;
                    ChildParentSurfaceItemId = controlParcel.ChildParentSurfaceItemId;
                    IsChildSurface = controlParcel.IsChildSurface;
                    IsSubChildSurface = controlParcel.IsSubChildSurface;
                    IsClone = controlParcel.IsClone;
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // With no parcel there is nothing to edit. The query string is removed and the
                    // page is requested again.
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                    return;
                }
            }

            // find and set the record type picklist first, here to populate the form on load 
            // only for 'new' records as no data will exist
            if (SurfaceApp != null)
                PopulateSurfaceFormContentType(SurfaceApp.recId);

            // binding the controls below doesn't allow the events to fire therefore controls do not work - this works!
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // The Click handler has to be attached on every request, postbacks included, or
            // ASP.NET will not raise the event. Registering the button as a full postback control
            // makes it bypass the asynchronous partial update.
            Button btnCandidateReport = pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;
            if (btnCandidateReport != null)
            {
                btnCandidateReport.Click += new EventHandler(surfaceButton_Click);
                scriptManager.RegisterPostBackControl(btnCandidateReport); // this is the simple code that that is needed
            }

            oUser usr = handler.ReturnUser();
            if (SurfaceApp != null)
            {
                if (SurfaceApp.isWizzard)
                {
                    // override the wizard layout and edit single item if an admin is updating the item
                    // portal user will still have the same layout as always, ie. wizard
                    oSetup lSetup = handler.ReturnSetup(false);
                    ArrayList _tabs = new ArrayList();

                    // Once the wizard has been completed, the layout override below no longer
                    // applies and the other branch always runs.
                    if (SurfaceAppItem != null)
                        fillLastPage = SurfaceAppItem.isWizardCompleted;

                    // A user of type 1 or the GLOB-1 setup gets tabs that leave out fields hidden
                    // from the wizard (isHiddenFromWizzard = 0). The wizard buttons are only shown
                    // when more than one tab remains.
                    if (!fillLastPage && (usr.userType == 1 || lSetup.code == "GLOB-1"))
                        {
                            // find the tabs to see if its a wizzard or not
                            _tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                                                    "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard",
                                                                    SurfaceApp.recId.ToString() + ",1,0,1,0",
                                                                    "sequence", "pal_", false);
                            // if tabs are found display the wizzard buttons as well as the standard buttons and toggle the wizard
                            if (_tabs.Count > 1)
                            {
                                pnlWizzardButtons.Visible = true;
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = false;
                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;
                            }
                            else
                            {
                                // tab buttons used regardless but only change the wizzard based on the volume of the tabs bool variable
                                if (lSetup.code == "SHOU-1" && usr.userType < 2)
                                {
                                    pnlFormButtons.Visible = false;
                                    pnlFormButtonsSingleItem.Visible = true;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = false;
                                    lnkRefresh.Visible = false;
                                    lnkBack.Visible = false;
                                    btnSaveSingle.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                    btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                }
                                else
                                {
                                    pnlFormButtons.Visible = true;
                                    pnlFormButtonsSingleItem.Visible = false;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = true;
                                    lnkRefresh.Visible = true;
                                    lnkBack.Visible = true;
                                    btnSave.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                    btnSaveAndNew.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                    btnSaveBack.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                    btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                    btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                    btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                }
                            }
                        }
                        else
                        {
                            // find the tabs to see if its a wizzard or not - this is ignoring the isHiddenFromWizVisibility
                            _tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                                                    "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                                                    SurfaceApp.recId.ToString() + ",1,0,1",
                                                                    "sequence", "pal_", false);
                            // if only one tab is found, there is no wizzard
                            SetTabsVisible(_tabs, false);

                            // tab buttons used regardless but only change the wizzard based on the volume of the tabs bool variable
                            if (lSetup.code == "SHOU-1" && usr.userType < 2)
                            {
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = true;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;
                                btnSaveSingle.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                            }
                            else
                            {
                                pnlFormButtons.Visible = true;
                                pnlFormButtonsSingleItem.Visible = false;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = true;
                                lnkRefresh.Visible = true;
                                lnkBack.Visible = true;
                                btnSave.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                btnSaveAndNew.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                btnSaveBack.ValidationGroup = ""; // set this to no validation at first, the scenario being checked elsewhere
                                btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                                btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();"; // forces the rules to be applied to the wizard tabs
                            }
                        }
                }
                else
                {
                    // buttons are always the same regardless of the wizzard status
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                    // Forms that are not wizards still use the tabs, laid out without wizard
                    // navigation.
                    ArrayList _tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                                                    "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                                                    SurfaceApp.recId.ToString() + ",1,0,1",
                                                                    "sequence", "pal_", false);
                    // if only one tab is found, there is no wizzard
                    SetTabsVisibleNoWizard(_tabs, true);
                }

                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;

                    // populate the controls with any existing data to change the details.  If its a new item recordId will equal zero
                    if (SurfaceAppItem != null)
                        if (SurfaceApp.isPublished)
                        {
                            btnSaveDraft.Visible = false; // set the save draft button to be hidden as its only available on publish
                            // A recId of 0 marks a new item, which the populate methods receive as
                            // their second argument.
                            PopulateSurfaceFormCustom(SurfaceAppItem, SurfaceAppItem.recId == 0);
                        }
                        else
                            PopulateSurfaceForm(SurfaceAppItem, SurfaceAppItem.recId == 0);

                    // set the variables for reuse later
                    oSurface lSurfaceApp = SurfaceApp;

                    // binding the controls below doesn't allow the events to fire therefore controls do not work - this works!
                    ScriptManager scriptManagerInfo = ScriptManager.GetCurrent(Page);
                    // This is a different button from the one registered above, looked up inside
                    // its update panel; on postbacks it is wired again in the else branch below.
                    UpdatePanel upApplicantInfo = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    if (upApplicantInfo != null)
                    {
                        Button btnCandidateRpt = upApplicantInfo.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;
                        if (btnCandidateRpt != null)
                        {
                            btnCandidateRpt.Click += new EventHandler(surfaceButton_Click);
                            scriptManagerInfo.RegisterPostBackControl(btnCandidateRpt); // this is the simple code that that is needed
                        }
                    }

                    // only show the inline options if the user has admin previlages
                    if ((usr.userType > 2 && usr.userType != (int)enumUserSecurityLevel.CANDIDATE) ||
                        (usr.mimicUserType > 2 && usr.userType == (int)enumUserSecurityLevel.CANDIDATE))
                    {
                        CheckBox chkInLine = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (chkInLine != null)
                            chkInLine.Visible = true;

                        // hold the state of the grid, ie. if its in inline mode after update its kept in that state use this session variable
                        if (utils.verifySession("Inline"))
                        {
                            // get an item id object before calling out
                            oSurfaceItem mItem = new oSurfaceItem();
                            mItem.surfaceId = lSurfaceApp.recId;

                            IEnumerator enumerator = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(), "", "pal_", false).GetEnumerator();
                            {
                                while (enumerator.MoveNext())
                                {
                                    oSurfaceItem x = (oSurfaceItem)enumerator.Current;
                                    break;
                                }
                            }

                            EnableInlineButtons(true); // enable the inline buttons in case theyre not
                            // This reaches chkInLine without a null check, so the page has to
                            // contain chkToggleLayout for this path to work.
                            chkInLine.Checked = true;
                            utils.disposeSession("Inline");
                        }
                        else
                        {
                            EnableInlineButtons(false);
                            chkInLine.Checked = false;
                        }
                    }
                    else
                    {
                        // always off
                        chkToggleLayout.Visible = false;
                        EnableInlineButtons(false);
                    }
                }
                else
                {
                    UpdatePanel upApplicantInfo = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    Button btnCandidateRpt = upApplicantInfo != null ? upApplicantInfo.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (btnCandidateRpt != null)
                    {
                        btnCandidateRpt.Click += new EventHandler(surfaceButton_Click);
                        scriptManager.RegisterPostBackControl(btnCandidateRpt);
                    }

                    // maintain the tab between post backs if the tabs are no longer available - it will mess up the tab display otherwise
                    if (!fillLastPage && SurfaceApp.isWizzard && ActiveTabPanel != null && ActiveTabPanel != string.Empty)
                    {
                        ArrayList _tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                                                   "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                                                   SurfaceApp.recId.ToString() + ",1,0,1",
                                                                   "sequence", "pal_", false);
                        MaintainActiveTab(_tabs, false);
                    }
                }

                // set the grid options
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    int gridEdit = 1; // default to popup
                    gridEdit = MainGridOptions.surfaceGridEditTypeId;
                    SurfaceAppGridEditTypeId = gridEdit;
                }

                upSurface.Update();
            }
            else
            {
                // redirect to top of page rather than by hash as won't work due to the complexity added for bookmarks to work, also improves debugging
                oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
                controlParcel.SurfaceApp = SurfaceApp;
                controlParcel.SurfaceAppItem = new oSurfaceItem();
                controlParcel.ParentSurfaceId = ParentSurfaceId;
                controlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                controlParcel.IsChildSurface = IsChildSurface;
                controlParcel.IsSubChildSurface = IsSubChildSurface;
                controlParcel.IsClone = IsClone;
                Session["SurfaceControlParcel"] = controlParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            // reload the surface, get out of edit mode as well
            if (SurfaceApp != null)
                NewItem();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");

        // reset the result stuff
        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;
        upBulkUpdate.Update();
        // Opens the Bootstrap bulk-update modal on the client once the partial postback completes.
        ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // When the bulk-update panel has no field controls, the modal is shown again with a
            // message and nothing else runs.
            if (pnlBulkUpdate.Controls.Count <= 0)
            {
                TogglePanels("pnlSurfaceGrid");
                pnlBulkUpdateResult.Visible = true;
                lblBulkUpdateResult.Text = "No fields to update.";
                // Any leftover backdrop and the modal-open class are removed before the modal is
                // shown again, so backdrops do not stack up after a partial postback.
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
                return;
            }

            bool result = false;
            int count = 0;
            ArrayList _items = null;
            pnlBulkUpdateResult.Visible = true;
            // count starts at zero and nothing shown here changes it, so this branch is the one
            // taken.
            if (count == 0)
                lblBulkUpdateResult.Text = "No items have been selected.";
            else if (result)
            {
                ClearBulkUpdate(_items);
                lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
            }
            else
                lblBulkUpdateResult.Text = "Bulk update failed.";

            upBulkUpdate.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The repeater item is two parents above the link button, so the template has to
                // keep that nesting depth or this cast fails.
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                // CommandArgument has to hold an integer record id. A value that does not parse
                // throws, and the user is sent to the error page; an id of zero or less is
                // ignored.
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                    EditSurface(id, ri);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                    CloneSurface(id);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                {
                    Session["userLinkItemId"] = id;
                    // The control named userLink has to implement IControlBase. It reads
                    // userLinkItemId from the session when it reloads, and the modal ID ends with
                    // the surface name.
                    IControlBase pnlReload = (IControlBase)this.FindControl("userLink");
                    pnlReload.ReloadControl();

                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // In child rows the repeater item is the direct parent of the link button, one
                // level up instead of two.
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent;
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                {
                    Session["userLinkItemId"] = id;
                    IControlBase pnlReload = (IControlBase)this.FindControl("userLink");
                    pnlReload.ReloadControl();

                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lbttn = (LinkButton)sender;
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                {
                    // The loop acts on every item the query returns. ActiveTabPanel is reset so
                    // the wizard opens on its first tab.
                    IEnumerator enumerator = xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false).GetEnumerator();
                    {
                        while (enumerator.MoveNext())
                        {
                            oSurfaceItem x = (oSurfaceItem)enumerator.Current;
                            SurfaceAppItem = x;
                            SurfaceAppItemId = x.recId;
                            ActiveTabPanel = string.Empty; // default the wizzard back to the first tab

                            if (SurfaceApp.isPublished)
                                PopulateSurfaceFormCustom(x, false);
                            else
                                PopulateSurfaceForm(x, false);

                            // Age fields are recalculated from the loaded dates of birth, and the
                            // patient type is set, after the form has been populated.
                            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");

                            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                            SetPatientType("PatientType_PatientType_PatientType");
                            
                            if (SurfaceApp.isWizzard)
                            {
                                // In wizard mode the Finish button stays hidden until the user
                                // reaches the last tab.
                                btnFinish.Visible = false; // hide the finish button until the last tab
                                btnNext.Visible = true;
                            }
                            TogglePanels("pnlSurfaceForm");
                            if (SurfaceApp.isModal)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                    }
                }
            }
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
