/*
 * Drives the lifecycle of a surface form page. Page_Load restores the surface, item and
 * parent/child context from a one-shot session parcel. It then picks which button panels and tabs
 * show from the wizard setting, the user type and the setup code, and fills the form from the item
 * on the first request. When no surface is loaded, it stores a parcel holding an empty item and
 * redirects to the same URL without its query string, so the next GET takes the restore path.
 * ResetControls clears field controls found through the naming rules of MainFieldTable rows, and
 * the subject helpers fill the subject list and code.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Reflection;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// Returns field controls on pnlSurfaceForm to their empty or default state, with one pass per
    /// field type over MainFieldTable. Rows are matched by surfaceFieldTypeId, and controls are
    /// found by surfaceFieldName. A row whose control is not found is skipped, so fields missing
    /// from the panel cause no error. Each cast after FindControl assumes the control under that
    /// name has the type for its field type; a mismatch throws and ends in the catch block.
    /// </summary>
    void ResetControls()
    {
        try
        {
            // MainFieldTable is read once into a local. Each filter below uses Field<int>, which
            // throws when surfaceFieldTypeId is null in a row.
            System.Data.DataTable _fieldTable = MainFieldTable;
            //text label controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.Label)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // Label fields are found under lbl + field name + Value; for example, field Grade
                // is looked up as lblGradeValue.
                Label lblField = (Label)pnlSurfaceForm.FindControl("lbl" + ctrlName + "Value");
                if (lblField != null)
                    lblField.Text = string.Empty;
            }

            //normal textbox controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.TextBox)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // Plain text fields use the field name itself as the control ID.
                TextBox txtField = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                if (txtField != null)
                    txtField.Text = "";
            }

            //numeric textbox controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.NumericTextBox)).ToList())
            {
                bool isControlled = false;
                // TryParse leaves isControlled false when the column does not hold a boolean
                // string, so such a field is treated as uncontrolled and simply cleared.
                bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                TextBox numField = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                if (numField != null)
                {
                    if (isControlled)
                    {
                        int nextNumber = 0;
                        // A controlled number is not cleared but advanced from the value it shows.
                        // Text 7 becomes 8, and empty or non-numeric text parses to 0 and becomes
                        // 1. The box is then disabled so the user cannot edit the number in the
                        // browser.
                        int.TryParse(numField.Text, out nextNumber);
                        nextNumber++;
                        numField.Enabled = false;
                        numField.Text = nextNumber.ToString();
                    }
                    else
                        numField.Text = "";
                }
            }

            //decimal textbox controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.DecimalTextBox)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                TextBox decField = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                if (decField != null)
                    decField.Text = "";
            }

            //picklist controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.PickList)).ToList())
            {
                bool isCustomSource = false;
                // As with isControlled, a missing or non-boolean isCustomSource reads as false.
                bool.TryParse(fieldRow["isCustomSource"].ToString(), out isCustomSource);
                string ctrlName = (fieldRow["surfaceFieldName"].ToString());
                string ctrlDisplay = fieldRow["surfaceFieldDisplay"].ToString();
                // The list is cast as a DropDownList; the reason box below is handled whether or
                // not the list is found.
                DropDownList pckField = (DropDownList)pnlSurfaceForm.FindControl(ctrlName);

                // A picklist may have a companion reason box named reason + field name, which is
                // emptied here.
                TextBox reasonField = (TextBox)pnlSurfaceForm.FindControl("reason" + ctrlName);
                if (reasonField != null)
                    reasonField.Text = "";

                if (pckField != null)
                {
                    // The "0" item is the first choice, because lists filled by
                    // PopulateSubjectsFromLevel put "Select" with value "0" at the top. The empty
                    // value is tried next. If neither item exists, the selection is left as it is.
                    // A custom-source list is only cleared (its top item shows): the populate that
                    // follows binds it again, and a value set here would have to be in its new items.
                    if (isCustomSource)
                        pckField.ClearSelection();
                    else if (pckField.Items.FindByValue("0") != null)
                        pckField.SelectedValue = "0";
                    else if (pckField.Items.FindByValue("") != null)
                        pckField.SelectedValue = "";
                }
            }

            //multi-select picklist controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.MultiSelectBox)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // Multi-select fields are ListBoxes; ClearSelection leaves every item unselected.
                ListBox pckFieldMulti = (ListBox)pnlSurfaceForm.FindControl(ctrlName);
                if (pckFieldMulti != null)
                    pckFieldMulti.ClearSelection();
            }

            //date controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.DateTextBox)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // bool.Parse accepts only True or False (case-insensitive), so an empty or other
                // value throws and sends the whole reset to the catch block.
                bool defaultCurrent = bool.Parse(fieldRow["defaultToCurrent"].ToString());
                string defaultValue = fieldRow["defaultValue"].ToString();
                int dateTypeId = 0;
                // A missing or non-numeric surfaceDateTypeId gives 0, which matches neither
                // special type and keeps the day/month/year format.
                int.TryParse(fieldRow["surfaceDateTypeId"].ToString(), out dateTypeId);
                TextBox date = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                if (date != null)
                {
                    // Full dates use the day/month/year pattern, Month_Year uses the full month
                    // name with a four-digit year, and Year_Only uses the year alone.
                    string dateFormat = "dd/MM/yyyy";
                    if (dateTypeId == (int)pNums.DateType.Month_Year)
                        dateFormat = "MMMM yyyy";
                    else if (dateTypeId == (int)pNums.DateType.Year_Only)
                        dateFormat = "yyyy";

                    // Precedence: first the current time in the chosen format, then the row's
                    // defaultValue exactly as stored (not reformatted), then an empty box.
                    if (defaultCurrent)
                        date.Text = DateTime.Now.ToString(dateFormat);
                    else if (defaultValue != "")
                        date.Text = defaultValue;
                    else
                        date.Text = "";
                }
            }

            //checkbox controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.CheckBox)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // Single checkboxes are simply unchecked.
                CheckBox chkField = (CheckBox)pnlSurfaceForm.FindControl(ctrlName);
                if (chkField != null)
                    chkField.Checked = false;
            }

            //radiobutton controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.RadioButton)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();

                // Radio fields are RadioButtonLists; SelectedIndex -1 leaves no option chosen.
                RadioButtonList rblField = (RadioButtonList)pnlSurfaceForm.FindControl(ctrlName);

                TextBox reasonField = (TextBox)pnlSurfaceForm.FindControl("reason" + ctrlName);
                RequiredFieldValidator reasonfieldValidator = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + ctrlName); ;
                // The reason box is cleared and disabled only when its radio list exists, so it
                // stays disabled until something re-enables it.
                if (rblField != null)
                {
                    rblField.SelectedIndex = -1;
                    if (reasonField != null)
                    {
                        reasonField.Text = "";
                        reasonField.Enabled = false;
                    }
                }
            }

            //caption controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.Caption)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // Caption fields are stored in textboxes and cleared like plain text fields.
                TextBox txtField = (TextBox)pnlSurfaceForm.FindControl(ctrlName);
                if (txtField != null)
                    txtField.Text = "";
            }

            //address controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.AddressTypeControl)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();

                // Address fields are a numbered series of textboxes named field name + 1, field
                // name + 2 and so on. The loop clears them in order and stops at the first missing
                // number or after number 50. For example, Address1 to Address4 present and
                // Address5 absent gives five lookups and four clears.
                bool blnFound = false;
                int iCnt = 0;
                do
                {
                    blnFound = false;
                    iCnt++;

                    TextBox txtField = (TextBox)pnlSurfaceForm.FindControl(ctrlName + iCnt);
                    if (txtField != null)
                    {
                        txtField.Text = "";
                        blnFound = true;
                    }
                } while (blnFound && iCnt < 50);
            }

            //checkboxlist controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.CheckBoxList)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();
                // A checkbox-list field is a Panel whose child controls each wrap one item, with
                // the checkbox as the wrapper's first child.
                Panel pnlCheckBoxList = (Panel)pnlSurfaceForm.FindControl(ctrlName);

                if (pnlCheckBoxList != null)
                {
                    foreach (Control cbxLstCtrl in pnlCheckBoxList.Controls)
                    {
                        if (cbxLstCtrl != null && cbxLstCtrl.Controls.Count > 0)
                        {
                            Control ctrl = cbxLstCtrl.Controls[0];
                            // The type comparison is exact, so controls derived from CheckBox,
                            // such as RadioButton, are skipped.
                            if (ctrl.GetType() == typeof(CheckBox))
                            {
                                CheckBox cbxField = (CheckBox)ctrl;
                                cbxField.Checked = false;

                                // An item's free-text box is named checkbox ID + Text and is found
                                // through the wrapper. It is emptied and disabled together with
                                // its unchecked box.
                                TextBox otherField = (TextBox)cbxLstCtrl.FindControl(cbxField.ID + "Text");
                                if (otherField != null)
                                {
                                    otherField.Text = "";
                                    otherField.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }

            //image controls
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.ImageUpload)).ToList())
            {
                string ctrlName = fieldRow["surfaceFieldName"].ToString();

                // Image fields show through a div named field name + Div; its background is reset
                // to the placeholder image.
                HtmlGenericControl imgAttachment = (HtmlGenericControl)pnlSurfaceForm.FindControl(ctrlName + "Div");
                if (imgAttachment != null)
                {
                    string imgUrl = "/images/placeholder.png";
                    imgAttachment.Style.Add("background-image", "url(" + imgUrl + ")");
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged with a user alert. The redirect passes false, so the response is
            // not ended here and no ThreadAbortException is raised; the rest of the page lifecycle
            // still runs before the redirect reaches the browser.
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reapplies state only for ControlledField rows by passing the item and each row to
    /// SetSurfaceControlState; other field types are left as they are. The third argument is always
    /// null here.
    /// </summary>
    void RefreshControls(oSurfaceItem _item)
    {
        try
        {
            // Same table source as ResetControls, so both methods work over the same set of field
            // definitions.
            System.Data.DataTable _fieldTable = MainFieldTable;

            //controlled fields
            foreach (System.Data.DataRow fieldRow in _fieldTable.AsEnumerable().Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)framework_library.Enums.SurfaceFieldTypes.ControlledField)).ToList())
            {
                SetSurfaceControlState(_item, fieldRow, null);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the subject-name dropdown to the subjects of one level, sorted by name, with each
    /// row's itemID as the value.
    /// </summary>
    private void PopulateSubjectsFromLevel(int level)
    {
        try
        {
            System.Data.DataTable _dtTable;
            // The name column is aliased as Display so that DataTextField below can refer to it.
            _dtTable = xData.GetCustomTypedTable("Select itemID,Subjects_SubjectDetails_SubjectName As Display FROM publ_SubjectManagement Where Subjects_SubjectDetails_Level = '" + level + "' ORDER By Subjects_SubjectDetails_SubjectName ", false);

            this.SubjectOverview_SubjectInformation_SubjectName.DataSource = _dtTable;
            this.SubjectOverview_SubjectInformation_SubjectName.DataTextField = "Display";
            this.SubjectOverview_SubjectInformation_SubjectName.DataValueField = "itemID";
            this.SubjectOverview_SubjectInformation_SubjectName.DataBind();
            // The Select item with value 0 is inserted after DataBind so it sits above the bound
            // subjects; ResetControls selects this 0 item when it clears the list.
            this.SubjectOverview_SubjectInformation_SubjectName.Items.Insert(0, new ListItem("Select", "0"));
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("ExamAuthModeration:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the subject code of the first oSubjectManagement record whose itemID matches into the
    /// code textbox. The loop breaks after one record, and when nothing matches the textbox keeps
    /// its current text.
    /// </summary>
    private void PopulateSubjectsCodeFromSubject(int itemID)
    {
        try
        {
            foreach (oSubjectManagement _subject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubjectManagement), "itemID", itemID.ToString(), "", "publ_", false))
            {
                SubjectOverview_SubjectInformation_SubjectCode.Text = _subject.Subjects_SubjectDetails_SubjectCode;
                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("ExamAuthModeration:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }

    #region PAGE

    protected void Page_Init(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// On the first request it restores context, sets up buttons and tabs and fills the form. On
    /// postbacks it sets up buttons and tabs again and keeps the wizard's active tab instead of
    /// refilling. wizardCompleted starts false and is set from the item only in the wizard branch.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        bool wizardCompleted = false;
        try
        {
            if (!Page.IsPostBack)
            {
                // A leftover save-redirect marker is dropped on each fresh GET.
                utils.disposeSession("SaveSurfaceActionRedirect");
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    //retrieve from session
                    oSurfaceControlParcel sessionParcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    // The parcel is used once: after its values are copied into the page's
                    // properties it is removed from session, so each parcel serves a single page
                    // load.
                    this.SurfaceApp = sessionParcel.SurfaceApp;
                    this.SurfaceAppItem = sessionParcel.SurfaceAppItem;
                    this.SurfaceAppItemId = sessionParcel.SurfaceAppItem.recId; ;
                    this.ParentSurfaceItemId = sessionParcel.ParentSurfaceItemId;
                    this.ParentSurfaceId = sessionParcel.ParentSurfaceId;
                    this.ChildParentSurfaceId = sessionParcel.ChildParentSurfaceId;
                    this.ChildParentSurfaceItemId = sessionParcel.ChildParentSurfaceItemId;
                    this.IsChildSurface = sessionParcel.IsChildSurface;
                    this.IsSubChildSurface = sessionParcel.IsSubChildSurface;
                    this.IsClone = sessionParcel.IsClone;
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // Without a parcel, the request is sent back to the same path with everything
                    // from the first ? removed. The method returns at once, so nothing below runs
                    // for this request.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    return;
                }
            }

            //Load surface & check for wizzard mode
            if (this.SurfaceApp != null)
                PopulateSurfaceFormContentType(this.SurfaceApp.recId);

            //Register the buttons inside the UpdatePanel to trigger a postback
            ScriptManager manager = ScriptManager.GetCurrent(this.Page);
            // The lookup runs on every request because an event handler added in code is not kept
            // between requests. RegisterPostBackControl makes this button inside the UpdatePanel
            // do a full postback instead of a partial one.
            Button btnSBFCandidateReport2 = this.pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;
            if (btnSBFCandidateReport2 != null)
            {
                btnSBFCandidateReport2.Click += new EventHandler(surfaceButton_Click);
                manager.RegisterPostBackControl(btnSBFCandidateReport2);
            }

            //determine userType (admin,user,external)
            oUser _user = handler.ReturnUser();

            if (this.SurfaceApp != null)
            {
                if (this.SurfaceApp.isWizzard)
                {
                    oSetup _setup = handler.ReturnSetup();
                    System.Collections.ArrayList _tempFields = new System.Collections.ArrayList();
                    if (this.SurfaceAppItem != null)
                        wizardCompleted = this.SurfaceAppItem.isWizardCompleted;

                    // Wizard layout is offered only while the item's wizard is not completed and
                    // either the user type is 1 or the setup code is GLOB-1. Otherwise, the else
                    // branch loads every tab as a separate surface.
                    if (!wizardCompleted && (_user.userType == 1 || _setup.code == "GLOB-1"))//Admin or global enable
                    {
                        // Fetches active top-level Tab fields of this surface (parentId 0) that
                        // are not hidden from the wizard, ordered by sequence. The criteria values
                        // are a comma-joined string aligned with the comma-joined column names;
                        // for example, surfaceId 12 gives 12,1,0, then the Tab type id, then 0.
                        _tempFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard", SurfaceApp.recId + ",1,0," + (int)framework_library.Enums.SurfaceFieldTypes.Tab + ",0", "sequence", "pal_", false);
                        // More than one such tab gives wizard navigation. One tab or none falls
                        // through to the single-save or normal button sets.
                        if (_tempFields.Count > 1)
                        {
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;

                            this.lnkSave.Visible = false;
                            this.lnkRefresh.Visible = false;
                            this.lnkBack.Visible = false;
                        }
                        else if (_setup.code == "SHOU-1" && _user.userType < 2)//single save button only
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;

                            this.lnkSave.Visible = false;
                            this.lnkRefresh.Visible = false;
                            this.lnkBack.Visible = false;

                            // With the ValidationGroup cleared, the button validates only the
                            // default group, and the click first runs ValidateSurfaceWizardTabs.
                            // When that script returns false, the browser does not post back.
                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else//force single tab - behave like normal surface
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;

                            this.lnkSave.Visible = true;
                            this.lnkRefresh.Visible = true;
                            this.lnkBack.Visible = true;

                            // The same client-side validation hook as the single save is applied
                            // to all three save buttons of the normal panel.
                            btnSave.ValidationGroup = "";
                            btnSaveAndNew.ValidationGroup = "";
                            btnSaveBack.ValidationGroup = "";
                            btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }
                    else//wizzard disabled for user or already completed
                    {
                        //load all tabs as individual surfaces
                        _tempFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)framework_library.Enums.SurfaceFieldTypes.Tab, "sequence", "pal_", false);

                        #region SetTabsVisible
                        // Unlike the wizard query, this one also includes tabs hidden from the
                        // wizard. SetTabsVisible gets false here, while the plain surface below
                        // passes true to SetTabsVisibleNoWizard.
                        SetTabsVisible(_tempFields, false);
                        #endregion
                        if (_setup.code == "SHOU-1" && _user.userType < 2)//single save button only
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;

                            this.lnkSave.Visible = false;
                            this.lnkRefresh.Visible = false;
                            this.lnkBack.Visible = false;

                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;

                            this.lnkSave.Visible = true;
                            this.lnkRefresh.Visible = true;
                            this.lnkBack.Visible = true;

                            btnSave.ValidationGroup = "";
                            btnSaveAndNew.ValidationGroup = "";
                            btnSaveBack.ValidationGroup = "";
                            btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }
                }
                else
                {
                    //load single surface - old surface functionality where there are no tabs at all
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;

                    this.lnkSave.Visible = true;
                    this.lnkRefresh.Visible = true;
                    this.lnkBack.Visible = true;

                    // Surfaces without a wizard still query their Tab fields so
                    // SetTabsVisibleNoWizard can lay them out.
                    System.Collections.ArrayList _tempFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)framework_library.Enums.SurfaceFieldTypes.Tab, "sequence", "pal_", false);
                    #region SetTabsVisible
                    SetTabsVisibleNoWizard(_tempFields, true);
                    #endregion
                }

                if (!Page.IsPostBack)
                {
                    // On the first request the form and the New button start enabled, before the
                    // item decides how the form is filled.
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;
                    if (this.SurfaceAppItem != null)
                    {
                        //lock surface if published
                        if (this.SurfaceApp.isPublished)
                        {
                            // A published surface hides the draft save and fills through
                            // PopulateSurfaceFormCustom; an unpublished one uses
                            // PopulateSurfaceForm. In both cases the second argument is true only
                            // for an unsaved item (recId 0).
                            btnSaveDraft.Visible = false;
                            PopulateSurfaceFormCustom(this.SurfaceAppItem, this.SurfaceAppItem.recId == 0);
                        }
                        else
                        {
                            PopulateSurfaceForm(this.SurfaceAppItem, this.SurfaceAppItem.recId == 0);
                        }
                    }


                    //Load User Links or Populate default values (only for ADMINS)
                    #region User Links
                    //============================================================================
                    oSurface _surface = SurfaceApp;
                    //Register the buttons inside the UpdatePanel to trigger a postback
                    ScriptManager _manager = ScriptManager.GetCurrent(this.Page);
                    // This button has a different ID from the one registered earlier and is
                    // searched for inside the applicant-info UpdatePanel. On first requests it is
                    // wired here, and on postbacks in the else branch below.
                    UpdatePanel updatePanelApplicantInfo = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    if (updatePanelApplicantInfo != null)
                    {
                        Button btnSBFCandidateReport = updatePanelApplicantInfo.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;
                        if (btnSBFCandidateReport != null)
                        {
                            btnSBFCandidateReport.Click += new EventHandler(surfaceButton_Click);
                            _manager.RegisterPostBackControl(btnSBFCandidateReport);
                        }
                    }

                    //some debugging tools
                    if (_user.userType > 3 && _user.userType != (int)pNums.UserType.Mimic || (_user.mimicUserType > 3 && _user.userType == (int)pNums.UserType.Mimic))
                    {
                        //Show input control
                        CheckBox chkToggleLayout = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        // The condition above groups as (userType above 3 and not a mimic) or (a
                        // mimic whose mimicUserType is above 3), since && binds tighter than ||.
                        // Only those users see the layout toggle.
                        if (chkToggleLayout != null)
                            chkToggleLayout.Visible = true;

                        // An Inline session value holds an item recId. When it is present, the
                        // inline buttons are turned on and the toggle checked, and the value is
                        // removed so it affects one load only.
                        if (utils.verifySession("Inline"))
                        {
                            oSurfaceItem filter = new oSurfaceItem();
                            filter.surfaceId = _surface.recId;

                            oSurfaceItem _item = null;
                            // The first matching oSurfaceItem is kept and the loop stops.
                            foreach (oSurfaceItem _i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(), "", "pal_", false))
                            {
                                _item = _i; break;
                            }

                            EnableInlineButtons(true);
                            // chkToggleLayout is set only when it was found above.
                            if (chkToggleLayout != null)
                                chkToggleLayout.Checked = true;
                            utils.disposeSession("Inline");
                        }
                        else
                        {
                            EnableInlineButtons(false);
                            if (chkToggleLayout != null)
                                chkToggleLayout.Checked = false;
                        }

                    }
                    else
                    {
                        chkToggleLayout.Visible = false;
                        // For every other user the inline buttons are switched off.
                        EnableInlineButtons(false);
                    }
                    #endregion
                }
                else
                {
                    // On postbacks the applicant-info button must be wired again, since handlers
                    // added in code do not survive the round trip. The conditional returns null
                    // when the UpdatePanel is absent.
                    UpdatePanel updatePanelApplicantInfo = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    Button btnSBFCandidateReport = updatePanelApplicantInfo != null ? updatePanelApplicantInfo.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (btnSBFCandidateReport != null)
                    {
                        btnSBFCandidateReport.Click += new EventHandler(surfaceButton_Click);
                        manager.RegisterPostBackControl(btnSBFCandidateReport);
                    }

                    if (!wizardCompleted)
                    {
                        // The active tab is restored only for wizard surfaces that have a recorded
                        // ActiveTabPanel and an unfinished wizard. MaintainActiveTab receives all
                        // active top-level Tab fields, including ones hidden from the wizard.
                        if (this.SurfaceApp.isWizzard && this.ActiveTabPanel != null && this.ActiveTabPanel != string.Empty)
                        {
                            System.Collections.ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)framework_library.Enums.SurfaceFieldTypes.Tab, "sequence", "pal_", false);
                            MaintainActiveTab(tabFields);
                        }
                    }
                }

                // The grid edit type is read from MainGridOptions only while it is not yet set
                // (zero or below).
                if (this.SurfaceAppGridEditTypeId <= 0)
                {
                    this.SurfaceAppGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                }

                // Update pushes the changes made in this method to the browser on partial
                // postbacks.
                upSurface.Update();
            }
            else
            {
                //create control parcel
                oSurfaceControlParcel sessionParcel = new oSurfaceControlParcel();
                // With no surface loaded, a parcel is built from the current parent/child context
                // with a new empty item and stored in session. The page then redirects to its URL
                // without the query string, and the next GET takes the restore path at the top
                // with this parcel.
                sessionParcel.SurfaceApp = this.SurfaceApp;
                sessionParcel.SurfaceAppItem = new oSurfaceItem();
                sessionParcel.ParentSurfaceId = ParentSurfaceId;
                sessionParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                sessionParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                sessionParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                sessionParcel.IsChildSurface = IsChildSurface;
                sessionParcel.IsSubChildSurface = IsSubChildSurface;
                sessionParcel.IsClone = IsClone;
                Session["SurfaceControlParcel"] = sessionParcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }

        }
        catch (Exception ex)
        {
            // Handled as in ResetControls: logged with a user alert, then a redirect to the error
            // page that does not end the response.
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #region EVENTS

    /// <summary>
    /// Starts a new item through NewItem; nothing happens when no surface is loaded.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.SurfaceApp != null)
                NewItem();
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Switches to the grid panel and opens the bulk-update modal with an empty result area. The
    /// modal is opened by a startup script after the postback, and upBulkUpdate.Update sends the
    /// cleared result to the browser.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");

        this.lblBulkUpdateResult.Text = "";
        this.pnlBulkUpdateResult.Visible = false;
        upBulkUpdate.Update();
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // With no field controls in the bulk-update panel, the modal is shown again with a
            // message. The script first removes any leftover modal backdrop and the modal-open
            // class so reopening does not stack a second backdrop.
            if (pnlBulkUpdate.Controls.Count <= 0)
            {
                TogglePanels("pnlSurfaceGrid");

                this.pnlBulkUpdateResult.Visible = true;
                this.lblBulkUpdateResult.Text = "No fields to update.";
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
                return;
            }

            #region
            bool success = false;

            int entries = 0;

            System.Collections.ArrayList updateList = null;

            // The result text is chosen from the entry count and success flag: zero entries gives
            // the no-selection message, otherwise the success or failure message.
            this.pnlBulkUpdateResult.Visible = true;
            if (entries == 0)
                this.lblBulkUpdateResult.Text = "No items have been selected.";
            else if (success)
            {
                ClearBulkUpdate(updateList);
                this.lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
            }
            else
                this.lblBulkUpdateResult.Text = "Bulk update failed.";
            #endregion

            // The same backdrop cleanup and reopen as in the empty-panel case above.
            upBulkUpdate.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens a grid row for editing. The clicked LinkButton's grandparent is taken as the
    /// RepeaterItem, so the button must sit one container below the item. Its CommandArgument must
    /// be an integer, or int.Parse throws and the catch redirects to the error page; only ids above
    /// zero reach EditSurface.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // The type check is exact, so a sender that is a subclass of LinkButton is ignored.
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int item_ID = int.Parse(((LinkButton)sender).CommandArgument);
                if (item_ID > 0)
                    EditSurface(item_ID, item);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Uses the same sender and id handling as lnkEdit_Click but passes only the id, to
    /// CloneSurface; ids of zero or below are ignored.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int item_ID = int.Parse(((LinkButton)sender).CommandArgument);
                if (item_ID > 0)
                    CloneSurface(item_ID);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Stores the row id in Session as userLinkItemId before reloading the control with ID userLink
    /// through IControlBase, so the id is already in session when ReloadControl runs. The
    /// user-links modal is then opened by a startup script.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int item_ID = int.Parse(((LinkButton)sender).CommandArgument);
                if (item_ID > 0)
                {
                    Session["userLinkItemId"] = item_ID;
                    ((framework_business.IControlBase)this.FindControl("userLink")).ReloadControl();
                    // The modal ID is built from SurfaceApp.name; for example, a surface named
                    // Exams opens #modUserLinksExams.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + (this.SurfaceApp.name) + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// The child-grid version of lnkUserLink_Click. Here the button's direct parent is the
    /// RepeaterItem, so the link sits straight inside the item template, and the rest of the steps
    /// are the same.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent;
                int item_ID = int.Parse(((LinkButton)sender).CommandArgument);
                if (item_ID > 0)
                {
                    Session["userLinkItemId"] = item_ID;
                    ((framework_business.IControlBase)this.FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + (this.SurfaceApp.name) + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], userAlert: true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
