/*
 * Saves an editable repeater grid of surface items and switches each row back to display mode.
 * Field definitions and all stored field data for the surface are loaded once, and the Divide,
 * Lookup, Lookup Field and Sum action records are found by a single scan. For each row with an
 * edit link, the method builds an oSurfaceFieldData for each qualifying field, starting from the
 * stored values when a matching row exists. It then reads the row's input control, hides the input
 * with "noShow" and writes the display and sort labels. New records are inserted in bulk, existing
 * ones are updated in bulk, and the item is pushed to the query table. Within a row, incomeType
 * and preInterviewValue carry values from earlier fields to later ones, so the "sequence" order of
 * the field definitions matters.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{

	/// <summary>
	/// isChildSurface and parentSurfaceItemId gate both the creation of new items for the criteria
	/// case and the STUD-1 income handling; parentSurfaceItemId is also what the
	/// ParentSurfaceItemId field stores.
	/// </summary>
	private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface, int parentSurfaceItemId = 0)
	{
		try
		{
			// Taken from the first row only and kept for every later row; while it stays 0 on a
			// child surface, each row gets a newly created item and new field data.
			int searchParentSurfaceItemId = 0;
			// Ordered by "sequence", which is the order fields are handled in each row; Type of
			// Income and Pre-Interview values are only seen by Post Interview fields that come
			// later.
			DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_");
			// This holds all field data for the surface and is not filtered by item. Matching
			// below is by surfaceFieldID and surfaceItemId.
			DataTable dtFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId", surfaceId.ToString(), "", "pal_");
			// Wrapped once so the per-row LINQ queries below reuse the same tables without
			// reloading them.
			EnumerableRowCollection<DataRow> ersurfaceFields = dtSurfaceFields.AsEnumerable();
			EnumerableRowCollection<DataRow> ersurfaceFieldData = dtFieldData.AsEnumerable();

			// The Edit and Delete header cells are reached through the repeater's first child
			// control and relabelled only if found; a repeater with no child controls throws here,
			// which the catch block handles.
			HtmlTableCell lblEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
			HtmlTableCell lblDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
			if (lblEdit != null) lblEdit.InnerText = "Edit";
			if (lblDelete != null) lblDelete.InnerText = "Delete";

			int userId = 0;
			// userId stays 0 when there is no session user and is then written as createdBy on any
			// item created below.
			if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;

			// Stays an empty table unless the STUD-1 caregiver conditions hold, so the Rows.Count
			// check on Post Interview fields then fails and the pre-interview fallback is used.
			DataTable dtIncome = new DataTable();
			if(handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
			{
				List<oDynamicParam> incomeParams = new List<oDynamicParam>();
				oDynamicParam parentParam = new oDynamicParam();
				parentParam.paramDisplayName = "surfaceItemId";
				parentParam.paramObject = parentSurfaceItemId;
				incomeParams.Add(parentParam);

				// The procedure's result columns are later looked up by the text of the row's Type
				// of Income field, so column names must equal those income type values.
				dtIncome = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTotalMonthlyIncomePostInterview", incomeParams);
			}

			oSurfaceAction appActionDivide = new oSurfaceAction();
			oSurfaceAction appActionLookup = new oSurfaceAction();
			oSurfaceAction appActionLookupField = new oSurfaceAction();
			oSurfaceAction appSqlAggAction = new oSurfaceAction();
			// Loads every surface action, with no criteria, to find the four action records whose
			// recIds are compared with each field's action column below.
			foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
			{
				if (action.actionType == (int)pNums.SurfaceActionType.Sql)
				{
					if (action.action == "Divide") appActionDivide = action;
					else if (action.action == "Lookup") appActionLookup = action;
					else if (action.action == "Lookup Field") appActionLookupField = action;
				}
				else if (action.actionType == (int)pNums.SurfaceActionType.SqlAgg && action.action == "Sum")
					appSqlAggAction = action;

				// The scan stops as soon as Divide, Lookup, Lookup Field and Sum are all found.
				if (appActionDivide.recId > 0 && appActionLookup.recId > 0 && appActionLookupField.recId > 0 && appSqlAggAction.recId > 0)
				{
					// Stopping early is only an optimisation; if any of the four is missing, the
					// whole collection is scanned.
					break;
				}
			}

			// Each repeater row is one surface item; rows without an lnkEdit control are skipped
			// entirely and nothing is saved for them.
			foreach (RepeaterItem rptItem in rptEdit.Items)
			{
				// These are reset per row so an income type or pre-interview amount from one row
				// never feeds another row's Post Interview field.
				int itemId = 0;
				string incomeType = string.Empty;
				decimal preInterviewValue = 0;

                //Set the default surfaceItemId to "ParentId" if exists (For the Criteria -- don't run the form)
			    if (rptItem.ItemIndex == 0 && rptItem.FindControl("hfParentSurfaceItemId") != null && isChildSurface) 
			    {
                    HiddenField hfParentSurfaceItemId = (HiddenField)rptItem.FindControl("hfParentSurfaceItemId");
                    // An empty hidden value leaves 0, which makes every row of a child surface
                    // create a new item.
                    if(hfParentSurfaceItemId.Value != "") searchParentSurfaceItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
			    }
			        
				LinkButton lnkEdit = null;
				LinkButton lnkSaveRow = null;
				LinkButton lnkRemove = null;
				LinkButton lnkCancel = null;
				LinkButton lnkView = null;

				lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
				lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");
				lnkRemove = (LinkButton)rptItem.FindControl("lnkRemove");
				lnkCancel = (LinkButton)rptItem.FindControl("lnkCancel");
				lnkView = (LinkButton)rptItem.FindControl("lnkView");

				if (lnkEdit != null)
				{
					// CommandArgument must hold the item id as an integer; a non-numeric value
					// throws and the catch block abandons the remaining rows.
					itemId = Int32.Parse(lnkEdit.CommandArgument);
					//Create a new surface item for the Criteria
				    if (searchParentSurfaceItemId == 0 && isChildSurface)
				    {
						// For the criteria case the id from the command argument is discarded and
						// replaced by the recId that SaveTyped returns for a newly created,
						// active, uncompleted item.
						oSurfaceItem current = new oSurfaceItem();
						current.createdBy = userId;
						current.dateCreated = DateTime.Now;
						current.isActive = true;
						current.isDeleted = false;
						current.isWizardCompleted = false;
						current.lastTabCompleted = 0;
						current.surfaceId = surfaceId;

						itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), current, "pal_");
					}

					// Switches the row's buttons to display mode: Edit, Remove and View shown,
					// Save and Cancel hidden.
					if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
					if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
					if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
					if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
					if (lnkView != null) lnkView.RemoveCssClass("noShow");

					//hide existing (not inBo) data objects and labels
					ArrayList collectionToUpdate = new ArrayList();
					// Records with recId 0 collect here for a bulk insert; records that took a
					// recId from a stored row go to collectionToUpdate.
					ArrayList collectionToSaveTyped = new ArrayList();
					// Selects active grid fields whose surfaceFieldTypeId is not in the listed
					// set, plus any field named ParentSurfaceItemId whatever its flags or type,
					// because the name test sits outside the other conditions.
					foreach (DataRow field in ersurfaceFields.Where(grdFields => (grdFields.Field<bool>("isGrid").Equals(true) && grdFields.Field<bool>("isActive").Equals(true) &&
						(grdFields.Field<int>("surfaceFieldTypeId").Equals(1) || grdFields.Field<int>("surfaceFieldTypeId").Equals(2) || grdFields.Field<int>("surfaceFieldTypeId").Equals(16) ||
						  grdFields.Field<int>("surfaceFieldTypeId").Equals(12) || grdFields.Field<int>("surfaceFieldTypeId").Equals(10) || grdFields.Field<int>("surfaceFieldTypeId").Equals(24) ||
						  grdFields.Field<int>("surfaceFieldTypeId").Equals(18) || grdFields.Field<int>("surfaceFieldTypeId").Equals(28) ||
						  grdFields.Field<int>("surfaceFieldTypeId").Equals(22) || grdFields.Field<int>("surfaceFieldTypeId").Equals(11) || grdFields.Field<int>("surfaceFieldTypeId").Equals(29) ||
						  grdFields.Field<int>("surfaceFieldTypeId").Equals(23) || grdFields.Field<int>("surfaceFieldTypeId").Equals(21) || grdFields.Field<int>("surfaceFieldTypeId").Equals(19) ||
						  grdFields.Field<int>("surfaceFieldTypeId").Equals(13) || grdFields.Field<int>("surfaceFieldTypeId").Equals(27)) == false) ||
						  grdFields.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId")).ToList<DataRow>())
					{
						int fieldTypeId = int.Parse(field["surfaceFieldTypeId"].ToString());
						int surfaceFieldID = int.Parse(field["recId"].ToString());
						int surfaceDateTypeId = 0;
						// Optional columns go through TryParse, so a null or non-numeric value in
						// the definition row leaves 0.
						int.TryParse(field["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);
						string surfaceFieldName = field["surfaceFieldName"].ToString();
						string surfaceFieldDisplay = field["surfaceFieldDisplay"].ToString();

						int actionType = 0;
						int.TryParse(field["actionType"].ToString(), out actionType);
						int action = 0;
						int.TryParse(field["action"].ToString(), out action);
						int actionSource = 0;
						int.TryParse(field["actionSource"].ToString(), out actionSource);
						string actionValue = field["actionValue"].ToString();

						//field not in db
						oSurfaceFieldData fieldDataField = new oSurfaceFieldData();
						// In the criteria case stored data is not searched, so every field becomes
						// a new record on the item created above.
						if (searchParentSurfaceItemId == 0 && isChildSurface)
						{
							fieldDataField = new oSurfaceFieldData();
							fieldDataField.surfaceId = surfaceId;
							fieldDataField.surfaceFieldID = surfaceFieldID;
							fieldDataField.surfaceItemId = itemId;
						}
						else
						{
							// surfaceItemId is compared as text, so the comparison works whatever
							// numeric type the column holds.
							EnumerableRowCollection<DataRow> fieldDataExists = ersurfaceFieldData.Where(fieldD => fieldD.Field<int>("surfaceFieldID").Equals(surfaceFieldID) && fieldD["surfaceItemId"].ToString().Equals(itemId.ToString()));
							// With no stored row and no usable item id, the field is skipped and
							// nothing is written for it.
							if (fieldDataExists.Count() == 0 && itemId <= 0)
							{
								continue;
							}

							if (fieldDataExists.Count() == 0)
							{
								fieldDataField = new oSurfaceFieldData();
								fieldDataField.surfaceId = surfaceId;
								fieldDataField.surfaceFieldID = surfaceFieldID;
								fieldDataField.surfaceItemId = itemId;
							}
							//field exists in db
							else
							{
								// When several stored rows match the field and item, each one overwrites
								// the same object, so the last row wins. Stored values are copied
								// first so that types not written below keep them.
								foreach (DataRow gridFieldData in fieldDataExists.ToList())
								{

									// Setting recId from the stored row is what sends this record
									// to the update list instead of the insert list.
									fieldDataField.recId = int.Parse(gridFieldData["recId"].ToString());
									fieldDataField.surfaceFieldID = surfaceFieldID;
									fieldDataField.surfaceItemId = itemId;
									fieldDataField.surfaceId = surfaceId;

									DateTime sfieldValueDate;
									// A null or unparsable stored date becomes DateTime.MinValue,
									// since TryParse sets its out value to the default on failure.
									DateTime.TryParse(gridFieldData["surfaceFieldValueDate"].ToString(), out sfieldValueDate);
									fieldDataField.surfaceFieldValueDate = sfieldValueDate;

									DateTime sfieldValueTime;
									DateTime.TryParse(gridFieldData["surfaceFieldValueTime"].ToString(), out sfieldValueTime);
									fieldDataField.surfaceFieldValueTime = sfieldValueTime;

									fieldDataField.surfaceFieldValueChar = gridFieldData["surfaceFieldValueChar"].ToString();

									decimal fieldValueDecimal = 0;
									decimal.TryParse(gridFieldData["surfaceFieldValueDecimal"].ToString(), out fieldValueDecimal);
									fieldDataField.surfaceFieldValueDecimal = fieldValueDecimal;

									int fieldValueNum = 0;
									int.TryParse(gridFieldData["surfaceFieldValueNum"].ToString(), out fieldValueNum);
									fieldDataField.surfaceFieldValueNum = fieldValueNum;

									int fieldValueLook = 0;
									int.TryParse(gridFieldData["surfaceFieldLookupID"].ToString(), out fieldValueLook);
									fieldDataField.surfaceFieldLookupID = fieldValueLook;

									bool fieldValueBool = false;
									// bool.TryParse accepts only "True" or "False" in any case, so
									// any other stored text reads as false.
									bool.TryParse(gridFieldData["surfaceFieldValueBool"].ToString(), out fieldValueBool);
									fieldDataField.surfaceFieldValueBool = fieldValueBool;
								}
							}
						}

						// Labels follow the naming convention "lblToSort" and "lbl" plus the field
						// name; most cases below write to both whenever the input exists, so the
						// row template needs both labels for those fields.
						Label lblSort = (Label)rptItem.FindControl("lblToSort" + surfaceFieldName);
						Label lblField = (Label)rptItem.FindControl("lbl" + surfaceFieldName);

						// Enum.ToObject does not check the value; an id with no matching case
						// changes nothing, but its record is still queued for saving below.
						pNums.FieldType pFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldTypeId);

						if (lblField != null) lblField.RemoveCssClass("noShow");

						switch (pFieldType)
						{
							case pNums.FieldType.Text:
								TextBox txtName = (TextBox)rptItem.FindControl(surfaceFieldName);
								if (txtName != null)
								{

									if (txtName != null) txtName.AddCssClass("noShow");

									// For a Lookup Field action the typed text is ignored: the
									// first column of the procedure's first row, looked up by
									// field id and item id, replaces both the textbox and the
									// stored text, and no result clears both.
									if (actionType == (int)pNums.SurfaceActionType.Sql && action == appActionLookupField.recId)
									{
										List<oDynamicParam> lookupParams = new List<oDynamicParam>();
										oDynamicParam fieldParam = new oDynamicParam();
										fieldParam.paramDisplayName = "surfaceFieldId";
										fieldParam.paramObject = surfaceFieldID;
										lookupParams.Add(fieldParam);

										oDynamicParam itemParam = new oDynamicParam();
										itemParam.paramDisplayName = "surfaceItemId";
										itemParam.paramObject = itemId;
										lookupParams.Add(itemParam);

										DataTable lookupResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", lookupParams);
										if (lookupResults != null && lookupResults.Rows.Count > 0)
										{
											txtName.Text = lookupResults.Rows[0][0].ToString();
											fieldDataField.surfaceFieldValueChar = txtName.Text;
										}
										else
										{
											txtName.Text = "";
											fieldDataField.surfaceFieldValueChar = "";
										}
									}
									else
									{
										// The typed text is stored as is; for a STUD-1 caregiver
										// "Type of Income" field it also becomes the column name
										// used by later Post Interview decimals in this row.
										fieldDataField.surfaceFieldValueChar = txtName.Text;

										//Send Income Type to update
										if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && surfaceFieldDisplay == "Type of Income")
											incomeType = fieldDataField.surfaceFieldValueChar;
									}

									// Stored text is HTML-encoded only for the labels; the record
									// keeps the raw text.
									lblField.Text = Server.HtmlEncode(fieldDataField.surfaceFieldValueChar);
									lblSort.Text = Server.HtmlEncode(fieldDataField.surfaceFieldValueChar);

								}
								break;

							case pNums.FieldType.Num:

								// This field stores the parentSurfaceItemId argument directly; it
								// needs no control and its labels are not touched.
								if (surfaceFieldName == "ParentSurfaceItemId")
									fieldDataField.surfaceFieldValueNum = parentSurfaceItemId;
								else
								{
									TextBox txtNum = (TextBox)rptItem.FindControl(surfaceFieldName);
									if (txtNum != null)
									{
										if (txtNum != null) txtNum.AddCssClass("noShow");
										int num = 0;
										// Non-numeric or empty input stores 0.
										int.TryParse(txtNum.Text, out num);
										fieldDataField.surfaceFieldValueNum = num;

										lblField.Text = fieldDataField.surfaceFieldValueNum.ToString();
										lblSort.Text = fieldDataField.surfaceFieldValueNum.ToString();

									}
								}
								break;

							case pNums.FieldType.Decimal:
								TextBox txtDecimal = (TextBox)rptItem.FindControl(surfaceFieldName);
								if (txtDecimal != null)
								{

									// For STUD-1 caregiver Post Interview fields the typed value
									// is ignored; the amount comes from the income table column
									// named by this row's income type, or falls back to the last
									// Pre-Interview amount seen earlier in the row, which is 0 if
									// none came first.
									if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && surfaceFieldDisplay.Contains("Post Interview"))
									{
										if (incomeType != string.Empty && dtIncome.Rows.Count > 0 && dtIncome.Columns[incomeType] != null)
										{
											decimal fileValue = 0;
											// Only the first row of the income table is read; a
											// null or unparsable cell gives 0.
											decimal.TryParse(dtIncome.Rows[0][incomeType].ToString(), out fileValue);
											fieldDataField.surfaceFieldValueDecimal = fileValue;
										}
										else fieldDataField.surfaceFieldValueDecimal = preInterviewValue;
									}
									else
									{
										decimal dec = 0;
										decimal.TryParse(txtDecimal.Text, out dec);
										fieldDataField.surfaceFieldValueDecimal = dec;
									}

									if (txtDecimal != null) txtDecimal.AddCssClass("noShow");
									lblField.Text = utils.returnFormattedDecimal(Convert.ToString(fieldDataField.surfaceFieldValueDecimal));
									lblSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldDataField.surfaceFieldValueDecimal));

									// Captured after this field's value is fixed, so it only
									// reaches Post Interview fields that come later in the
									// sequence.
									if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && surfaceFieldDisplay.Contains("Pre-Interview"))
										preInterviewValue = fieldDataField.surfaceFieldValueDecimal;
								}

								break;

							case pNums.FieldType.SelectDrop:
								DropDownList ddl = (DropDownList)rptItem.FindControl(surfaceFieldName);

								if (ddl != null)
								{
									if (ddl != null) ddl.AddCssClass("noShow");

									int lookupId = 0;
									// A non-numeric SelectedValue leaves lookupId at 0.
									int.TryParse(ddl.SelectedValue, out lookupId);
									// An unselected or non-numeric choice (0) clears the
									// stored lookup id.
									if (lookupId > 0)
										fieldDataField.surfaceFieldLookupID = lookupId;
									else
										fieldDataField.surfaceFieldLookupID = 0;

									lblField.Text = ddl.SelectedItem.Text;
									lblSort.Text = ddl.SelectedItem.Text;
								}
								break;

								case pNums.FieldType.SelectMulti:
																	// Values of the selected items are joined with ","
																	// for storage and their texts with "; " for the
																	// labels; with values 3 and 7 and texts A and B,
																	// "3,7" is stored and "A; B" shown, and no selection
																	// stores an empty string.
																	ListBox lstBox = (ListBox)rptItem.FindControl(surfaceFieldName);
																	if (lstBox != null)
																	{
																		string selTex = string.Empty; string selVal = string.Empty;
										foreach (ListItem li in lstBox.Items)
										{
											if (li.Selected)
											{ 
												if(selVal == string.Empty)
												{
													selVal = li.Value;
													selTex = li.Text;
												}
												else
												{
													selVal = selVal + "," + li.Value;
													selTex = selTex + "; " + li.Text;
												}
											}
										}
										// The list box is hidden by setting Visible to false
										// rather than by class, so it is not rendered at all.
										lstBox.Visible = false;
										fieldDataField.surfaceFieldValueChar = selVal;
										lblField.Text = selTex;
										lblSort.Text = selTex;
									}
									break;

							case pNums.FieldType.Date:
								TextBox txtDate = (TextBox)rptItem.FindControl(surfaceFieldName);
								if (txtDate != null)
								{
									if (txtDate != null) txtDate.AddCssClass("noShow");

									// An empty date box leaves the record's date as copied from
									// storage, or its default for a new record, and leaves the
									// labels as they were.
									if (!String.IsNullOrEmpty(txtDate.Text))
									{
										// For a year-only date type, "/01/01" is appended so the
										// year parses as the first day of that year.
										if (surfaceDateTypeId == pNums.SurfaceDateType.Year) fieldDataField.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
										else fieldDataField.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

										lblField.Text = fieldDataField.surfaceFieldValueDate.ToString("dd/MM/yyyy");
										lblSort.Text = fieldDataField.surfaceFieldValueDate.ToString("dd/MM/yyyy");
									}
								}
								break;

							// This case handles check boxes and tells the two supported control
							// types apart by runtime type name; any other control type writes
							// nothing.
							case pNums.FieldType.SelectRadio:
								if (rptItem.FindControl(surfaceFieldName) == null)
									break;
								if (rptItem.FindControl(surfaceFieldName).GetType().Name == "CheckBox")
								{
									CheckBox chkBox = (CheckBox)rptItem.FindControl(surfaceFieldName);
									CheckBox chkLabel = (CheckBox)rptItem.FindControl("lblchk" + surfaceFieldName);
									if (chkBox != null && chkLabel != null)
									{
										if (chkBox != null) chkBox.AddCssClass("noShow");
										if (chkLabel != null) chkLabel.RemoveCssClass("noShow");
										fieldDataField.surfaceFieldValueBool = chkBox.Checked;
										// A second check box named "lblchk" plus the field name
										// mirrors the value in display mode, while the sort label
										// gets "Yes" or "No".
										chkLabel.Checked = chkBox.Checked;
										if (fieldDataField.surfaceFieldValueBool) lblSort.Text = "Yes";
										else lblSort.Text = "No";
									}
								}
								else if (rptItem.FindControl(surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
								{
									HtmlInputCheckBox htmlCheck = (HtmlInputCheckBox)rptItem.FindControl(surfaceFieldName);
									HtmlInputCheckBox htmlCheckLabel = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + surfaceFieldName);
									if (htmlCheck != null && htmlCheckLabel != null)
									{
										// Adding the class attribute replaces any existing classes
										// with "noShow", and removing it from the mirror box makes
										// that box visible.
										htmlCheck.Attributes.Add("class", "noShow");
										htmlCheckLabel.Attributes.Remove("class");
										fieldDataField.surfaceFieldValueBool = htmlCheck.Checked;
										htmlCheckLabel.Checked = htmlCheck.Checked;
										if (fieldDataField.surfaceFieldValueBool) lblSort.Text = "Yes";
										else lblSort.Text = "No";
									}
								}

								break;

								case pNums.FieldType.Image_Existing:
													TextBox txtCoordinates = (TextBox)rptItem.FindControl(surfaceFieldName);
													if (txtCoordinates != null)
													{
														if (txtCoordinates != null) txtCoordinates.AddCssClass("noShow");
														// The coordinates text is stored unchanged as
														// character data.
														fieldDataField.surfaceFieldValueChar = txtCoordinates.Text;
										lblField.Text = Server.HtmlEncode(fieldDataField.surfaceFieldValueChar);
										lblSort.Text = Server.HtmlEncode(fieldDataField.surfaceFieldValueChar);
									}
									break;
							case pNums.FieldType.None:

								// Cleared first, so the stored text ends up empty unless one of
								// the branches below sets it.
								fieldDataField.surfaceFieldValueChar = "";
								TextBox txtNone = (TextBox)rptItem.FindControl(surfaceFieldName);

								if (txtNone != null)
								{
									// For a Divide action the numerator field is actionSource and
									// the denominator field id comes from actionValue; both are
									// read from this row's current textboxes, not from stored
									// data.
									if (actionType == (int)pNums.SurfaceActionType.Sql && action == appActionDivide.recId)
									{
										decimal? fieldNum = null;
										decimal? fieldDenomin = null;

										bool fieldValDec = false;

										int denominatorFieldId = 0;
										int.TryParse(actionValue, out denominatorFieldId);

										decimal parsedValue = 0;

										// Both source definitions are fetched in one query and
										// told apart by recId; source fields of other types leave
										// their side null.
										EnumerableRowCollection<DataRow> sourceFields = from qFields in ersurfaceFields
																							where qFields.Field<int>("recId").Equals(actionSource) || qFields.Field<int>("recId").Equals(denominatorFieldId)
																							select qFields;

										foreach (DataRow sourceField in sourceFields.ToList())
										{
											int sourceFieldId = int.Parse(sourceField["recId"].ToString());
											int sourceFieldType = int.Parse(sourceField["surfaceFieldTypeId"].ToString());
											string sourceFieldName = sourceField["surfaceFieldName"].ToString();
											if (sourceFieldId == actionSource)
											{
												switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceFieldType))
												{
													case pNums.FieldType.Text:
														TextBox txtSourceText = (TextBox)rptItem.FindControl(sourceFieldName);
														if (txtSourceText != null)
														{
															if (decimal.TryParse(txtSourceText.Text, out parsedValue)) fieldNum = parsedValue;
														}
														break;

													case pNums.FieldType.Num:
													case pNums.FieldType.Decimal:
														TextBox txtSourceNumber = (TextBox)rptItem.FindControl(sourceFieldName);
														if (txtSourceNumber != null)
														{
															if (decimal.TryParse(txtSourceNumber.Text, out parsedValue)) fieldNum = parsedValue;
														}
														break;
												}

												// The result format follows the numerator's type: a
												// Decimal numerator gives a formatted decimal, any
												// other type rounds to a whole number.
												if (sourceFieldType == (int)pNums.FieldType.Decimal) fieldValDec = true;
											}
											else if (sourceFieldId == denominatorFieldId)
											{
												switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceFieldType))
												{
													case pNums.FieldType.Text:
														TextBox txtSourceText = (TextBox)rptItem.FindControl(sourceFieldName);
														if (txtSourceText != null)
														{
															if (decimal.TryParse(txtSourceText.Text, out parsedValue)) fieldDenomin = parsedValue;
														}
														break;
													case pNums.FieldType.Num:
													case pNums.FieldType.Decimal:
														TextBox txtSourceNumber = (TextBox)rptItem.FindControl(sourceFieldName);
														if (txtSourceNumber != null)
														{
															if (decimal.TryParse(txtSourceNumber.Text, out parsedValue)) fieldDenomin = parsedValue;
														}
														break;
												}
											}
										}

										// A missing side or a zero denominator stores an empty
										// string. In the whole-number branch, Decimal.Round rounds
										// midpoints to even, so 5 / 2 = 2.5 is stored as "2" while
										// 7 / 2 = 3.5 is stored as "4".
										if (fieldNum.HasValue && fieldDenomin.HasValue && fieldDenomin != 0)
										{
											if (fieldValDec)
												fieldDataField.surfaceFieldValueChar = utils.returnFormattedDecimal(((fieldNum / fieldDenomin)).ToString());
											else
												fieldDataField.surfaceFieldValueChar = Decimal.Round((decimal)(fieldNum / fieldDenomin), 0).ToString();
										}
										else fieldDataField.surfaceFieldValueChar = "";
									}
									else if (actionType == (int)pNums.SurfaceActionType.Sql && action == appActionLookup.recId)
									{

										// For a Lookup action only the first definition matching
										// actionSource is used, since both branches break; a
										// missing textbox or non-numeric text leaves the stored
										// text empty.
										decimal sourceValue = 0;
										bool hasSourceValue = false;

										EnumerableRowCollection<DataRow> fieldLookups = from qFields in ersurfaceFields
																						where qFields.Field<int>("recId").Equals(actionSource)
																						select qFields;

										foreach (DataRow lookupField in fieldLookups.ToList())
										{
											string lookupFieldName = lookupField["surfaceFieldName"].ToString();

											TextBox txtSource = (TextBox)rptItem.FindControl(lookupFieldName);
											if (txtSource == null)
											{
												break;
											}
											else
											{
												hasSourceValue = decimal.TryParse((txtSource.Text), out sourceValue);
												break;
											}
										}

										if (hasSourceValue)
											fieldDataField.surfaceFieldValueChar = CalculateLookup(field, sourceValue);
									}
									else if (actionType == (int)pNums.SurfaceActionType.SqlAgg && action == appSqlAggAction.recId)
									{
										// For a Sum action actionValue must parse to a child
										// surface id; the sum over that surface's actionSource
										// field for this item is stored as a decimal and the text
										// stays empty.
										int childSurfaceId = 0;
										if (int.TryParse(actionValue, out childSurfaceId))
											fieldDataField.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(childSurfaceId, actionSource, itemId);
									}
									else
									{
										// Input that parses as a number is stored as a decimal and
										// leaves the text empty; anything else is stored as text.
										decimal numericValue = 0;
										if (decimal.TryParse(txtNone.Text, out numericValue))
											fieldDataField.surfaceFieldValueDecimal = numericValue;
										else fieldDataField.surfaceFieldValueChar = txtNone.Text;

										// The session key is overwritten by each such field, so
										// after the loop it holds the last one handled.
										if (actionType == (int)pNums.SurfaceActionType.Lookup)
											Session["surfaceCodeUsed"] = txtNone.Text;
									}
								}

								break;

							// Upload, Image and File types set nothing, yet their record is still
							// queued, so an existing one is rewritten with the values copied from
							// storage.
							case pNums.FieldType.ImageUpload:
											break;

							case pNums.FieldType.FilesUpDown:
											break;
								case pNums.FieldType.DropDownDetail:
												// The detail wrapper div is found by the "div"
												// prefix and the reason textbox by the "reason"
												// prefix; the wrapper's class attribute is replaced
												// with "noShow".
												HtmlGenericControl divUpDownFiles = (HtmlGenericControl)rptItem.FindControl("div" + surfaceFieldName);
												DropDownList ddlDetail = (DropDownList)rptItem.FindControl(surfaceFieldName);
												TextBox txtBox = (TextBox)rptItem.FindControl("reason" + surfaceFieldName);
												if (ddlDetail != null && divUpDownFiles != null)
												{
													divUpDownFiles.Attributes.Add("class", "noShow");
													int detailLookupId = 0;
													int.TryParse(ddlDetail.SelectedValue, out detailLookupId);
													if (detailLookupId > 0) fieldDataField.surfaceFieldLookupID = detailLookupId; else fieldDataField.surfaceFieldLookupID = 0;

													// An enabled reason box supplies both the stored
													// text and the labels; otherwise the labels show the
													// selected item and the stored text is cleared.
													if (txtBox != null && txtBox.Enabled)
													{
														lblField.Text = Server.HtmlEncode(txtBox.Text);
														lblSort.Text = Server.HtmlEncode(txtBox.Text);
														fieldDataField.surfaceFieldValueChar = txtBox.Text;
													}
													else
													{
														lblField.Text = ddlDetail.SelectedItem.Text;
														lblSort.Text = ddlDetail.SelectedItem.Text;
														fieldDataField.surfaceFieldValueChar = string.Empty;
													}
												}
												break;

											case pNums.FieldType.Image:
											break;

											case pNums.FieldType.File:
											break;
						}
						// recId 0 marks a record that came from no stored row, so it is inserted;
						// any other recId is updated.
						if (fieldDataField.recId == 0) collectionToSaveTyped.Add(fieldDataField);
						else collectionToUpdate.Add(fieldDataField);
					}

					// Inserts run before updates, once per row, and each runs only when its list
					// is not empty.
					if (collectionToSaveTyped.Count > 0) xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), collectionToSaveTyped, "pal_");
					if (collectionToUpdate.Count > 0) xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), collectionToUpdate, "pal_");

					// Runs for every row with an edit link, even when no field data was queued.
					xData.SaveSurfaceItemToQueryTable(surfaceId, itemId);
				}
			}
		}
		catch (Exception error)
		{
			// Any exception stops the remaining rows; rows saved before it stay saved.
			exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, error, Session["user"]);
			// Passing false for endResponse redirects without throwing ThreadAbortException, so
			// the method simply returns.
			Response.Redirect("/error", false);
		}
	}
}
