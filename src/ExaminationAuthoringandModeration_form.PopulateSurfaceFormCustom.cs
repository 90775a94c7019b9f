/*
 * Fills a configurable examination authoring and moderation form for one item. It reads field
 * definitions from MainFieldTable and handles each field type in its own loop: group visibility by
 * user access, read-only labels resolved from related surfaces, computed hidden text boxes, the
 * stored entity's fixed controls and user pickers, child grids, and finally tabs and buttons for
 * wizard or normal mode. The hidden-box loop fills the shared _controlledGroups string, and the
 * later group loop reads it to decide which accordions to expand. A saveClicked flag in ViewState
 * skips all of this, and any exception is logged before redirecting to the error page.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;
using System.Collections.Generic;
using Telerik.Web.UI;
public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
	/// <summary>
	/// Population runs only when ViewState holds no true saveClicked flag. When the flag is true
	/// the method does nothing, so the controls keep the values posted by the save. isNew only
	/// widens which hidden text boxes are editable. Each field kind is selected from MainFieldTable
	/// by surfaceFieldTypeId in its own loop, and the loops run in the order written.
	/// </summary>
	private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, bool isNew = false)
	{
		try
		{
			// A missing ViewState entry counts as not clicked. The cast assumes that any stored
			// value is a bool.
			bool _saveClicked = false;
			// Check to see if repopulation is being called from save 
			if (ViewState["saveClicked"] != null)
			{
				_saveClicked = ((bool)ViewState["saveClicked"]);
			}
			if (_saveClicked == false)
			{
				//Set values in Field Loop
				DataTable _surfaceFieldTable = MainFieldTable;
				// _mainFields is a lazy view over the same table. Each Where(...).ToList() below
				// filters it again by surfaceFieldTypeId.
				EnumerableRowCollection<DataRow> _mainFields = _surfaceFieldTable.AsEnumerable();
				//Get Logged in User
				oUser _loggedInUser = new oUser();
				if (utils.verifySession("user"))
				{
					_loggedInUser = (oUser)Session["user"];
				}
				//Get Customer Setup for default actions
				oSetup _setup = handler.ReturnSetup();
				//Set actions ready for use in code below
				oSurfaceAction _divideAction = new oSurfaceAction();
				// Each action starts as a blank object, so the recId comparisons later in the
				// method never touch a null even when no matching definition row exists.
				oSurfaceAction _lookupAction = new oSurfaceAction();
				oSurfaceAction _sumAction = new oSurfaceAction();
				oSurfaceAction _sumValueAction = new oSurfaceAction();
				oSurfaceAction _differenceAction = new oSurfaceAction();
				oSurfaceAction _distinctionCountAction = new oSurfaceAction();
				oSurfaceAction _passedCountAction = new oSurfaceAction();
				oSurfaceAction _failedCountAction = new oSurfaceAction();
				//Get all fields in the surface
				foreach (DataRow _surfaceAction in xData.GetTypedTable("recId", typeof(oSurfaceAction)).Rows)
				{
					//Check for calculation actions
					if (int.Parse(_surfaceAction["actionType"].ToString()) == (int)pNums.SurfaceField.fieldActionType.Calculation)
					{
						//Divide
						if (_surfaceAction["action"].ToString() == "Divide")
						{
							_divideAction.action = _surfaceAction["action"].ToString();
							_divideAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_divideAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_divideAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
						//Lookup
						else if (_surfaceAction["action"].ToString() == "Lookup")
						{
							_lookupAction.action = _surfaceAction["action"].ToString();
							_lookupAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_lookupAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_lookupAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
					}
					//Check for aggregate actions
					else if (int.Parse(_surfaceAction["actionType"].ToString()) == (int)pNums.SurfaceField.fieldActionType.Aggregation)
					{
						//Sum
						if (_surfaceAction["action"].ToString() == "Sum")
						{
							_sumAction.action = _surfaceAction["action"].ToString();
							_sumAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_sumAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_sumAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
					}
					else if (int.Parse(_surfaceAction["actionType"].ToString()) == (int)pNums.ActionType.Child)
					{
						//Sum Value
						if (_surfaceAction["action"].ToString() == "Sum")
						{
							_sumValueAction.action = _surfaceAction["action"].ToString();
							_sumValueAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_sumValueAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_sumValueAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
						//Diff Value
						else if (_surfaceAction["action"].ToString() == "Difference")
						{
							_differenceAction.action = _surfaceAction["action"].ToString();
							_differenceAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_differenceAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_differenceAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
						//Disctinction Count
						else if (_surfaceAction["action"].ToString() == "Distinction Count")
						{
							_distinctionCountAction.action = _surfaceAction["action"].ToString();
							_distinctionCountAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_distinctionCountAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_distinctionCountAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
						//Failed Count
						else if (_surfaceAction["action"].ToString() == "Failed Count")
						{
							_failedCountAction.action = _surfaceAction["action"].ToString();
							_failedCountAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_failedCountAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_failedCountAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
						//Passed Count
						else if (_surfaceAction["action"].ToString() == "Passed Count")
						{
							_passedCountAction.action = _surfaceAction["action"].ToString();
							_passedCountAction.actionType = int.Parse(_surfaceAction["actionType"].ToString());
							_passedCountAction.isActive = bool.Parse(_surfaceAction["isActive"].ToString());
							_passedCountAction.recId = int.Parse(_surfaceAction["recId"].ToString());
						}
					}
				}
				// Collects parent ids, each wrapped in pipes, from hidden boxes that end up with a
				// value. For example, parents 12 and 30 give "|12||30|". The group loop near the
				// end looks for "|" + recId + "|" in this string.
				string _controlledGroups = "";
				// Group heading starts and group starts are shown when the user's userType is at
				// least the row's accessLevel, and hidden otherwise. Rows flagged isHidden, and
				// rows without a "divf" + name container, are left as they are. An accessLevel
				// that does not parse becomes 0.
				foreach (DataRow _groupHeads in MainFieldTable.AsEnumerable().Where(groupHeads => (groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.GroupingHeadingStart)) || (groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.GroupingStart))).ToList())
				{
					string _gfieldName = _groupHeads["surfaceFieldName"].ToString();
					int _gfieldTypeId = int.Parse(_groupHeads["surfaceFieldTypeId"].ToString());
					int _gaccessLevel = 0; int.TryParse(_groupHeads["accessLevel"].ToString(), out _gaccessLevel);
					Control _gc = pnlSurfaceForm.FindControl("divf" + _gfieldName);
					bool _gIsHidden = false;
					bool.TryParse(_groupHeads["isHidden"].ToString(), out _gIsHidden);
					if (_gc != null && _gIsHidden == false)
					{
						// Check the user access
						if (_loggedInUser.userType >= _gaccessLevel)
						{
							_gc.Visible = true;
						}
						else
						{
							_gc.Visible = false;
							continue;
						}
					}
				}
				//Populate all the labels and value places
				foreach (DataRow _sLabels in _mainFields.Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.Label)).ToList())
				{
					bool _isControlled = false;
					bool _isReadOnly = false;
					bool.TryParse(_sLabels["isControlled"].ToString(), out _isControlled);
					bool.TryParse(_sLabels["isReadOnly"].ToString(), out _isReadOnly);
					// True means the field is editable, meaning neither read-only nor controlled.
					bool enabled = (_isReadOnly == false && _isControlled == false) ? true : false;
					int _sLabels_surfaceId = int.Parse(_sLabels["surfaceId"].ToString());
					string _fieldName = _sLabels["surfaceFieldName"].ToString();
					string _fieldLabelText = _sLabels["surfaceFieldDisplay"].ToString();
					string _labelText = _sLabels["controlText"].ToString();
					if (_labelText != string.Empty)
					{
						_fieldLabelText = _labelText;
					}
					string _relationalSurface = _sLabels["relationalSurface"].ToString();
					string _relationalValues = _sLabels["relationalValues"].ToString();
					string _relationalField = _sLabels["relationalFields"].ToString();
					bool _defaultCurrent = false; bool.TryParse(_sLabels["defaultToCurrent"].ToString(), out _defaultCurrent);
					bool _isComparable = false; bool.TryParse(_sLabels["isComparable"].ToString(), out _isComparable);
					int _dateTypeId = 0; int.TryParse(_sLabels["surfaceDateTypeId"].ToString(), out _dateTypeId);
					int _actionType = 0; int.TryParse(_sLabels["actionType"].ToString(), out _actionType);
					int _action = 0; int.TryParse(_sLabels["action"].ToString(), out _action);
					int _actionSource = 0; int.TryParse(_sLabels["actionSource"].ToString(), out _actionSource);
					string _actionValue = _sLabels["actionValue"].ToString();
					// recId here is the label's field id, while _surfaceItemId is the item being
					// shown.
					int _surfaceItemFieldId = int.Parse(_sLabels["recId"].ToString());
					int _surfaceItemId = _surfaceItem.recId;
					// Starts as the current item id and may be replaced by a related child or
					// parent item id below. The related field data is read by this id.
					string _defaultValue = _surfaceItemId.ToString();
					// For read-only labels, only the "srt" + name control is hidden; the caption
					// and value are not filled. This search runs on the control itself, not on
					// pnlSurfaceForm.
					if (_isReadOnly)
					{
						Control _rol = FindControl("srt" + _fieldName);
						if (_rol != null)
						{
							_rol.Visible = false;
						}
					}
					else
					{
						bool _found = false;
						string _labelValue = string.Empty;
						string _labelLabel = string.Empty;
						#region "Relational"

						if (_relationalSurface == "user")
						{
							// Shows the display name of the last updater, or of the creator when
							// updatedBy is not positive. If several rows come back, the last one
							// wins.
							foreach (ovUserShared _lookups in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", _surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy.ToString() : _surfaceItem.createdBy.ToString()))
							{
								_labelLabel = _fieldLabelText;
								_labelValue = _lookups.userDisplay;
							}
						}
						else if (_relationalSurface == "date")
						{
							// Nothing is shown unless one of the two dates is later than the start
							// of 1901. The updated date wins when it passes that test, and the
							// value uses the general short "g" format.
							if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
							{
								_labelLabel = _fieldLabelText;
								_labelValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
							}
						}
						else if (_relationalSurface == "static")
						{
							_labelLabel = _fieldLabelText;
							// The value is taken verbatim from relationalValues.
							_labelValue = _relationalValues;
						}
						else if (_defaultValue == "0" && SurfaceApp.isLinkedSurface == true && _relationalSurface != SurfaceApp.recId.ToString())
						{
							//check for linked surface
							_labelLabel = _fieldLabelText;
						}
						else
						{
							// In every other case, relationalSurface is read as a surface id and
							// relationalFields as a field id on that surface.
							bool _surfaceItemFound = false;
							//check linked surface
							if (_relationalSurface != _surfaceItem.surfaceId.ToString())
							{
								//find the correct surface item id
								foreach (oSurfaceField _surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _relationalField))
								{
									foreach (oSurfaceField _surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _surface.surfaceId.ToString() + ",parentSurfaceItemId"))
									{
										foreach (oSurfaceFieldData _surfaceItemData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", _surfaceField.surfaceId + "," + _surfaceField.recId + "," + _surfaceItem.recId))
										{
											_surfaceItemFound = true;
											_defaultValue = _surfaceItemData.surfaceItemId.ToString();
										}
									}
								}
							}
							// With no such child row, a positive ParentSurfaceItemId is used
							// instead. Otherwise the current item id stays.
							if (_surfaceItemFound == false)
							{
								if (_relationalSurface != _surfaceItem.surfaceId.ToString())
								{
									if (ParentSurfaceItemId > 0)
									{
										_defaultValue = ParentSurfaceItemId.ToString();
									}
								}
							}
							// Reads the related field's definition and its stored value for the
							// chosen item, then formats the value by the related field's type. The
							// caption found here is used only when the label row has no caption of
							// its own.
							foreach (oSurfaceField _jumpSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", _relationalSurface.ToString() + "," + _relationalField.ToString()))
							{
								_labelLabel = _jumpSurface.surfaceFieldDisplay;
								foreach (oSurfaceFieldData _jumpValue in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _relationalSurface.ToString() + "," + _relationalField.ToString() + "," + _defaultValue))
								{
									// Field types without a case here leave _labelValue as it was.
									switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _jumpSurface.surfaceFieldTypeId))
									{
										case pNums.FieldType.CheckBoxSet:
										case pNums.FieldType.DropDownStatic:
										case pNums.FieldType.Text:
										case pNums.FieldType.FileLink:
											_labelValue = _jumpValue.surfaceFieldValueChar;
											break;

										case pNums.FieldType.DigitsOnly:
											_labelValue = _jumpValue.surfaceFieldValueNum.ToString();
											break;

										case pNums.FieldType.Decimal:
											_labelValue = _jumpValue.surfaceFieldValueDecimal.ToString();
											break;

										case pNums.FieldType.DateValue:
											// Dates default to day/month/year. surfaceDateTypeId
											// on the label row switches this to full month name
											// plus year, or to the year alone.
											string _dateFormat = "dd/MM/yyyy";
											if (_dateTypeId == (int)pNums.SurfaceDateType.dateType.monthYear)
											{
												_dateFormat = "MMMM yyyy";
											}
											else if (_dateTypeId == (int)pNums.SurfaceDateType.dateType.yearOnly)
											{
												_dateFormat = "yyyy";
											}
											_labelValue = _jumpValue.surfaceFieldValueDate.ToString(_dateFormat);
											break;

										// The stored value is a lookup id. The first matching
										// oSurfaceLookup display is shown, or an empty string when
										// none matches.
										case pNums.FieldType.Lookup:
										case pNums.FieldType.DropDownConstant:
											_labelValue = "";
											foreach (oSurfaceLookup _lookups in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _jumpValue.surfaceFieldLookupID.ToString()))
											{
												_labelValue = _lookups.display;
												break;
											}
											break;

										case pNums.FieldType.Logical:
											_labelValue = _jumpValue.surfaceFieldValueBool ? "Yes" : "No";
											break;

										// Handles calculated fields on the related surface. A
										// Lookup calculation is recomputed from its source field.
										// Other calculations, except Divide, show the stored
										// decimal, and Age replaces it with years. An Aggregation
										// Sum configured on this label row is summed again.
										// Everything else, Divide included, shows the stored text.
										case pNums.FieldType.Action:
											_labelValue = "";
											// For the Lookup calculation the source value is read
											// from the stored data of the related item.
											if (_jumpSurface.actionType == (int)pNums.SurfaceField.fieldActionType.Calculation && _jumpSurface.action == _lookupAction.recId)
											{
												decimal parsedData = 0;
												bool _combineSuccess = false;
												// Finds the source field in this form's field table
												// by the related field's actionSource, then reads
												// its first stored value for the related item.
												// Digits-only and Decimal sources use their numeric
												// columns, and other types must parse as a decimal
												// from the text column. With no stored row, a
												// digits-only source still yields 0 and is passed
												// on, while a text source fails and leaves the value
												// empty.
												foreach (DataRow _calcField in _mainFields.Where(fflds => fflds.Field<int>("recId").Equals(_jumpSurface.actionSource)).ToList())
												{
													int fflds_recId = int.Parse(_calcField["recId"].ToString());
													int _fieldType = int.Parse(_calcField["surfaceFieldTypeId"].ToString());
													string _fieldValue = "";
													int _numfld = 0;
													decimal _decimalfld = 0;
													foreach (oSurfaceFieldData _srcData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", _jumpSurface.surfaceId + "," + _jumpValue.surfaceItemId + "," + fflds_recId))
													{
														_fieldValue = _srcData.surfaceFieldValueChar;
														int.TryParse(_srcData.surfaceFieldValueNum.ToString(), out _numfld);
														decimal.TryParse(_srcData.surfaceFieldValueDecimal.ToString(), out _decimalfld);
														break;
													}
													if (_fieldType == (int)pNums.SurfaceField.fieldType.DigitsOnly)
													{
														_combineSuccess = decimal.TryParse(_numfld.ToString(), out parsedData);
													}
													else if (_fieldType == (int)pNums.SurfaceField.fieldType.Decimal)
													{
														_combineSuccess = true;
														parsedData = _decimalfld;
													}
													else
													{
														_combineSuccess = decimal.TryParse(_fieldValue, out parsedData);
													}
												}
												if (_combineSuccess == true)
												{
													// CalculateLookup receives the label's own row and
													// the parsed source value, and returns the text to
													// show.
													_labelValue = CalculateLookup(_sLabels, parsedData);
												}
											}
											else if (_jumpSurface.actionType == (int)pNums.SurfaceField.fieldActionType.Calculation && _jumpSurface.action != _divideAction.recId)
											{
												// The stored decimal goes through
												// returnFormattedDecimal first. An Age action below
												// may replace it.
												_labelValue = utils.returnFormattedDecimal(Convert.ToString(_jumpValue.surfaceFieldValueDecimal));
												foreach (oSurfaceAction _actObj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", _jumpSurface.action.ToString()))
												{
													//Other Calculations
													if (_actObj.action == "Age")
													{
														DateTime? _dateCreated = null;
														foreach (oSurfaceFieldData _fdata in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", _jumpSurface.surfaceId + "," + _jumpValue.surfaceItemId + "," + _jumpSurface.actionSource))
														{
															_dateCreated = _fdata.surfaceFieldValueDate;
															break;
														}
														if (_dateCreated != null)
														{
															_labelValue = utils.FormatAge(Convert.ToDateTime(_dateCreated), DateTime.Now).years.ToString();
														}
													}
												}
											}
											else if (_actionType == (int)pNums.SurfaceField.fieldActionType.Aggregation && _action == _sumAction.recId)
											{
												int _actionSourceId = 0;
												if (int.TryParse(_actionValue, out _actionSourceId))
												{
													_labelValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(_actionSourceId, _actionSource, _surfaceItem.recId).ToString());
												}
											}
											else
											{
												_labelValue = _jumpValue.surfaceFieldValueChar;
											}
											break;

										case pNums.FieldType.CheckBoxSetLookup:
											_labelValue = "";
											// The stored text holds lookup ids joined by "~|~",
											// and any part of an entry from "~R~" onward is
											// dropped. For example, "4~|~7~R~x" looks up 4 and 7
											// and joins their displays with ", ". Ids with no
											// lookup row are skipped.
											string[] _lookupIdS = _jumpValue.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
											for (int i = 0; i < _lookupIdS.Length; ++i)
											{
												string sitem = _lookupIdS[i];
												string _strLookupId = "";
												if (sitem.IndexOf("~R~") >= 0)
												{
													_strLookupId = sitem.Substring(0, sitem.IndexOf("~R~"));
												}
												else
												{
													_strLookupId = sitem;
												}
												foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _strLookupId))
												{
													if (_labelValue == string.Empty)
													{
														_labelValue = _lookup.display;
													}
													else _labelValue = _labelValue + ", " + _lookup.display;

												}
											}
											break;

										case pNums.FieldType.ImageLink:
											// Sets the preview div's background to the
											// placeholder, then to the uploaded file's path.
											// _found keeps the value label untouched for image
											// links.
											HtmlGenericControl pnlFilePreviewDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(_fieldName + "Div");
											if (pnlFilePreviewDiv != null)
											{
												string _noImage = "/images/placeholder.png";
												pnlFilePreviewDiv.Style.Add("background-image", "url(" + _noImage + ")");
											}
											if (pnlFilePreviewDiv != null)
											{
												string _FileUrl = "/upload/surface/" + _jumpValue.surfaceFieldValueChar;
												pnlFilePreviewDiv.Style.Add("background-image", "url(" + _FileUrl + ")");
											}
											_found = true;
											break;

										case pNums.FieldType.FileAttachment:
											// Attachments bind to the resolved item id in
											// _defaultValue. They are skipped when that id is not
											// positive or the container is missing, and the value
											// label still receives the empty text.
											HtmlGenericControl _AttachmentsControl = (HtmlGenericControl)pnlSurfaceForm.FindControl(_fieldName + "LabelfAttachments");
											int _surfaceItemAttachmentId = 0;
											int.TryParse(_defaultValue, out _surfaceItemAttachmentId);
											if (_AttachmentsControl != null && _surfaceItemAttachmentId > 0)
											{
												BindAttachments(_surfaceItemAttachmentId, _AttachmentsControl, _jumpSurface.surfaceFieldName);
											}
											break;

										case pNums.FieldType.Note:
											// Notes follow the same rule as attachments: a
											// positive resolved item id and an existing container
											// are both required.
											HtmlGenericControl _NotesControl = (HtmlGenericControl)pnlSurfaceForm.FindControl(_fieldName + "LabelfNotes");
											int _surfaceItemNotesId = 0;
											int.TryParse(_defaultValue, out _surfaceItemNotesId);
											if (_NotesControl != null && _surfaceItemNotesId > 0)
											{
												BindNotes(_surfaceItemNotesId, _NotesControl);
											}
											break;
									}
								}
							}
						
						}
						#endregion
						// The local caption wins when it is non-empty; otherwise the caption found
						// during resolution is used.
						Label _lblCLabel = (Label)pnlSurfaceForm.FindControl("lbl" + _fieldName + "Label");
						if (_lblCLabel != null)
						{
							if (!string.IsNullOrEmpty(_fieldLabelText)) _lblCLabel.Text = _fieldLabelText;
							else _lblCLabel.Text = _labelLabel;
						}
						if (_found == false)
						{
							// The value is HTML-encoded before display, so stored text appears as
							// literal characters rather than markup.
							Label _lblCValue = (Label)pnlSurfaceForm.FindControl("lbl" + _fieldName + "Value");
							if (_lblCValue != null) _lblCValue.Text = Server.HtmlEncode(_labelValue);
						}
					}
					_controlledGroups = _controlledGroups ?? "";
				}

				// Populate all hidden textboxes
				foreach (DataRow _hiddenFields in _mainFields.Where(fflds => fflds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.TextHidden)).ToList())
				{
					bool _isControlled = false;
					bool _isReadOnly = false;
					bool _IsrequiredNew = false;
					bool _cloneable = false;
					bool.TryParse(_hiddenFields["isControlled"].ToString(), out _isControlled);
					bool.TryParse(_hiddenFields["isReadOnly"].ToString(), out _isReadOnly);
					bool.TryParse(_hiddenFields["required"].ToString(), out _IsrequiredNew);
					bool.TryParse(_hiddenFields["isCloneable"].ToString(), out _cloneable);

					bool enabled = (_isReadOnly == false && _isControlled == false) ? true : false;
					// On a new item, a clone, or an unfinished wizard item, a field that is only
					// read-only becomes editable, while controlled fields stay locked. For
					// example, isReadOnly true, isControlled false and isNew true give enabled
					// true.
					if (isNew == true || IsClone == true || (SurfaceApp.isWizzard && _surfaceItem.isWizardCompleted != true))
					{
						if (_isControlled == false)
						{
							enabled = true;
						}
					}

					int _recId = int.Parse(_hiddenFields["recId"].ToString());
					int _parentId = int.Parse(_hiddenFields["parentId"].ToString());
					int _surfaceId = int.Parse(_hiddenFields["surfaceId"].ToString());
					string _fieldName = _hiddenFields["surfaceFieldName"].ToString();
					string _controlledValue = _hiddenFields["controlledValue"].ToString();
					int _actionType = 0;
					int.TryParse(_hiddenFields["actionType"].ToString(), out _actionType);
					int _action = 0;
					int.TryParse(_hiddenFields["action"].ToString(), out _action);
					int _actionSource = 0;
					int.TryParse(_hiddenFields["actionSource"].ToString(), out _actionSource);
					string _actionValue = _hiddenFields["actionValue"].ToString();
					TextBox _hiddenTxt = (TextBox)pnlSurfaceForm.FindControl(_fieldName);
					if (_hiddenTxt != null)
					{
						// Clearing first means a box with no action, or one whose action finds
						// nothing, ends up empty rather than keeping posted text.
						_hiddenTxt.Text = "";
						// Same lookup calculation as for labels. Here the source value is read for
						// the current item, on the source field's own surfaceId.
						if (_actionType == (int)pNums.SurfaceField.fieldActionType.Calculation && _action == _lookupAction.recId)
						{
							decimal parsedData = 0;
							bool _combineSuccess = false;
							foreach (DataRow _calcField in _mainFields.Where(fflds => fflds.Field<int>("recId").Equals(_actionSource)).ToList())
							{
								int fflds_recId = int.Parse(_calcField["recId"].ToString());
								int _fieldType = int.Parse(_calcField["surfaceFieldTypeId"].ToString());
								string _fieldValue = "";
								int _numfld = 0;
								decimal _decimalfld = 0;
								// Only the first stored row is used. With none, the numeric
								// defaults of 0 and the empty text apply.
								foreach (oSurfaceFieldData _srcData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", _calcField["surfaceId"].ToString() + "," + _surfaceItem.recId + "," + fflds_recId))
								{
									_fieldValue = _srcData.surfaceFieldValueChar;
									int.TryParse(_srcData.surfaceFieldValueNum.ToString(), out _numfld);
									decimal.TryParse(_srcData.surfaceFieldValueDecimal.ToString(), out _decimalfld);
									break;
								}
								if (_fieldType == (int)pNums.SurfaceField.fieldType.DigitsOnly)
								{
									_combineSuccess = decimal.TryParse(_numfld.ToString(), out parsedData);
								}
								else if (_fieldType == (int)pNums.SurfaceField.fieldType.Decimal)
								{
									_combineSuccess = true;
									parsedData = _decimalfld;
								}
								else
								{
									_combineSuccess = decimal.TryParse(_fieldValue, out parsedData);
								}
							}
							if (_combineSuccess == true)
							{
								_hiddenTxt.Text = CalculateLookup(_hiddenFields, parsedData);
							}
						}
						//Check for aggregate sum actions
						else if (_actionType == (int)pNums.SurfaceField.fieldActionType.Aggregation && _action == _sumAction.recId)
						{
							int _actionSourceId = 0;
							if (int.TryParse(_actionValue, out _actionSourceId))
							{
								decimal _sum = xData.GetSurfaceAggregationSum(_actionSourceId, _actionSource, _surfaceItem.recId);
								_hiddenTxt.Text = utils.returnFormattedDecimal(_sum.ToString());
							}
						}
						//User Id
						if (_actionType == (int)pNums.ActionType.Item_Code)
						{
							if (_hiddenTxt.Text == "")
							{
								int _loggedInUserId = 0;
								// The user id is 0 when no session user exists, and it is passed
								// as the "userId" parameter.
								if (utils.verifySession("user")) _loggedInUserId = ((oUser)Session["user"]).recId;
								List<oDynamicParam> _params = new List<oDynamicParam>();
								oDynamicParam _para = new oDynamicParam();
								_para.paramDisplayName = "userId";
								_para.paramObject = _loggedInUserId;
								_params.Add(_para);
								DataTable _dtSiCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", _params);
								if (_dtSiCode.Rows.Count > 0)
								{
									_hiddenTxt.Text = _dtSiCode.Rows[0].Field<string>(0);
									// Leave blank if returned Id is -1, this indicates the user does not have an external code
									if (_hiddenTxt.Text == "-1") _hiddenTxt.Text = "";
								}
								// Leave empty if there is no external code to append
								else _hiddenTxt.Text = "";
							}
						}
						//Math logic
						if (_actionType == (int)pNums.ActionType.Child)
						{
							// Child actions overwrite any earlier text with
							// GetSurfaceFieldAggregationSum for the current item, keyed by
							// actionValue.
							decimal _sum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, _actionValue);
							_hiddenTxt.Text = utils.returnFormattedDecimal(_sum.ToString());
						}

						// Boxes with a Divide or Lookup calculation, an Aggregation Sum or a Child
						// action are always disabled. Item_Code and plain boxes follow the enabled
						// flag worked out above.
						if (
							(_actionType == (int)pNums.SurfaceField.fieldActionType.Calculation && (_action == _divideAction.recId || _action == _lookupAction.recId)) ||
							(_actionType == (int)pNums.SurfaceField.fieldActionType.Aggregation && _action == _sumAction.recId) ||
							_actionType == (int)pNums.ActionType.Child
						   ) _hiddenTxt.Enabled = false;
						else _hiddenTxt.Enabled = enabled;
						// Each parent id is added once. For example, two filled boxes under parent
						// 12 give "|12|", not "|12||12|".
						if (_hiddenTxt.Text != "" && !_controlledGroups.Contains("|" + _parentId + "|"))
						{
							_controlledGroups = _controlledGroups + "|" + _parentId + "|";
						}
					}
				}

				#region Comments Moderation
				oExaminationAuthoringandModeration Entity = new oExaminationAuthoringandModeration();
				// Takes the first stored entity whose itemId equals the current item, passing
				// "publ_" as the last argument. With no row, the blank entity stays, so the checks
				// below see default values.
				foreach (oExaminationAuthoringandModeration _storedEntity in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
				{
					Entity = _storedEntity;
					break;
				}
				// The loaded, or blank, entity is assigned to base.Entity before the controls are
				// filled from it.
				base.Entity = Entity;
				//Dump field values - Basic Fileds, upload fields, sliders, audio fields and the video fields
				if (Entity.SubjectOverview_SubjectInformation_Year.Year > 1901) SubjectOverview_SubjectInformation_Year.Text = Entity.SubjectOverview_SubjectInformation_Year.Year.ToString();
				//Dropdown list
				DataTable _dtExaminerOptions = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + EscapeSqlLiteral(handler.ReturnSetup().code) + "' ORDER By surname ", true);
				SubjectOverview_SubjectResources_Examiner.DataSource = _dtExaminerOptions;
				SubjectOverview_SubjectResources_Examiner.DataTextField = "Display";
				SubjectOverview_SubjectResources_Examiner.DataValueField = "recId";
				SubjectOverview_SubjectResources_Examiner.DataBind();
				SubjectOverview_SubjectResources_Examiner.Items.Insert(0, new ListItem("Select", "0"));
				if (SubjectOverview_SubjectResources_Examiner.Items.FindByValue(Entity.SubjectOverview_SubjectResources_Examiner.ToString()) != null)
					SubjectOverview_SubjectResources_Examiner.SelectedValue = Entity.SubjectOverview_SubjectResources_Examiner.ToString();
				// The subject name summary comes from the subject management table, matched on
				// itemID. Only the first row is used.
				if (Entity.SubjectOverview_SubjectInformation_SubjectName.ToString() != string.Empty)
				{
					foreach (DataRow _Details in xData.GetCustomTypedTable("Select Subjects_SubjectDetails_SubjectName AS Display FROM publ_SubjectManagement WHERE itemID = " + Entity.SubjectOverview_SubjectInformation_SubjectName.ToString(), false).Rows)
					{
						lblNone_SubjectSummary_SubjectNameValue.Text = Server.HtmlEncode(_Details[0].ToString());
						break;
					}
				}
				if (Entity.SubjectOverview_SubjectInformation_Level.ToString() != string.Empty)
				{
					// The level summary shows the first matching lookup display. Unlike the other
					// summaries, this text is not HTML-encoded.
					foreach (oSurfaceLookup _Details in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", Entity.SubjectOverview_SubjectInformation_Level.ToString()))
					{
						lblNone_SubjectSummary_LevelValue.Text = _Details.display;
						break;
					}
				}
				//Dropdown list
				DataTable _dtInternalModeratorOptions = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + EscapeSqlLiteral(handler.ReturnSetup().code) + "' ORDER By surname  ", true);
				SubjectOverview_SubjectResources_InternalModerator.DataSource = _dtInternalModeratorOptions;
				SubjectOverview_SubjectResources_InternalModerator.DataTextField = "Display";
				SubjectOverview_SubjectResources_InternalModerator.DataValueField = "recId";
				SubjectOverview_SubjectResources_InternalModerator.DataBind();
				SubjectOverview_SubjectResources_InternalModerator.Items.Insert(0, new ListItem("Select", "0"));
				if (SubjectOverview_SubjectResources_InternalModerator.Items.FindByValue(Entity.SubjectOverview_SubjectResources_InternalModerator.ToString()) != null)
					SubjectOverview_SubjectResources_InternalModerator.SelectedValue = Entity.SubjectOverview_SubjectResources_InternalModerator.ToString();

				//Dropdown list
				if (SubjectOverview_SubjectInformation_Type.Items.FindByValue(Entity.SubjectOverview_SubjectInformation_Type.ToString()) != null)
					SubjectOverview_SubjectInformation_Type.SelectedValue = Entity.SubjectOverview_SubjectInformation_Type.ToString();
				//Dropdown list
				if (SubjectOverview_SubjectInformation_Level.Items.FindByValue(Entity.SubjectOverview_SubjectInformation_Level.ToString()) != null)
					SubjectOverview_SubjectInformation_Level.SelectedValue = Entity.SubjectOverview_SubjectInformation_Level.ToString();
				//Dropdown list
				DataTable _dtReviewerOptions = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + EscapeSqlLiteral(handler.ReturnSetup().code) + "' ORDER By surname ", true);
				SubjectOverview_SubjectResources_Reviewer.DataSource = _dtReviewerOptions;
				SubjectOverview_SubjectResources_Reviewer.DataTextField = "Display";
				SubjectOverview_SubjectResources_Reviewer.DataValueField = "recId";
				SubjectOverview_SubjectResources_Reviewer.DataBind();
				SubjectOverview_SubjectResources_Reviewer.Items.Insert(0, new ListItem("Select", "0"));
				if (SubjectOverview_SubjectResources_Reviewer.Items.FindByValue(Entity.SubjectOverview_SubjectResources_Reviewer.ToString()) != null)
					SubjectOverview_SubjectResources_Reviewer.SelectedValue = Entity.SubjectOverview_SubjectResources_Reviewer.ToString();
				// The summary label shows the stored text HTML-encoded, and only when that text is
				// non-empty.
				if (Entity.SubjectOverview_SubjectInformation_DocumentPassword.ToString() != string.Empty) lblNone_SubjectSummary_DocumentPasswordValue.Text = Server.HtmlEncode(Entity.SubjectOverview_SubjectInformation_DocumentPassword.ToString());
				if (Entity.SubjectOverview_SubjectInformation_Status.ToString() != string.Empty)
				{
					// The status summary shows the first matching lookup display, set without
					// encoding.
					foreach (oSurfaceLookup _Details in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", Entity.SubjectOverview_SubjectInformation_Status.ToString()))
					{
						lblNone_SubjectSummary_StatusValue.Text = _Details.display;
						break;
					}
				}
				//Dropdown list
				DataTable _dtExternalModeratorOprions = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + EscapeSqlLiteral(handler.ReturnSetup().code) + "' ORDER By surname  ", true);
				SubjectOverview_SubjectResources_ExternalModerator.DataSource = _dtExternalModeratorOprions;
				SubjectOverview_SubjectResources_ExternalModerator.DataTextField = "Display";
				SubjectOverview_SubjectResources_ExternalModerator.DataValueField = "recId";
				SubjectOverview_SubjectResources_ExternalModerator.DataBind();
				SubjectOverview_SubjectResources_ExternalModerator.Items.Insert(0, new ListItem("Select", "0"));
				if (SubjectOverview_SubjectResources_ExternalModerator.Items.FindByValue(Entity.SubjectOverview_SubjectResources_ExternalModerator.ToString()) != null)
					SubjectOverview_SubjectResources_ExternalModerator.SelectedValue = Entity.SubjectOverview_SubjectResources_ExternalModerator.ToString();
				//Dropdown list
				if (SubjectOverview_SubjectInformation_Paper.Items.FindByValue(Entity.SubjectOverview_SubjectInformation_Paper.ToString()) != null)
					SubjectOverview_SubjectInformation_Paper.SelectedValue = Entity.SubjectOverview_SubjectInformation_Paper.ToString();
				//cascading dropdownlist values
				if (Entity.SubjectOverview_SubjectInformation_Level > 0)
				{
					PopulateSubjectsFromLevel(Entity.SubjectOverview_SubjectInformation_Level);
					if (SubjectOverview_SubjectInformation_SubjectName.Items.FindByValue(Entity.SubjectOverview_SubjectInformation_SubjectName.ToString()) != null)
						SubjectOverview_SubjectInformation_SubjectName.SelectedValue = Entity.SubjectOverview_SubjectInformation_SubjectName.ToString();
				}
				//Dropdown list
				DataTable _dtAssessmentOprions = xData.GetCustomTypedTable("Select recId, surname + ', ' + name As Display FROM pal_User WHERE isActive = 1 AND customerCode = '" + EscapeSqlLiteral(handler.ReturnSetup().code) + "' ORDER By surname  ", true);
				SubjectOverview_SubjectResources_AssessmentSpecialist.DataSource = _dtAssessmentOprions;
				SubjectOverview_SubjectResources_AssessmentSpecialist.DataTextField = "Display";
				SubjectOverview_SubjectResources_AssessmentSpecialist.DataValueField = "recId";
				SubjectOverview_SubjectResources_AssessmentSpecialist.DataBind();
				SubjectOverview_SubjectResources_AssessmentSpecialist.Items.Insert(0, new ListItem("Select", "0"));
				if (SubjectOverview_SubjectResources_AssessmentSpecialist.Items.FindByValue(Entity.SubjectOverview_SubjectResources_AssessmentSpecialist.ToString()) != null)
					SubjectOverview_SubjectResources_AssessmentSpecialist.SelectedValue = Entity.SubjectOverview_SubjectResources_AssessmentSpecialist.ToString();
				// Text values are copied only when not empty, so an empty stored value does not
				// clear what the box already holds.
				if (Entity.SubjectOverview_SubjectInformation_SubjectCode != string.Empty) SubjectOverview_SubjectInformation_SubjectCode.Text = Entity.SubjectOverview_SubjectInformation_SubjectCode;
				if (Entity.SubjectOverview_SubjectInformation_DocumentPassword != string.Empty) SubjectOverview_SubjectInformation_DocumentPassword.Text = Entity.SubjectOverview_SubjectInformation_DocumentPassword;
				//Dropdown list
				if (SubjectOverview_SubjectInformation_Status.Items.FindByValue(Entity.SubjectOverview_SubjectInformation_Status.ToString()) != null)
					SubjectOverview_SubjectInformation_Status.SelectedValue = Entity.SubjectOverview_SubjectInformation_Status.ToString();
				// Formatted by utils.formatDateToString, and only when the stored year is after
				// 1901.
				if (Entity.SubjectOverview_SubjectInformation_TimeSinceStatusChange.Year > 1901) SubjectOverview_SubjectInformation_TimeSinceStatusChange.Text = utils.formatDateToString(Entity.SubjectOverview_SubjectInformation_TimeSinceStatusChange);

				// Each drop-down list field whose relationalFields points at a DropDownConstant
				// field passes both rows to SetSurfaceControlState. After that pass, each
				// DropDownConstant field on this form gets the call with no related field.
				foreach (DataRow _relFlds in MainFieldTable.AsEnumerable().Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.DropDownList)).ToList())
				{
					string _relationalFieldSelect = _relFlds["relationalFields"].ToString();
					foreach (oSurfaceField _surFieldSelect in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _relationalFieldSelect))
					{
						if (_surFieldSelect.surfaceFieldTypeId == (int)pNums.SurfaceField.fieldType.DropDownConstant)
						{
							SetSurfaceControlState(_surfaceItem, _relFlds, _surFieldSelect);
						}
					}
				}
				foreach (DataRow _ctrlFlds in _mainFields.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.DropDownConstant)).ToList())
					SetSurfaceControlState(_surfaceItem, _ctrlFlds, null);
				#endregion
				// Populate all grids
				foreach (DataRow _grids in _mainFields.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.SurfaceGrid)).ToList())
				{
					bool _isControlled = false;
					bool _isReadOnly = false;
					bool.TryParse(_grids["isControlled"].ToString(), out _isControlled);
					bool.TryParse(_grids["isReadOnly"].ToString(), out _isReadOnly);
					int _surfaceId = int.Parse(_grids["surfaceId"].ToString());
					string _fieldName = _grids["surfaceFieldName"].ToString();
					string _relationalSurface = _grids["relationalSurface"].ToString();
					string _relationalValues = _grids["relationalValues"].ToString();
					bool _defaultCurrent = false; bool.TryParse(_grids["defaultToCurrent"].ToString(), out _defaultCurrent);
					bool _isComparable = false; bool.TryParse(_grids["isComparable"].ToString(), out _isComparable);
					bool enabled = (_isReadOnly == false && _isControlled == false) ? true : false;
					// Grid, compare and form panels are found by names built from the prefix,
					// surfaceId and field name. A missing placeholder skips the whole grid.
					HtmlGenericControl _gridPlaceHolder = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + _fieldName);
					Panel _gridPanel = null;
					if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" + _fieldName) != null) _gridPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" + _fieldName);
					Panel _compPanel = null;
					if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" + _fieldName) != null) _compPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" + _fieldName);
					Panel _formPanel = null;
					if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + _surfaceId.ToString() + "_" + _fieldName) != null) _formPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + _surfaceId.ToString() + "_" + _fieldName);

					if (_gridPlaceHolder != null)
					{
						DataTable _surfaceData = new DataTable();
						int _relSurfaceId = 0;
						oSurface oSurf = new oSurface();
						bool _isPublished = false;
						foreach (oSurface _surf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", _relationalSurface))
						{
							_relSurfaceId = _surf.recId;
							oSurf = _surf;
							_isPublished = _surf.isPublished;
							break;
						}
						if (_relSurfaceId > 0)
						{
							int rowLimit = 0;
							int.TryParse(_relationalValues, out rowLimit);
							// Controlled grids get the summarized query. Other grids read
							// published or working data depending on the child surface's
							// isPublished.
							if (_isControlled == true)
							{
								_surfaceData = xData.GetChildSurfaceQueryDataSummarized(_relSurfaceId, SurfaceAppItemId, rowLimit);
							}
							else
							{
								if (_isPublished == true)
								{
									_surfaceData = xData.GetChildPublishedSurfaceData(_relSurfaceId, SurfaceAppItemId, _loggedInUser.recId, rowLimit);
								}
								else
								{
									_surfaceData = xData.GetChildSurfaceQueryData(_relSurfaceId, SurfaceAppItemId, rowLimit);
								}
								//Blank Added Record
								if ((_surfaceData.Rows.Count == 0 && _defaultCurrent == true) || (SurfaceAppItemId == 0 && _defaultCurrent == true && _surfaceData.Rows.Count > 0))
								{
									DataTable emptyData = new DataTable();
									int _userId = 0;
									if (utils.verifySession("user")) _userId = ((oUser)Session["user"]).recId;
									xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _relSurfaceId.ToString());
									if (_surfaceData.Rows.Count == 0)
									{
										if (_isPublished == true)
										{
											_surfaceData = xData.GetChildPublishedSurfaceData(_relSurfaceId, 0, _loggedInUser.recId, 0);
										}
										else
										{
											_surfaceData = xData.GetChildSurfaceQueryData(_relSurfaceId, 0, 0);
										}
									}
								}
							}
							if (_gridPanel != null)
							{
								Repeater _gridRepeater = null;
								// Each Repeater directly inside the grid panel is bound.
								// SetAggregates runs on the data before each bind, and the
								// "childButtons" session entry is removed afterwards.
								// _gridRepeater ends up holding the last repeater found.
								foreach (Control _child in _gridPanel.Controls)
								{
									if (_child.GetType() == typeof(Repeater))
									{
										_gridRepeater = (Repeater)_child;
										SetAggregates(_surfaceData, _relSurfaceId);
										_gridRepeater.DataSource = _surfaceData;
										_gridRepeater.DataBind();
										utils.disposeSession("childButtons");
									}
								}
								// Comparable grids switch to the compare panel and hide the grid
								// panel itself.
								if (_isComparable == true && _compPanel != null)
								{
									//Only run compare if set
									BindCompareDropdowns(oSurf, _fieldName);
									_compPanel.Visible = true;
									_gridPanel.Visible = false;
								}
								//Edit Actual Last Added item
								else if (_gridRepeater != null && _gridRepeater.Items.Count > 0 && _surfaceData.Rows.Count > 0 && _surfaceData.Columns["itemId"] != null && _isReadOnly == false && _isControlled == false)
								{
									foreach (oSurfaceGridOptions _surfOpt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", oSurf.recId.ToString()))
									{
										//Editable inline
										if (_surfOpt.allowEdit == true && _surfOpt.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.editType)
										{
											//set the first one to the one created
											int childItemId = int.Parse(_surfaceData.Rows[0]["itemId"].ToString());
											RepeaterItem inlineItem = _gridRepeater.Items[0];
											EditChild(childItemId, inlineItem);
										}
										break;
									}
								}
							}
						}
					}
				}
				// Attachments and Notes bind
				BindSurfaceAttachments(_surfaceItem.recId);
				BindSurfaceNotes(_surfaceItem.recId);

				// Builds a comma-separated list of "tog" + name ids for controlled group starts
				// whose recId appears in _controlledGroups. For example, groups A (recId 12) and B
				// (recId 30) with "|12||30|" give "togA,togB".
				string _expandGroupAccordians = "";
				foreach (DataRow _groups in _mainFields.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.GroupingStart)).ToList())
				{
					bool _isControlled = false;
					bool.TryParse(_groups["isControlled"].ToString(), out _isControlled);
					int _recId = int.Parse(_groups["recId"].ToString());
					string _fieldName = _groups["surfaceFieldName"].ToString();
					if (_isControlled == true && _controlledGroups.Contains("|" + _recId + "|"))
					{
						if (_expandGroupAccordians == string.Empty)
						{
							_expandGroupAccordians = "tog" + _fieldName;
						}
						else _expandGroupAccordians = _expandGroupAccordians + "," + "tog" + _fieldName;
					}
				}
				// The list is stored in ViewState on every run, but it is sent to
				// ExpandSurfaceGroupAccordian as a startup script only on postback.
				ViewState["ExpandSurfaceGroupAccordianIds"] = _expandGroupAccordians;
				if (Page.IsPostBack)
				{
					ScriptManager.RegisterStartupScript(Page, Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + _expandGroupAccordians + "');", true);
				}
				// Set visible tabs
				#region SurfaceWizzard
				if (SurfaceApp.isWizzard)
				{
					// Set default step
					bool wizardCompleted = false;
					// Completion comes from SurfaceAppItem, not from the _surfaceItem argument,
					// and a null SurfaceAppItem counts as not completed.
					if (SurfaceAppItem != null) wizardCompleted = SurfaceAppItem.isWizardCompleted;
					if (wizardCompleted == false && _loggedInUser.userType == 1)
					{
						// Remove all tabs but first
						var _sTabElements = _mainFields.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.Tab) && tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));
						if (_sTabElements.Count() > 0)
						{
							ArrayList _sTabList = utils.ConvertDataTableToList(_sTabElements.CopyToDataTable(), typeof(oSurfaceField));
							pnlWizzardButtons.Visible = true;
							pnlFormButtons.Visible = false;
							pnlFormButtonsSingleItem.Visible = false;
							lnkSave.Visible = false;
							lnkRefresh.Visible = false;
							lnkBack.Visible = false;

							SetLastTabUsed(_sTabList);
						}
					}
					else
					{
						// Remove Hidden Tab Wizzard
						var _sTabElements = _mainFields.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.Tab) && tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));
						ArrayList _sTabList = new ArrayList();
						if (_sTabElements.Count() > 0)
						{
							_sTabList = utils.ConvertDataTableToList(_sTabElements.CopyToDataTable(), typeof(oSurfaceField));
							MaintainActiveTab(_sTabList);
							SetTabsVisible(_sTabList);
						}
						// For users at or above the user permission level on a saved wizard item,
						// idIndex becomes the 1-based position of the first wizard-hidden tab
						// whose accessLevel User.userType meets, or the tab count when no tab
						// qualifies. On first load the hidden field gets idIndex - 1; for example,
						// the third tab gives "2". On postback the field is cleared.
						if (_loggedInUser.userType >= (int)pNums.UserPermissionLevel.levelType.user)
						{
							if (SurfaceApp.isWizzard && SurfaceAppItem != null && SurfaceAppItem.recId != 0)
							{
								int idIndex = 0;
								foreach (oSurfaceField surfField in _sTabList)
								{
									idIndex++;
									if (surfField.isHiddenFromWizzard == true && (User.userType >= surfField.accessLevel))
									{
										break;
									}
								}
								if (idIndex > 0)
								{
									HiddenField hfActiveTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
									if (Page.IsPostBack == false)
									{
										hfActiveTabIndex.Value = (idIndex - 1).ToString();
									}
									else
									{
										hfActiveTabIndex.Value = "";
									}
								}
							}
						}
						pnlFormButtons.Visible = true;
						pnlFormButtonsSingleItem.Visible = false;
						pnlWizzardButtons.Visible = false;
						lnkSave.Visible = true;
						lnkRefresh.Visible = true;
						lnkBack.Visible = true;
						//Save exception
						btnSave.ValidationGroup = "";
						btnSaveAndNew.ValidationGroup = "";
						btnSaveBack.ValidationGroup = "";
						// Enable javascript validation
						btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
						btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
						btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
					}
				}
				else
				{//Item display logic (NON WIZARD)
					// Non-wizard surfaces always show the normal form buttons and apply
					// SetTabsVisibleNoWizard to the active top-level tabs.
					pnlFormButtons.Visible = true;
					pnlFormButtonsSingleItem.Visible = false;
					pnlWizzardButtons.Visible = false;
					lnkSave.Visible = true;
					lnkRefresh.Visible = true;
					lnkBack.Visible = true;
					var _sTabElements = _mainFields.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.SurfaceField.fieldType.Tab) && tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));
					if (_sTabElements.Count() > 0)
					{
						ArrayList _sTabList = utils.ConvertDataTableToList(_sTabElements.CopyToDataTable(), typeof(oSurfaceField));
						SetTabsVisibleNoWizard(_sTabList);
					}
				}
				#endregion
				// Set custom controls visible
				SetCustomVisible();
				// Set custom populate add-on
				PerformCustomPopulateAddOn();
				// The custom visibility and add-on steps run after all the standard population,
				// and the update panel is refreshed last.
				upSurface.Update();
			}
		}
		catch (Exception _e)
		{
			// Logs the exception with the method name and the session user. The redirect passes
			// false, so the request is not aborted at this point.
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, _e, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Doubles each single quote for use inside a quoted SQL literal and turns null into an empty
	/// string. For example, ab'c becomes ab''c.
	/// </summary>
	private static string EscapeSqlLiteral(string value)
	{
		return (value ?? string.Empty).Replace("'", "''");
	}
}
