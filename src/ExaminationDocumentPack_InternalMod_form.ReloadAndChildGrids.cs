/*
 * Loads a surface record into the form and fills in the grids of its child surfaces. Reloading
 * shows or hides the layout toggle based on the user's type and fills the form from the published
 * or unpublished source. It then computes derived fields and switches panels. Child-grid binding
 * looks up the grid's placeholder controls by naming convention and loads the child rows from one
 * of several sources. It resets the aggregate totals before binding the repeater, may open the
 * first row for editing, and refreshes the matching UpdatePanel. A companion step walks field
 * parent links upward to record which tab should be active. Content-type labels get their HTML
 * from content records. Every private step logs any exception and redirects to /error without
 * ending the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using framework_business;
using framework_library;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using ASP;
using System.Web.Profile;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{

    public override void ReloadControl(oSurfaceItem item, Boolean isView, Boolean isNew, Boolean isPersisting = false)
    {
        oUser _user = handler.ReturnUser();

        // Nothing happens while persisting, or when the item has no positive recId and is not new,
        // so a postback that is saving leaves the controls as they are.
        if (!isPersisting && (item.recId > 0 || isNew))
        {
            // The toggle is hidden for user types up to 3 whatever the mimic type, because the
            // second clause holds whenever userType is not 5. For type 5 it is hidden only when
            // mimicUserType is at most 3. For example, userType 5 with mimicUserType 4 fails the
            // second clause, so the toggle is shown. Types 4 and above 5 always see it.
            if ((_user.userType <= 3 || _user.userType == 5) && (_user.mimicUserType <= 3 || _user.userType != 5))
            {
                //skip the panel
                chkToggleLayout.Visible = false;
                EnableInlineButtons(false);
            }
            else
                chkToggleLayout.Visible = true;
            // Published surfaces go through the custom populate path and the others through the
            // standard one. Both receive the same item and isNew flag.
            if (this.SurfaceApp.isPublished == true)
            { this.PopulateSurfaceFormCustom(item, isNew); }
            else
            { this.PopulateSurfaceForm(item, isNew); }

            //calc age for sample
            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");

            //calc age for new students
            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

            // The age calculations, the patient type and the panel toggle run after the form has
            // been populated, in this order.
            SetPatientType("PatientType_PatientType_PatientType");

            TogglePanels("pnlSurfaceForm");
        }

    }


    //save
    public override void SaveControl(Boolean finish, Boolean draft, Boolean closing)
    {
        // Saving is passed straight to PerformSave with the three flags unchanged.
        this.PerformSave(finish, draft, closing);
    }

    /// <summary>
    /// Resets to zero the running total and average for every field named by a grid aggregate of
    /// the given surface, then sums the supplied rows into them.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId) //SET TOTALS
    {
        try
        {
            // Both maps are edited as locals and assigned back to their properties before
            // sumDataTable runs.
            Dictionary<string, decimal> _totals = this.SurfaceGridTotals;
            Dictionary<string, decimal> _averages = this.SurfaceGridAverages;

            // Aggregates are reset only if some grid option of the surface has showAggregate set.
            // If several options do, the same keys are reset again, which gives the same result.
            foreach (oSurfaceGridOptions _gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_"))
            {
                if (_gridOptions.showAggregate)
                {
                    foreach (oSurfaceGridAggregate _gridAgg in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_"))
                    {
                        foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _gridAgg.surfaceFieldId.ToString(), "", "pal_"))
                        {
                            // Removing before Add keeps Add from throwing on a key that is already
                            // present, for example when the same child grid is bound a second
                            // time. In effect each key is overwritten with zero.
                            if (_totals.ContainsKey(_field.surfaceFieldName))
                            {
                                _totals.Remove(_field.surfaceFieldName);
                            }
                            _totals.Add(_field.surfaceFieldName, decimal.Zero);

                            if (_averages.ContainsKey(_field.surfaceFieldName))
                            {
                                _averages.Remove(_field.surfaceFieldName);
                            }
                            _averages.Add(_field.surfaceFieldName, decimal.Zero);
                        }
                    }
                }
            }

            this.SurfaceGridTotals = _totals;
            this.SurfaceGridAverages = _averages;
            // The sum is computed only after every aggregate key has been put back to zero.
            sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the response is not ended, so the rest of the page lifecycle
            // still runs after the error has been logged.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the grid for one child surface. It looks for Grid-type fields in MainFieldTable whose
    /// relationalSurface equals the child's name, and for each one handles its first parent row.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {

            // The whole field scan is repeated once for each entry in MainSurface.
            foreach (object o in this.MainSurface)
            {
                oSurface _surface = (oSurface)o;

                var table = this.MainFieldTable.AsEnumerable();
                foreach (DataRow fieldRow in (table.Where(a => a.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Grid && a.Field<string>("relationalSurface") == childSurface.name).ToList()))//childgrid
                {
                    bool _isControlled = false;
                    bool _isReadOnly = false;
                    // int.Parse throws on an empty or non-numeric surfaceId or parentId, and the
                    // outer catch then sends the user to the error page.
                    int _childSurfaceId = int.Parse(fieldRow["surfaceId"].ToString());
                    int _parentId = int.Parse(fieldRow["parentId"].ToString());
                    string _name = fieldRow["surfaceFieldName"].ToString();
                    string _relationalSurface = fieldRow["relationalSurface"].ToString();
                    string _relationalValues = fieldRow["relationalValues"].ToString();

                    bool _defaultToCurrent = false;
                    bool _isComparable = false;
                    // A flag that fails to parse stays false, so an empty cell counts as off.
                    bool.TryParse(fieldRow["defaultToCurrent"].ToString(), out _defaultToCurrent);


                    bool.TryParse(fieldRow["isControlled"].ToString(), out _isControlled);
                    bool.TryParse(fieldRow["isReadOnly"].ToString(), out _isReadOnly);
                    bool.TryParse(fieldRow["isComparable"].ToString(), out _isComparable);

                    // Only the first parent row is used, because the loop body always ends in a
                    // break.
                    foreach (DataRow _parentRow in (table.Where(a => a.Field<int>("recId") == _parentId).ToList()))
                    {

                        HtmlGenericControl _childDiv = null;
                        Panel _pnlGrid = null;
                        Panel _pnlCompare = null;
                        Panel _pnlForm = null;
                        UpdatePanel _pUpdate = null;
                        string _fieldName = _parentRow["surfaceFieldName"].ToString();

                        // Controls are found by name. The div is "div" plus the field name, and
                        // each panel is a prefix plus the app recId plus the name, so app recId 12
                        // and field Results give "pnlSurfaceGrid_12_Results". The UpdatePanel name
                        // uses the parent's field name instead.
                        if (pnlSurfaceForm.FindControl("div" + _name) != null)
                            _childDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + _name);
                        if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId.ToString() + "_" + _name) != null)
                            _pnlGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId.ToString() + "_" + _name);
                        if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + this.SurfaceApp.recId.ToString() + "_" + _name) != null)
                            _pnlCompare = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + this.SurfaceApp.recId.ToString() + "_" + _name);
                        if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + this.SurfaceApp.recId.ToString() + "_" + _name) != null)
                            _pnlForm = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + this.SurfaceApp.recId.ToString() + "_" + _name);
                        if (pnlSurfaceForm.FindControl("up" + _fieldName) != null)
                            _pUpdate = (UpdatePanel)pnlSurfaceForm.FindControl("up" + _fieldName);

                        

                        // With no placeholder div, or with a child surface that has no positive
                        // recId, this field is skipped and the scan moves on to the next grid
                        // field.
                        if (_childDiv == null)
                            break;

                        DataTable _formData = new DataTable();

                        if (childSurface.recId <= 0)
                            break;

                        int _parentidNew = 0;
                        // relationalValues doubles as the parent id for the queries. A non-numeric
                        // value gives 0.
                        int.TryParse(_relationalValues, out _parentidNew);

                        // The data source is picked in this order: the two setup-specific stored
                        // procedures, then controlled fields, then the IMComplianceFeedback
                        // prefix, and last the published or unpublished child query.
                        if (handler.ReturnSetup().code == "STUD-1"
                            && this.SurfaceApp.name == "Profiles"
                            && childSurface.name.EndsWith("DeviceManagement"))
                        {
                            List<oDynamicParam> _params = new List<oDynamicParam>()
                        {
                            new oDynamicParam(){ paramDisplayName = "itemId", paramObject =  this.SurfaceAppItemId}
                        };
                            _formData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", _params, "pal_");
                            // Device-management child rows are shown in a disabled grid.
                            if(_pnlGrid!=null)
                            _pnlGrid.Enabled = false;
                        }
                        else if (handler.ReturnSetup().code == "STUD-1"
                            && this.SurfaceApp.name == "ScholarInformation"
                            && childSurface.name.Contains("Mentorship"))
                        {
                            List<oDynamicParam> _params = new List<oDynamicParam>()
                            {
                            new oDynamicParam(){ paramDisplayName = "ProfilesItemId", paramObject =  this.SurfaceAppItemId},
                            new oDynamicParam(){ paramDisplayName = "option", paramObject =  _name.ToUpper().Contains("MENTEE")? "2" : "1"}
                            };

                            _formData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", _params, "pal_");
                        }
                        else if (_isControlled)
                        {
                            _formData = xData.GetChildSurfaceQueryDataSummarized(childSurface.recId, SurfaceAppItemId, _parentidNew);
                        }
                        else if (childSurface.name.StartsWith("IMComplianceFeedback"))
                        {
                            _formData = examHandler.GetCriterionData(childSurface.recId, this.SurfaceAppItemId);
                        }
                        else
                        {
                            if (childSurface.isPublished==true)
                            { _formData = xData.GetChildPublishedSurfaceData(childSurface.recId, SurfaceAppItemId, handler.ReturnUser().recId, _parentidNew); }
                            else
                            { _formData = xData.GetChildSurfaceQueryData(childSurface.recId, SurfaceAppItemId, _parentidNew); }

                            // When the item has no child rows and defaultToCurrent is set, the
                            // query runs again with item 0 and parent 0.
                            if (_formData.Rows.Count == 0 && _defaultToCurrent)
                            {
                                _formData = xData.GetChildSurfaceQueryData(childSurface.recId, 0, 0);
                            }

                        }

                        if (_pnlGrid != null)
                        {
                            Repeater _rptGrid = null;
                            // Each Repeater directly inside the grid panel has its aggregates
                            // reset and is then bound to the same rows. _rptGrid ends up holding
                            // the last one found.
                            foreach (Control c in _pnlGrid.Controls)
                            {
                                if (c.GetType() == typeof(Repeater))
                                {
                                    _rptGrid = (Repeater)c;
                                    this.SetAggregates(_formData, childSurface.recId);
                                    _rptGrid.DataSource = _formData;
                                    _rptGrid.DataBind();
                                    utils.disposeSession("childButtons");
                                }
                            }
                            // The first row is opened for editing only if the grid has bound
                            // items, the data has an itemId column, and the field is neither
                            // read-only nor controlled.
                            if (_rptGrid != null && _rptGrid.Items.Count > 0 && _formData.Rows.Count > 0 && _formData.Columns["itemId"] != null  && !_isReadOnly && !_isControlled)//childs are controlled - we do not display buttons
                            {
                                // Only the first grid option of the child surface is checked,
                                // because the loop always breaks after one pass.
                                foreach (oSurfaceGridOptions _gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                                {

                                    if (_gridOptions.allowEdit == true && _gridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditState.Edit)
                                    {
                                        // The itemId of the first data row is paired with the
                                        // first repeater item, so the two must line up. An itemId
                                        // that is not an integer throws and ends up in the catch.
                                        int _childItemId = int.Parse(_formData.Rows[0]["itemId"].ToString());
                                        RepeaterItem _firstRow = _rptGrid.Items[0];
                                        this.EditChild(_childItemId, _firstRow, false);
                                    }

                                    break;
                                }
                            }
                        }

                        // A relationalValues of exactly "1" shows the inline form panel. When rows
                        // exist, the panel to refresh becomes the last "upv" plus child recId plus
                        // group field name that is found.
                        if (_relationalValues == "1" && _pnlForm != null )
                        {
                            _pnlForm.Visible = true;

                            if (_formData.Rows.Count > 0)
                            {
                                foreach (oSurfaceField childfield in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId + "," + (int)pNums.FieldType.Group, "", "pal_"))
                                {
                                    if (pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + childfield.surfaceFieldName) != null)
                                        _pUpdate = (UpdatePanel)pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + childfield.surfaceFieldName);
                                }
                            }
                        }


                        if (_pUpdate != null)
                        {
                            // The refresh happens only if an UpdatePanel was found by either
                            // naming rule.
                            _pUpdate.Update();
                        }

                        break;
                    }
                }
            }



        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Finds the tab that holds a child grid. It goes from the child-grid field up to its parent
    /// field, then to that field's parent, and records the client id of that tab's list item as
    /// ActiveTabPanel.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                // This step matches on ChildGrid fields of the main app that are active, taken in
                // sequence order. The first field whose relationalSurface equals the child's name
                // wins.
                foreach (oSurfaceField _childGridField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + (int)pNums.FieldType.ChildGrid, "sequence", "pal_"))
                {
                    if (_childGridField.relationalSurface == childSurface.name)
                    {
                        foreach(oSurfaceField _fbuttonnav in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _childGridField.parentId.ToString(), "", "pal_"))
                        {

                            foreach (oSurfaceField _tabpanelnav in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _fbuttonnav.parentId.ToString(), "", "pal_"))
                            {
                                HtmlGenericControl _li = null; 
                                // The "li_f" prefix applies while the form panel is visible, and
                                // "li_v" otherwise. When no item is found, ActiveTabPanel keeps
                                // its earlier value.
                                if (this.pnlSurfaceForm.Visible == true)
                                    _li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + _tabpanelnav.surfaceFieldName);
                                else
                                    _li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_v" + _tabpanelnav.surfaceFieldName);

                                if (_li != null)
                                    this.ActiveTabPanel = _li.ClientID;
                                // At each level only the first record is looked at, so a field
                                // whose parent id matches nothing leaves the tab unchanged.
                                break;
                            }
                            break;
                        }
                        break;
                    }
                }
            }


        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Fills every active content-type field of the given surface, in sequence order, by writing
    /// the HTML of its linked content into the Label that has the field's name.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + (int)pNums.FieldType.ContentType, "sequence", "pal_"))
            {
                
                if (_field.surfaceFieldTypeId != (int)pNums.FieldType.Label || _field.surfaceFieldTypeId != (int)pNums.FieldType.Label)
                {
                    pNums.FieldType _fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId);
                    if (_fieldType == pNums.FieldType.ContentType)
                    {
                        // The direct cast throws if the named control exists but is not a Label,
                        // and the catch then redirects to the error page.
                        Label lblContent = (Label)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                        if (lblContent != null)
                        {
                            // When several content records match, the last one wins, and with none
                            // the label keeps its current text.
                            foreach (oContent _content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", _field.contentId.ToString(), "", "pal_"))
                                lblContent.Text = _content.contentHTML;
                        }
                    }
                }


            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }


}
