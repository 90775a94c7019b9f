/*
 * Fills the ASP.NET form for one item on every request where save was not clicked, drawing on the
 * field metadata in MainFieldTable, typed rows read through xData, the session user and an
 * oExaminationDocumentPack record matched on the item id. The one method works through the
 * metadata in a fixed order: group visibility by access level, label fields, calculated fields,
 * the document-pack controls, relational and control fields, child grids, item attachments and
 * notes, group expansion, and finally the tab and button state for wizard or non-wizard apps.
 * Action ids found at the start are shared by the label and calculated-field passes. The
 * controlledOnValue string, built during the calculated pass, decides which groups are expanded
 * later. Any exception goes to exception.HandleException, followed by a redirect to "/error".
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Web.Services;
using framework_library;
using framework_business;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase {
	/**
	* 	Populate the Surface Form
	* 	Manipulate the form for existing item or in a specific status
	*   @param _surfaceItem - the surface item requesting the populate event
	*/
	private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, bool isNew = false) {
		// Starts false and is only raised when the app is a wizard and SurfaceAppItem is present;
		// it then decides whether the restricted-user wizard flow applies.
		bool isWizardCompleted = false;
		// The whole population runs inside this try. A failing int.Parse or bool.Parse on a
		// metadata cell, a failed cast of a found control, or a data error ends up in the catch,
		// which redirects to the error page instead of rendering a partial form.
		try {
			//check if save action was clicked - we dont need to re-render the fields
			bool saveClicked = false; 
			// The flag comes from ViewState, so it reflects what an earlier request stored. A
			// missing entry counts as not clicked.
			if (this.ViewState["saveClicked"] != null)
				saveClicked = (bool)this.ViewState["saveClicked"];

			// When saveClicked is true, the entire body is skipped, including upSurface.Update.
			// The controls then keep their posted and view-state values and are not overwritten
			// from the database.
			if (!saveClicked) {  //only need to populate fields on the postback if its for the experience wizzard
				//here we are going to go thew all the field data identify which fields on set to which values
				DataTable _dtSurfaceFields = this.MainFieldTable;
				// AsEnumerable gives a view over the table's rows. The ToList calls further down
				// take a snapshot each time they are reached.
				EnumerableRowCollection<DataRow> eFieldList = _dtSurfaceFields.AsEnumerable();


				//get the current user
				oUser currentUser = new oUser();
				// Without a verified "user" session, currentUser stays a new oUser. Every later
				// access-level comparison and the recId passed to the published-data query then
				// use that object's default values.
				if (utils.verifySession("user"))
					currentUser = (oUser) this.Session["user"];

				//setup the return options as false
				handler.ReturnSetup(false);         

                                //---- get the actions ids so that we can use them later on ---//
                                oSurfaceAction formula =new oSurfaceAction();
                                // Each action holder starts empty and only gets an id if a
                                // matching row is found. If none is found, checks such as action
                                // == lookup.recId compare against the constructor's default recId.
                                oSurfaceAction lookup =new oSurfaceAction();
                                oSurfaceAction sum =new oSurfaceAction();
                                oSurfaceAction fieldAggregateSum =new oSurfaceAction();
                                oSurfaceAction diff =new oSurfaceAction();
                                oSurfaceAction distinctionCount =new oSurfaceAction();
                                oSurfaceAction failedCount =new oSurfaceAction();
                                oSurfaceAction passedCount =new oSurfaceAction();
                                // Scans every surface action row. The row's type and its exact
                                // action name decide which holder is overwritten. Rows with other
                                // types or names are ignored. If two rows match the same holder,
                                // the later row wins; for example, two Calculation rows named
                                // "Sum" leave fieldAggregateSum with the second row's recId.
                                foreach (DataRow actionRow in xData.GetTypedTable("recId",typeof(oSurfaceAction),"","pal_",false).Rows)
                                {
                                    
                                        // actionType, isActive and recId use int.Parse and
                                        // bool.Parse rather than TryParse. A blank or non-numeric
                                        // cell throws and sends the whole request to the error
                                        // handler.
                                        if(int.Parse(actionRow["actionType"].ToString())==(int) pNums.WizardActionType.Formula)
                                        {
                                            // The Formula row named "Divide" becomes formula. Its
                                            // recId is what the label pass and the enable rule
                                            // below use to tell a plain formula apart from a
                                            // lookup formula.
                                            if(actionRow["action"].ToString()=="Divide")
                                            {   
                                                // Copies the row into the holder field by field. The
                                                // same four assignments repeat for each recognised
                                                // action.
                                                formula.action =actionRow["action"].ToString();
                                                formula.actionType=int.Parse(actionRow["actionType"].ToString());
                                                formula.isActive =bool.Parse(actionRow["isActive"].ToString());
                                                formula.recId=int.Parse(actionRow["recId"].ToString());
                                            }else
                                            if(actionRow["action"].ToString()=="Lookup")
                                            {   
                                                lookup.action =actionRow["action"].ToString();
                                                lookup.actionType=int.Parse(actionRow["actionType"].ToString());
                                                lookup.isActive =bool.Parse(actionRow["isActive"].ToString());
                                                lookup.recId=int.Parse(actionRow["recId"].ToString());
                                            }
                                        }else
                                        if (int.Parse(actionRow["actionType"].ToString())==(int) pNums.WizardActionType.Aggregation)
                                        {
                                            if(actionRow["action"].ToString()=="Sum")
                                            {   
                                                sum.action =actionRow["action"].ToString();
                                                sum.actionType=int.Parse(actionRow["actionType"].ToString());
                                                sum.isActive =bool.Parse(actionRow["isActive"].ToString());
                                                sum.recId=int.Parse(actionRow["recId"].ToString());
                                            }
                                        }else
                                        if (int.Parse(actionRow["actionType"].ToString())==(int) pNums.WizardActionType.Calculation)
                                        {

                                            if(actionRow["action"].ToString()=="Sum")
                                            {   
                                                fieldAggregateSum.action =actionRow["action"].ToString();
                                                fieldAggregateSum.actionType=int.Parse(actionRow["actionType"].ToString());
                                                fieldAggregateSum.isActive =bool.Parse(actionRow["isActive"].ToString());
                                                fieldAggregateSum.recId=int.Parse(actionRow["recId"].ToString());
                                            }else
                                            if (actionRow["action"].ToString()=="Difference")
                                            {   
                                                diff.action =actionRow["action"].ToString();
                                                diff.actionType=int.Parse(actionRow["actionType"].ToString());
                                                diff.isActive =bool.Parse(actionRow["isActive"].ToString());
                                                diff.recId=int.Parse(actionRow["recId"].ToString());
                                            }else
                                            if (actionRow["action"].ToString()=="Distinction Count")
                                            {
                                                distinctionCount.action=actionRow["action"].ToString();
                                                distinctionCount.actionType=int.Parse(actionRow["actionType"].ToString());
                                                distinctionCount.isActive=bool.Parse(actionRow["isActive"].ToString());
                                                distinctionCount.recId=int.Parse(actionRow["recId"].ToString());
                                            }else
                                            if (actionRow["action"].ToString()=="Failed Count")
                                            {
                                                failedCount.action=actionRow["action"].ToString();
                                                failedCount.actionType=int.Parse(actionRow["actionType"].ToString());
                                                failedCount.isActive=bool.Parse(actionRow["isActive"].ToString());
                                                failedCount.recId=int.Parse(actionRow["recId"].ToString());
                                            }else
                                            if (actionRow["action"].ToString()=="Passed Count")
                                            {
                                                passedCount.action=actionRow["action"].ToString();
                                                passedCount.actionType=int.Parse(actionRow["actionType"].ToString());
                                                passedCount.isActive=bool.Parse(actionRow["isActive"].ToString());
                                                passedCount.recId=int.Parse(actionRow["recId"].ToString());
                                            }
                                        }
                                    
                                }
              

                                // Collects parent ids, each wrapped in pipes, for example
                                // "|12||40|". Because of the pipes, a Contains("|12|") check
                                // cannot match ids such as 112 or 120.
                                string controlledOnValue ="";
                                //------------ Security Conditions ------------------//
                                var grps =
                                    from groupHeads in _dtSurfaceFields.AsEnumerable()
                                    where (groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.WizardFieldType.GroupHeader) ||
                                        groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.WizardFieldType.Group))
                                    select groupHeads;

                                //hide the tabs for fields that are not available based on user level
                                foreach (var grp in grps.ToList())
                                {
                                     //get the tab name
                                    var sSurfaceFieldName = grp["surfaceFieldName"].ToString();

                                    //get the field type
                                    int sSurfaceFieldTypeId = int.Parse(grp["surfaceFieldTypeId"].ToString());

                                    //get the access level
                                    int accessLevel = 0;
                                    // A blank or non-numeric accessLevel leaves 0. Such a group is
                                    // then visible to any user whose userType is 0 or more.
                                    int.TryParse(grp["accessLevel"].ToString(), out accessLevel);

                                    //---------- get the div control that houses the lable and control ------//
                                    Control divControl = this.pnlSurfaceForm.FindControl("divf" + sSurfaceFieldName) as Control;
                                    bool isHidden = false;
                                    // A blank or unparsable isHidden reads as false, which puts
                                    // the group under the access-level rule.
                                    bool.TryParse(grp["isHidden"].ToString(), out isHidden);
                                    if (divControl != null) { 
                                        // Groups flagged hidden keep whatever visibility they
                                        // already had. Other groups are shown only when the user's
                                        // userType reaches the group's level; for example,
                                        // accessLevel 2 with userType 1 hides the div, and
                                        // userType 2 or 3 shows it.
                                        if (!isHidden)
                                            divControl.Visible = currentUser.userType >= accessLevel;
                                    }
                                }

                                //------------ End Security -------------------------//


                                //	Label
				var labelFields =
					from labels in eFieldList
					where (labels.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.Label)
					select labels;

                                //populate the labels - this loops thru the fields marked as labels
				foreach (DataRow field in labelFields.ToList()) { 
					bool isControlled = false;
					bool isReadOnly = false;
					// TryParse leaves false for blank cells, so a label with no flags counts as
					// neither controlled nor read-only.
					bool.TryParse(field["isControlled"].ToString(), out isControlled);
					bool.TryParse(field["isReadOnly"].ToString(), out isReadOnly);
					bool isEditable = !isReadOnly && !isControlled;

					// surfaceId uses int.Parse, so a label row with a blank surfaceId throws.
					int sSurfaceId		= int.Parse(field["surfaceId"].ToString());
					string sSurfaceFieldName	= field["surfaceFieldName"].ToString();
                                        string sSurfaceFieldDisplay = field["surfaceFieldDisplay"].ToString();
                                        string sFieldControlText = field["controlText"].ToString();
                                        // A non-empty controlText replaces the display caption.
                                        // Since the caption step further down prefers a non-empty
                                        // sSurfaceFieldDisplay, the label then shows controlText.
                                        if (sFieldControlText != string.Empty) sSurfaceFieldDisplay = sFieldControlText;
					string sRelationalSurface	= field["relationalSurface"].ToString();
					string sRelationalValues	= field["relationalValues"].ToString(); //options can be static or userid its a string 
					string sRelationalFields	= field["relationalFields"].ToString(); //options can be date status id user
					bool sDefaultToCurrent		= false; 
					// defaultToCurrent, isComparable, the action settings and the relational
					// values are read here for every label, whether or not that kind of label uses
					// them.
					bool.TryParse(field["defaultToCurrent"].ToString(), out sDefaultToCurrent);
					bool isComparable		= false;
					bool.TryParse(field["isComparable"].ToString(), out isComparable);

					int sSurfaceDateTypeId  = 0;
					// The date type decides the display format of Date sources further down. A
					// blank value leaves 0, which gives the day/month/year format.
					int.TryParse(field["surfaceDateTypeId"].ToString(), out sSurfaceDateTypeId);

					//actions configuration settings
					int actionType		= 0;
					int.TryParse(field["actionType"].ToString(), out actionType);
					int action		= 0;
					int.TryParse(field["action"].ToString(), out action);
					int actionSource	= 0;
					int.TryParse(field["actionSource"].ToString(), out actionSource);
					string actionValue	= field["actionValue"].ToString();

					//for fields that are not controlled we dont have fields which go back to the database unless they are otherwise controlled
					int recId				= int.Parse(field["recId"].ToString());

					//not controlled so we are working with the current item values
					recId					= _surfaceItem.recId;
					// This is the current item's id. "0" means the item is not yet saved. The
					// related-value lookup below runs for a saved item, or for a new item that
					// has a parent item.
					string controlSurfaceItemId		= recId.ToString();


					// Read-only labels hide their control named "srt" plus the field name and get
					// no value at all. This lookup searches from the user control itself, while
					// the other lookups search inside pnlSurfaceForm.
					if (isReadOnly) {
						//--- hide the label field because is mapped on the database
						Control lblfNotesLabel = this.FindControl("srt" + sSurfaceFieldName) as Control;
						if (lblfNotesLabel != null)
							lblfNotesLabel.Visible = false;
					} else {

						// Set only for image sources. It stops the value label from being written,
						// because the image is shown as a div background instead.
						bool fsurfaceImage	= false;
						string sLabelText			= string.Empty;
						string sControlText			= string.Empty;

						// date created
						if (sRelationalSurface == "user") {
                                                        // For "user", the person shown is the last updater,
                                                        // or the creator when updatedBy is 0 or less. If
                                                        // several rows come back, the last row's userDisplay
                                                        // is kept.
                                                        var usrs = xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                                                            (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(), "", "pal_", false);
                                                        foreach (ovUserShared usr in usrs)
                                                        {
                                                            sLabelText = sSurfaceFieldDisplay;
                                                            sControlText = usr.userDisplay;
                                                        }
						}else
						// date created
						if (sRelationalSurface == "date") {
							//--- set the default text  ---
							if (_surfaceItem.dateCreated > new DateTime(1901,1,1) || _surfaceItem.dateUpdated > new DateTime(1901,1,1)) {
								sLabelText = sSurfaceFieldDisplay;
								DateTime dtc = _surfaceItem.dateUpdated > new DateTime(1901,1,1)? _surfaceItem.dateUpdated: _surfaceItem.dateCreated;
								sControlText = String.Format("{0:g}", dtc);
							}
						}else
						//--- set static - to value which is provide as the relationalValue
						if (sRelationalSurface == "static") {
							//--- set the default text  ---
							sLabelText = sSurfaceFieldDisplay;
							// For "static", relationalValues is shown as the value text itself. It
							// is HTML-encoded when written further down.
							sControlText = sRelationalValues;
						}else
						//When we are in linked surface we will not display the controlled information until its being saved
						if (controlSurfaceItemId == "0" && this.SurfaceApp.isLinkedSurface && sRelationalSurface != this.SurfaceApp.recId.ToString()) {
							sLabelText = sSurfaceFieldDisplay;
						}else
						//--- copy the values from a field ---
						if (controlSurfaceItemId != "0" || this.ParentSurfaceItemId > 0) {
							bool fRelationalFieldsHasValue = false;

							//it has to be a controlled field - the field belongs to a different surface from which the form belongs to. 
							if (sRelationalSurface != _surfaceItem.surfaceId.ToString()) {
								// For a cross-surface label, relationalFields is taken as a field
								// id. In that field's surface, the field named
								// "parentSurfaceItemId" is found, then its data rows whose numeric
								// value equals this item's recId. The last such row's
								// surfaceItemId becomes the item to read, so a child record that
								// stores this item as its parent supplies the value.
								foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField), "recId", sRelationalFields,"","pal_",false)) {
									foreach (oSurfaceField rfield in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField),"surfaceId,surfaceFieldName", sourceField.surfaceId + ",parentSurfaceItemId","","pal_",false)) { 
										foreach (oSurfaceFieldData refieldData in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceFieldID,surfaceFieldValueNum",rfield.surfaceId + "," + rfield.recId +"," + _surfaceItem.recId,"","pal_",false)) {
											fRelationalFieldsHasValue = true;
											controlSurfaceItemId = refieldData.surfaceItemId.ToString();
										}
									}
								}
							}


							//not found related fields - so we need to swipe for a field that may of been created
							if (!fRelationalFieldsHasValue) {
								// If no child record points back at this item, an item with a
								// parent falls back to ParentSurfaceItemId. Otherwise
								// controlSurfaceItemId keeps the current recId, which may still be
								// "0".
								if (sRelationalSurface != _surfaceItem.surfaceId.ToString() && this.ParentSurfaceItemId > 0) {
									controlSurfaceItemId = this.ParentSurfaceItemId.ToString();
								}
							}

							//loop through the fields they could be more then one? most likely issie with the way data was setup.
							foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField),"surfaceId,recId",sRelationalSurface.ToString() + "," + sRelationalFields.ToString(),"","pal_",false)) {
								sLabelText = sourceField.surfaceFieldDisplay;
								foreach (oSurfaceFieldData sourceFieldData in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceFieldID,surfaceItemId",sRelationalSurface.ToString() + "," + sRelationalFields.ToString() + "," + controlSurfaceItemId ,"","pal_",false)) {
									// Enum.ToObject accepts any integer. A type id with no case
									// below leaves sControlText as it was before the switch.
									switch((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceField.surfaceFieldTypeId)) {
										case pNums.FieldType.Text: //Text Box
										case pNums.FieldType.Paragraph://Paragraph
										case pNums.FieldType.Email://Email
										case pNums.FieldType.Phone://Phone
											sControlText = sourceFieldData.surfaceFieldValueChar;
										break;
										case pNums.FieldType.Number://Number
											sControlText = sourceFieldData.surfaceFieldValueNum.ToString();
										break;
										case pNums.FieldType.Decimal://Decimal
											sControlText = sourceFieldData.surfaceFieldValueDecimal.ToString();
										break;
										case pNums.FieldType.Date://Date
											// The format follows this label's own
											// surfaceDateTypeId, not the source field's. MonthYear
											// gives the full month name and the year, Year gives
											// only the year, and any other value gives
											// day/month/year. Month names follow the current
											// culture.
											string format = "dd/MM/yyyy"; 
											if (sSurfaceDateTypeId==pNums.SurfaceDateType.MonthYear) format = "MMMM yyyy";
											else if (sSurfaceDateTypeId==pNums.SurfaceDateType.Year) format = "yyyy";

											sControlText = sourceFieldData.surfaceFieldValueDate.ToString(format);
										break;
										case pNums.FieldType.Lookup://Lookup
										case pNums.FieldType.StaticLookup:
											sControlText = "";
											// Only the first lookup row's display is used. A
											// missing lookup row leaves the text empty.
											foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceLookup),"recId",sourceFieldData.surfaceFieldLookupID.ToString() ,"","pal_",false)) {
												sControlText = surfaceLookup.display;
												break;
											}
										break;
										case pNums.FieldType.Boolean://Boolean 
											sControlText = sourceFieldData.surfaceFieldValueBool? "Yes":"No";
										break;
										case pNums.FieldType.CalculatedField://Calculated Field
											sControlText = "";
											// For a calculated source with the Lookup formula id,
											// the value of the field named in actionSource is read
											// for the source item and turned into a decimal.
											// CalculateLookup then maps that decimal using this
											// label's row.
											if (sourceField.actionType==(int)pNums.WizardActionType.Formula && sourceField.action==lookup.recId) {  // Formula Lookup 
												decimal fieldVal = 0;
												bool isNumber=false;
												// Only metadata rows whose recId equals actionSource
												// count. If more than one matches, the last one
												// decides isNumber and fieldVal. The types here are
												// compared with WizardFieldType values, whereas the
												// switch above uses FieldType.
												foreach (DataRow sourceFld in eFieldList.ToList().Where(compareField  => compareField.Field<int>("recId") == sourceField.actionSource)) { 
													int cFieldId = int.Parse(sourceFld["recId"].ToString());
													int cFieldType = int.Parse(sourceFld["surfaceFieldTypeId"].ToString());
													string cFieldValue = "";
													int cFieldNumber = 0;
													decimal cFieldDecimal = 0;
													// Only the first stored value is used. With no
													// stored row, the defaults remain: a Number source
													// parses "0" and becomes 0 with isNumber true, a
													// Decimal source is 0 with isNumber true, and a text
													// source fails on "" so nothing is shown.
													foreach (oSurfaceFieldData cfld in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceItemId,surfaceFieldID",sourceField.surfaceId + "," + sourceFieldData.surfaceItemId + "," + cFieldId,"","pal_",false)) {
														cFieldNumber = cfld.surfaceFieldValueNum;
														cFieldDecimal = cfld.surfaceFieldValueDecimal;
														cFieldValue = cfld.surfaceFieldValueChar;
														break;
													}
													if (cFieldType == (int)pNums.WizardFieldType.Number) {
														// A Number value is an int, so round-tripping it
														// through its string always parses. For example, 15
														// gives fieldVal 15.
														isNumber = decimal.TryParse(cFieldNumber.ToString(), out fieldVal);
													}else if (cFieldType == (int)pNums.WizardFieldType.Decimal) {
														isNumber = true;
														fieldVal = cFieldDecimal;
													}else {
														isNumber = decimal.TryParse(cFieldValue, out fieldVal);
													}
												}	
												// With no matching source row, or a text value that
												// does not parse, isNumber stays false and the label
												// value stays empty.
												if (isNumber) {
													sControlText = CalculateLookup(field,fieldVal);
												}
											}else {
												// A formula whose action is neither Lookup nor
												// Divide first shows its stored decimal, formatted
												// by utils.returnFormattedDecimal. If its action row
												// is named "Age", that text is replaced by the whole
												// years between the date stored in its actionSource
												// field and now.
												if ((sourceField.actionType==(int)pNums.WizardActionType.Formula && sourceField.action!=formula.recId) ) { // Formula - with out dependacy on lookup
													sControlText = utils.returnFormattedDecimal(Convert.ToString(sourceFieldData.surfaceFieldValueDecimal),false);
													foreach (oSurfaceAction fAction in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceAction),"recId",sourceField.action.ToString(),"","pal_",false)) 
													{
														if (fAction.action=="Age")
														{
															DateTime? fieldVal = null;
															// The date is read from the same item as the
															// calculated value. Only the first row is taken.
															foreach (oSurfaceFieldData sfld in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceItemId,surfaceFieldID",sourceField.surfaceId + "," + sourceFieldData.surfaceItemId + "," + sourceField.actionSource,"","pal_",false))
															{
																fieldVal = sfld.surfaceFieldValueDate;
																break;
															}
															// When no date was assigned, for example because no
															// row exists, break leaves the action loop and the
															// formatted decimal stays.
															if (fieldVal == null) break; // no date do no calculation

															int years = utils.FormatAge(Convert.ToDateTime(fieldVal), DateTime.Now).years; 
															sControlText = years.ToString();
															break;
														}
													}
												}else if (actionType == (int)pNums.WizardActionType.Aggregation && action == sum.recId) {  // Aggregation Sum
													int aggregationSurfaceId = 0;
													if (int.TryParse(actionValue, out aggregationSurfaceId)) 
														sControlText = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(aggregationSurfaceId, actionSource, _surfaceItem.recId,false).ToString(), false);
												}else {
													// Any other calculated source, including a Divide
													// formula, shows its stored character value.
													sControlText = sourceFieldData.surfaceFieldValueChar;
												}
											}
										break;
										case pNums.FieldType.MultiOption://Multi-Option
											sControlText = "";
											// Selected options are stored as lookup ids joined by
											// "~|~". Each part may carry "~R~" and a reason, which
											// is cut off before the lookup. For example,
											// "5~R~late~|~9" gives ids "5" and "9", and the text
											// becomes the two displays joined by ", ".
											string[] strSelectedOption = sourceFieldData.surfaceFieldValueChar.Split(new string[] { "~|~"},StringSplitOptions.None);
											for (int lkId = 0; lkId < strSelectedOption.Length; lkId++) {
												 string sSelectedOption = strSelectedOption[lkId];
												//get the text part
												string sSelectedOptionId  = "";
												if (sSelectedOption.IndexOf("~R~") >= 0)
													sSelectedOptionId = sSelectedOption.Substring(0,sSelectedOption.IndexOf("~R~"));//remove any reasons if any RadFields Pipe delimited appends
												else
													sSelectedOptionId = sSelectedOption;

												// Ids that match no lookup row add nothing. An empty
												// stored value gives one empty id and an empty text.
												foreach (oSurfaceLookup optionLookup in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceLookup),"recId",sSelectedOptionId ,"","pal_",false)) 
												{
													if (sControlText == string.Empty) {
														sControlText =	optionLookup.display;
													}else{
														sControlText =	sControlText + ", " + optionLookup.display;
													}
												}
											}
										break;
										case pNums.FieldType.Image: //image
											// Uses a direct cast, so a control with this id that
											// is not an HtmlGenericControl throws. The placeholder
											// background is set first, then the stored file name
											// is added under /upload/surface/ as the div's
											// background image.
											HtmlGenericControl divfOtherDivControl = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(sSurfaceFieldName + "Div");
											if (divfOtherDivControl != null) { 
												string noDeviceImage = "/images/placeholder.png";
												divfOtherDivControl.Style.Add("background-image", "url(" + noDeviceImage + ")");
											}

											if (divfOtherDivControl != null) { 
												string proName = "/upload/surface/" + sourceFieldData.surfaceFieldValueChar;

												divfOtherDivControl.Style.Add("background-image", "url(" + proName + ")");
											}

											// Marks the label as an image so that only the
											// background, not literal text, represents the value.
											fsurfaceImage = true;
										break;
										// The attachment panel is found by this label's name plus
										// "LabelfAttachments", while BindAttachments gets the
										// source field's name. Binding needs controlSurfaceItemId
										// to parse to a positive id, so "0" skips it.
										case pNums.FieldType.Attachment://Attachment - @param2 - the behaviour of the attachment control i.e. surface or field attachment
											HtmlGenericControl pnfAttachments = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(sSurfaceFieldName + "LabelfAttachments");
											int iSurfaceItem = 0;
											int.TryParse(controlSurfaceItemId, out iSurfaceItem);
											if (pnfAttachments != null && iSurfaceItem > 0) {
												BindAttachments(iSurfaceItem,pnfAttachments, sourceField.surfaceFieldName); //display attachments
											}
										break;
										case pNums.FieldType.Notes://Notes
											// Notes follow the same pattern as attachments: a
											// panel named after this label plus "LabelfNotes",
											// bound only for a positive item id.
											HtmlGenericControl pnfNotes = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(sSurfaceFieldName + "LabelfNotes");
											int iSurfaceItemNotes = 0;
											int.TryParse(controlSurfaceItemId, out iSurfaceItemNotes);
											if (pnfNotes != null && iSurfaceItemNotes > 0) {
												BindNotes(iSurfaceItemNotes,pnfNotes); //display notes
											}
										break;
									}
								}
							}
						}

						//---------------------------//
						//------ populateLabels -----//
						//---------------------------//

						Label lblLabel = (Label)this.pnlSurfaceForm.FindControl("lbl" + sSurfaceFieldName + "Label");
						// The caption uses the label's own display, or its controlText, whenever
						// it is non-empty; the source caption is only a fallback. Without braces,
						// the else belongs to the inner if, so nothing happens when the control is
						// missing.
						if (lblLabel	!= null) 
							if (!string.IsNullOrEmpty(sSurfaceFieldDisplay)) lblLabel.Text = sSurfaceFieldDisplay;
							else lblLabel.Text = sLabelText;

						//do not populate image with literal text
						if (!fsurfaceImage) {
							// The value is HTML-encoded, so stored markup shows as text. Image
							// labels skip this so their control is not filled with text.
							Label lblValue = (Label)this.pnlSurfaceForm.FindControl("lbl" + sSurfaceFieldName + "Value");
							if (lblValue	 != null) lblValue.Text = Server.HtmlEncode(sControlText);
						}
					}

					//Set Controlled Group label FieldName
					if (controlledOnValue == null) controlledOnValue = "";
				}


				//	Calculated Fields
				var cflds =
					from fflds in eFieldList
					where (fflds.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.CalculatedField)
					select fflds;

				//populate the calculated fields - formulas, aggregations and item codes
				foreach (DataRow field in cflds.ToList()) {
					// Same flag parsing as the labels. required and isCloneable are read as well.
					bool isControlled = false;
					bool isReadOnly = false;
					bool isRequired = false;
					bool isCloneable = false;
					bool.TryParse(field["isControlled"].ToString(), out isControlled);
					bool.TryParse(field["isReadOnly"].ToString(), out isReadOnly);
					bool.TryParse(field["required"].ToString(), out isRequired);
					bool.TryParse(field["isCloneable"].ToString(), out isCloneable);
					bool isEditable = !isReadOnly && !isControlled;

					// On a new item, a clone, or a wizard item not yet completed, every
					// uncontrolled calculated field becomes editable, even when it is marked
					// read-only. Controlled fields keep the flag computed from their metadata.
					if (isNew || this.IsClone || (this.SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)) {
						if (!isControlled)
							isEditable = true;
					}

					// parentId links the field to its group. It is used at the end of this loop to
					// mark groups for expansion.
					int recId				= int.Parse(field["recId"].ToString());
					int parentId			= int.Parse(field["parentId"].ToString());
					int sSurfaceId			= int.Parse(field["surfaceId"].ToString());
					string sSurfaceFieldName	= field["surfaceFieldName"].ToString();
					string sControlledValue	= field["controlledValue"].ToString();

					//actions configuration settings
					int actionType		= 0;
					int.TryParse(field["actionType"].ToString(), out actionType);
					int action		= 0;
					int.TryParse(field["action"].ToString(), out action);
					int _actionSource	= 0;
					int.TryParse(field["actionSource"].ToString(), out _actionSource);
					string actionValue	= field["actionValue"].ToString();

					// The TextBox id is the field name itself. Fields without a matching control
					// are skipped entirely, so they also add nothing to controlledOnValue.
					TextBox txtCalculated = (TextBox)this.pnlSurfaceForm.FindControl(sSurfaceFieldName);
					if (txtCalculated != null) {
						// The text is cleared first, so no stale value survives. The AutoNumber
						// step relies on this to know that nothing else filled the box.
						txtCalculated.Text = "";
						if (actionType == (int)pNums.WizardActionType.Formula && action == lookup.recId) {  // Formula Lookup
							decimal fieldVal = 0;
							bool isNumber = false;
							// Same lookup as the label path, but the value is read for the current
							// item. The surface id comes from the source metadata row, not from
							// the calculated field.
							foreach (DataRow sourceFld in eFieldList.Where(compareField => compareField.Field<int>("recId") == _actionSource).ToList()) {
								int cFieldId = int.Parse(sourceFld["recId"].ToString());
								int cFieldType = int.Parse(sourceFld["surfaceFieldTypeId"].ToString());
								int cFieldNumber = 0;
								decimal cFieldDecimal = 0;
								string cFieldValue = "";
								foreach (oSurfaceFieldData cfld in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceFieldData),"surfaceId,surfaceItemId,surfaceFieldID",sourceFld["surfaceId"].ToString() + "," + _surfaceItem.recId + "," + cFieldId,"","pal_",false)) {
									cFieldNumber = cfld.surfaceFieldValueNum;
									cFieldDecimal = cfld.surfaceFieldValueDecimal;
									cFieldValue = cfld.surfaceFieldValueChar;
									break;
								}
								if (cFieldType == (int)pNums.WizardFieldType.Number) {
									isNumber = decimal.TryParse(cFieldNumber.ToString(), out fieldVal);
								}else if (cFieldType == (int)pNums.WizardFieldType.Decimal) {
									isNumber = true;
									fieldVal = cFieldDecimal;
								}else {
									isNumber = decimal.TryParse(cFieldValue, out fieldVal);
								}
							}
							if (isNumber) {
								txtCalculated.Text = CalculateLookup(field, fieldVal);
							}
						}else if (actionType == (int)pNums.WizardActionType.Aggregation && action == sum.recId) {  // Aggregation Sum
							int aggregationSurfaceId = 0;
							if (int.TryParse(actionValue, out aggregationSurfaceId)) {
								// Totals field _actionSource over the surface whose id is in
								// actionValue, limited to the current item. The sum is formatted
								// for display.
								decimal aggregationSum = xData.GetSurfaceAggregationSum(aggregationSurfaceId, _actionSource, _surfaceItem.recId, false);
								txtCalculated.Text = utils.returnFormattedDecimal(aggregationSum.ToString(), false);
							}
						}

						//next item code for the current user
						if (actionType == (int)pNums.WizardActionType.AutoNumber && txtCalculated.Text == "") {
							int _userId = 0;
							if (utils.verifySession("user")) _userId = ((oUser)this.Session["user"]).recId;

							List<oDynamicParam> codeParams = new List<oDynamicParam>();
							oDynamicParam userParam = new oDynamicParam();
							userParam.paramDisplayName = "userId";
							userParam.paramObject = _userId;
							codeParams.Add(userParam);

							DataTable _dtCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", codeParams, "pal_", false);
							if (_dtCode.Rows.Count > 0) {
								// The first column of the first row is taken as the code. A
								// returned "-1" is shown as empty, and so is an empty result.
								txtCalculated.Text = _dtCode.Rows[0].Field<string>(0);
								if (txtCalculated.Text == "-1") txtCalculated.Text = "";
							}else {
								txtCalculated.Text = "";
							}
						}

						//field calculation sum
						if (actionType == (int)pNums.WizardActionType.Calculation) {
							// A Calculation field is always overwritten with
							// GetSurfaceFieldAggregationSum over the fields named in actionValue
							// for the current item. actionValue is passed as a raw string.
							decimal fieldSum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
							txtCalculated.Text = utils.returnFormattedDecimal(fieldSum.ToString(), false);
						}

						//calculated values can not be edited
						if ((actionType == (int)pNums.WizardActionType.Formula && (action == formula.recId || action == lookup.recId)) ||
							(actionType == (int)pNums.WizardActionType.Aggregation && action == sum.recId) ||
							actionType == (int)pNums.WizardActionType.Calculation)
							txtCalculated.Enabled = false;
						else
							txtCalculated.Enabled = isEditable;

						//Set Controlled Group FieldName
						if (txtCalculated.Text != "" && !controlledOnValue.Contains("|" + parentId + "|"))
							controlledOnValue += "|" + parentId + "|";
					}
				}


                                // Starts from an empty pack so that an item without a stored
                                // record still fills its controls with default values. The first
                                // record whose itemId equals the current recId is used. It is read
                                // with the "publ_" prefix, unlike the "pal_" metadata reads.
                                oExaminationDocumentPack docPack = new oExaminationDocumentPack();
                                foreach (oExaminationDocumentPack eDoc in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemId", _surfaceItem.recId.ToString() , "", "publ_",false))
                                {
                                    docPack = eDoc;
                                    break;
                                }

                                // Entity keeps the loaded pack, or the empty default, for the
                                // other members of this class.
                                this.Entity = docPack; 
                                 
                                //populate the fields
                                if (docPack.DocumentPackInformation_DocumentPack!= string.Empty) DocumentPackInformation_DocumentPack.Text = docPack.DocumentPackInformation_DocumentPack;
            
                                          // Each compliance list only takes the stored value when
                                          // its items contain it. A value not in the list leaves
                                          // the current selection unchanged, which avoids the
                                          // exception that SelectedValue can throw for an unknown
                                          // value.
                                          if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString())!=null)
                                          InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue =docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString())!=null)
                                          InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue =docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString() ;
                        
                                          // Revision is always written, so a missing pack shows
                                          // the default value. The text fields, by contrast, are
                                          // only written when the stored text is non-empty, so any
                                          // existing text in the box stays.
                                          DocumentPackInformation_Revision.Text  =docPack.DocumentPackInformation_Revision.ToString();
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString())!=null)
                                          InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue =docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString() ;
                        
                                          // An empty stored remark leaves the text box as it was.
                                          // The reason field further down follows the same rule.
                                          if (docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS!= string.Empty) InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS.Text = docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
                        
                                          if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.Items.FindByValue(docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString())!=null)
                                          InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue =docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString() ;
                        
                                          if (docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason!= string.Empty) InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason.Text = docPack.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
                        
                                          if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString())!=null)
                                          InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue =docPack.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString() ;
                        
                                          if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.Items.FindByValue(docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString())!=null)
                                          InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue =docPack.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString() ;
                        


				//Set the relational fields on the forms is populated based on other items also its effectively a lookup because its based off the item itself - just in a different surface 
				var cFields =
					from relFlds in _dtSurfaceFields.AsEnumerable()
					where (relFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.RelationalField)
					select relFlds; 
			
				// For a relational field, relationalFields holds the id of another field.
				// SetSurfaceControlState runs with both rows only when that field is a
				// ControlField. Other referenced types are ignored.
				foreach (DataRow relFld in cFields.ToList()) {
					string relationalFields	= relFld["relationalFields"].ToString(); //options can be date status id user

					// If relationalFields matches no field, nothing is set for this relational
					// field.
					foreach (oSurfaceField rFfld in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceField),"recId",relationalFields,"","pal_",false)) {
						if (rFfld.surfaceFieldTypeId == (int)pNums.WizardFieldType.ControlField) { 
							SetSurfaceControlState(_surfaceItem,relFld,rFfld); //the control with relational fields that use data from another field to populate a control
						}
					}
				}

				//Set the control field on the forms populated based on other items - its effectively a lookup because its based off the item itself - just in a different surface 
				var rFields =
					from ctrlFlds in _dtSurfaceFields.AsEnumerable()
					where (ctrlFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.ControlField)
					select ctrlFlds;

				// Every ControlField is then set with no related field. This pass runs after the
				// relational pass, so a control reached by both is set twice, the second time
				// without the relational row.
				foreach (DataRow rFld in rFields.ToList()) {
					SetSurfaceControlState(_surfaceItem,rFld, null); //the control with relational fields that use data from another field to populate a control
				}			


				/* ------------------------------------------------------------------- */
				/* -------------------- Controlled Fields ---------------------------- */
				/* ------------------------------------------------------------------- */
				//10. Gridview get set to the values - this may be an issue because its a multiple input but gridview will only have 1 line per gridview
				var grids =
					from grdFlds in _dtSurfaceFields.AsEnumerable()
					where (grdFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.SurfaceGrid)
					select grdFlds;


				//--------- Determine if Child Surface Control, Fields need Controlled based on the state they are in ----------
				//           When IsControlled, Get Form Data and bind to control

				foreach (DataRow grid in grids.ToList()) {
					// Grid rows use the same flag parsing. Here relationalSurface is a surface
					// name and relationalValues is an item id.
					bool isControlled = false;
					bool isReadOnly = false;
					bool.TryParse(grid["isControlled"].ToString(), out isControlled);
					bool.TryParse(grid["isReadOnly"].ToString(), out isReadOnly);

					int sSurfaceId					= int.Parse(grid["surfaceId"].ToString());
					string sSurfaceFieldName		= grid["surfaceFieldName"].ToString();
					string sRelationalSurface		= grid["relationalSurface"].ToString(); //options can be static or userid its a string 
					string sRelationalValues	= grid["relationalValues"].ToString(); //options can be static or userid its a string 
					bool sDefaultToCurrent			= false; 
					bool.TryParse(grid["defaultToCurrent"].ToString(), out sDefaultToCurrent);
					bool isComparable				= false;
					bool.TryParse(grid["isComparable"].ToString(), out isComparable);

					Boolean isEditable = !isReadOnly && !isControlled;


					//Div
					HtmlGenericControl divControl = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + sSurfaceFieldName);


					Panel pnlGrid = null;
					// The grid, compare and form panels are found by a prefix plus the surface id,
					// an underscore and the field name. A missing panel stays null, and each find
					// runs twice when it succeeds.
					if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName) != null)
						pnlGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName);

					Panel pnlCompare = null;
					if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName) != null)
						pnlCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName);

					Panel pnlForm = null;
					if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName) != null)
						pnlForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + sSurfaceId.ToString() + "_" + sSurfaceFieldName);


					// Grids without a "div" plus field-name container are skipped, and so is their
					// data load.
					if (divControl != null) {

						//------------- V2 Configuration ------------------//
						//1. populate the data table from the database surface data - 2. bind it to datagrid control
						DataTable _dtgrd = new DataTable();

						//------- V2 Configure Generic Lookup for grid lookup columns
						int _lkupSurfaceId			= 0; 
						oSurface lkupSrfc			= new oSurface();
						bool _lkupIsPublished	= false;

						//get the surface to use to show by data for selected items
						foreach (oSurface surfaceMatch in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurface), "name", sRelationalSurface,"","pal_",false)) {
							_lkupSurfaceId = surfaceMatch.recId;
							lkupSrfc = surfaceMatch;
							_lkupIsPublished = surfaceMatch.isPublished; //determine whether to use live data or pulled data
							break;
						}

						// If no surface has that name, the grid is left unbound.
						if (_lkupSurfaceId > 0) {
							/* -------- Data Population to Grid Here ------------------ */		

							int _itemId = 0;
							// relationalValues becomes the item filter. A non-numeric value gives
							// 0.
							int.TryParse(sRelationalValues, out _itemId);

							// Controlled grids show summarized child data. Surfaces whose name
							// starts with "IMComplianceFeedback" get their rows from
							// examHandler.GetCriterionData. Any other grid loads child data for
							// this app item, either published or queried.
							if (isControlled) {
								//Summarize all items and populate
								_dtgrd = xData.GetChildSurfaceQueryDataSummarized(_lkupSurfaceId, this.SurfaceAppItemId, _itemId, false);
							}else if (lkupSrfc.name.StartsWith("IMComplianceFeedback"))
															{
																_dtgrd = examHandler.GetCriterionData(_lkupSurfaceId, this.SurfaceAppItemId);
															}
							else { 
								//get the data for only this item or popl
								if (_lkupIsPublished)
									_dtgrd = xData.GetChildPublishedSurfaceData(_lkupSurfaceId, this.SurfaceAppItemId, currentUser.recId, _itemId, "", false);
								else
									_dtgrd = xData.GetChildSurfaceQueryData(_lkupSurfaceId, this.SurfaceAppItemId, _itemId, false);

								// With defaultToCurrent, an empty result is reloaded with the app
								// item and item filter set to 0. A non-empty result is kept as it
								// is, even when the second half of the condition holds.
								if ((_dtgrd.Rows.Count == 0 && sDefaultToCurrent ) || (this.SurfaceAppItemId == 0 && sDefaultToCurrent  &&  _dtgrd.Rows.Count>0)) {
									if (_dtgrd.Rows.Count == 0) {
										//assign the surfaceItemId to the first item found
										if (_lkupIsPublished)
											_dtgrd = xData.GetChildPublishedSurfaceData(_lkupSurfaceId, 0, currentUser.recId,0,"",false);
										else
											_dtgrd = xData.GetChildSurfaceQueryData(_lkupSurfaceId, 0, 0, false);
									}
								}
							}//-------- End Data Population -------------------------- */

							/* ---- Populate the Grid ---- */
							if ( pnlGrid !=null ) { 
								Repeater rptGrid = null;
								// Every Repeater directly inside the grid panel is bound, each
								// after SetAggregates. rptGrid ends up holding the last one found.
								// The "childButtons" session entry is cleared after each bind.
								foreach( Control c in pnlGrid.Controls) {
									if (c.GetType() == typeof(Repeater)) {
										rptGrid = (Repeater)c;
										SetAggregates(_dtgrd,_lkupSurfaceId);
										//get the data
										rptGrid.DataSource = _dtgrd;
										rptGrid.DataBind();

										//dispose the Session X buttons
										utils.disposeSession("childButtons");
									}
								}

								//if is for comparison then hide the grid item and no control
								if (isComparable && pnlCompare != null) {
									BindCompareDropdowns(lkupSrfc,sSurfaceFieldName);
									pnlCompare.Visible = true;
									pnlGrid.Visible  = false;
								}else if (rptGrid !=null) { 
									//Add in the first default empty row if its needed in the grid
									if (rptGrid.Items.Count > 0 && _dtgrd.Rows.Count > 0 && _dtgrd.Columns["itemId"] != null && !isReadOnly && !isControlled) {
										foreach (oSurfaceGridOptions configuration in xData.GetTypedByCriteriaSpecific("recId",typeof(oSurfaceGridOptions),"surfaceId",lkupSrfc.recId.ToString(),"","pal_",false)) {
											if (configuration.allowEdit & configuration.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditState.Edit) {
												int itemId   = int.Parse(_dtgrd.Rows[0]["itemId"].ToString());
												RepeaterItem item = rptGrid.Items[0]; 
												EditChild(itemId,item,false);
											}
											break;
										}
									}
								}
							}
						}//-------- End Populate data -------------------//
					}
				}




                // Item-level attachments and notes are bound after the field-level ones, using the
                // current recId.
                BindSurfaceAttachments(_surfaceItem.recId,false);
                BindSurfaceNotes(_surfaceItem.recId,false);


				//---------------------------------------------------------//
				//------ set the active tab values for the toggling -------//
				//---------------------------------------------------------//
				string sTabs = "";
				// Only plain Group rows take part in expansion. Group headers are handled only by
				// the access-level visibility pass above.
				var groups =
					from grpFlds in _dtSurfaceFields.AsEnumerable()
					where (grpFlds.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.Group)
					select grpFlds;

				foreach(DataRow grp in groups.ToList()) { //these were the tabs that are active in the system
					bool isControlled = false;
					bool.TryParse(grp["isControlled"].ToString(), out isControlled);

					int recId				= int.Parse(grp["recId"].ToString());
					string sSurfaceFieldName	= grp["surfaceFieldName"].ToString();

					//make sure the systems control is off and controlled Value is switched on
					if (isControlled && controlledOnValue.Contains("|" + recId + "|")) {
						if (sTabs == string.Empty) 
							sTabs = "tog" + sSurfaceFieldName;
						else
							sTabs = sTabs + ",tog" + sSurfaceFieldName;
					}
				}

				//feed them into a view state for toggling - later on on postback - example: after save we need to re-feed
				this.ViewState["ExpandSurfaceGroupAccordianIds"] = sTabs;

				// On first load the script is not registered here, so expansion then depends on
				// the stored ViewState value being used elsewhere.
				if (this.Page.IsPostBack)
					ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + sTabs + "');", true);			

				if (this.SurfaceApp.isWizzard) {
					//determine the latest tab in the progress bar that the user can access and determines the completion
					if (this.SurfaceAppItem != null) 
						isWizardCompleted = this.SurfaceAppItem.isWizardCompleted;

                        // Only restricted users with an unfinished wizard get the step-by-step
                        // flow. Everyone else, including restricted users whose wizard is
                        // completed, takes the else branch.
                        if (!isWizardCompleted && currentUser.userType == (int)pNums.UserAccessLevel.Restricted) //only for non admin and system people
					{
						// Only active, top-level tab groups are used, ordered by sequence. The
						// same query is repeated in each branch below.
						var waTabs =
                                from tabs in _dtSurfaceFields.AsEnumerable()
                                    where (tabs.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.TabGroup) &&
                                        (tabs.Field<bool>("isActive") == true) &&
                                        (tabs.Field<int>("parentId") == 0)
                                        orderby tabs.Field<int>("sequence")
						select tabs;

						// CopyToDataTable throws on an empty sequence, so the conversion is
						// guarded by Count. Count runs the query a second time.
						if (waTabs.Count() > 0) {
							ArrayList filteredTabs = utils.ConvertDataTableToList(waTabs.CopyToDataTable(),typeof(oSurfaceField));

							//hide the taskbar because people can continue to update and complete
							pnlWizzardButtons.Visible = true;
							// In the wizard flow, the normal form buttons and the save, refresh
							// and back links are hidden. Only the wizard buttons remain, and
							// SetLastTabUsed decides which tab to show.
							pnlFormButtons.Visible = false;
							pnlFormButtonsSingleItem.Visible = false;

							lnkSave.Visible = false;
							lnkRefresh.Visible = false;
							lnkBack.Visible = false;

							SetLastTabUsed(filteredTabs);
						}
					} else {
						//When looking at the tabs - need to be able to move backstage
						var waTabs =
                                from tabs in _dtSurfaceFields.AsEnumerable()
                                    where (tabs.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.TabGroup) &&
                                        (tabs.Field<bool>("isActive") == true) &&
                                        (tabs.Field<int>("parentId") == 0)
                                        orderby tabs.Field<int>("sequence")
						select tabs;

						// Starts empty so the tab-index loop below has nothing to count when no
						// tab groups exist.
						ArrayList filteredTabs = new ArrayList();
						if (waTabs.Count() > 0) {
							filteredTabs = utils.ConvertDataTableToList(waTabs.CopyToDataTable(),typeof(oSurfaceField));
							this.MaintainActiveTab(filteredTabs,false);

							SetTabsVisible(filteredTabs,false);
						}

						// Only users above Restricted, on a saved wizard item, get a starting tab
						// chosen. Each tab is counted, and counting stops at the first tab that is
						// hidden from the wizard and that User.userType can reach.
						if (currentUser.userType > (int)pNums.UserAccessLevel.Restricted && this.SurfaceApp.isWizzard && this.SurfaceAppItem != null && this.SurfaceAppItem.recId != 0) {
							//Locate the Wizard Barn - See if the User is activat
							int tabCount = 0;
							// tabCount counts tabs up to and including the first hidden-from-wizard tab
							// that the user can access. If there is none, tabCount ends at the tab
							// count.
							foreach(oSurfaceField sField in filteredTabs) {
								// For example, with three tabs where the second is hidden from the
								// wizard and reachable, tabCount is 2, and hfTabIndex becomes "1"
								// on first load.
								tabCount = tabCount+1;
								if (sField.isHiddenFromWizzard && User.userType >= sField.accessLevel) {
									break;
								}
							}

							//Hide the Buttons and set to the upcoming tab
							if (tabCount > 0) {
								// The hidden index field is looked up on the master page rather
								// than inside this control.
								HiddenField _tabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
								if (!this.Page.IsPostBack) {
									// hfTabIndex is zero-based, so tabCount-1 selects that tab. It is
									// set only on the first load and cleared on postbacks.
									_tabIndex.Value = (tabCount-1).ToString();
								}else {
									_tabIndex.Value = "";
								}
							}
						}

						//show the normal wizard behaviour buttons.
						pnlFormButtons.Visible = true;
						// Outside the restricted wizard flow, the normal buttons and links are
						// shown and the wizard buttons are hidden.
						pnlFormButtonsSingleItem.Visible = false;
						pnlWizzardButtons.Visible = false;

						lnkSave.Visible = true;
						lnkRefresh.Visible = true;
						lnkBack.Visible = true;

						//clear everything up just in case we have added the validation
						btnSave.ValidationGroup = "";
						// The server validation groups are cleared, and each save button runs
						// ValidateSurfaceWizardTabs in the browser instead. A false return cancels
						// the postback.
						btnSaveAndNew.ValidationGroup = "";
						btnSaveBack.ValidationGroup = "";

						btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
						btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
						btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
					}
				}else { //non-wizzards we will go through and make all the group tabs visible as they have friendly user nav so we need to hide them when they are not active
					// Non-wizard apps always show the normal buttons and links. Tab visibility for
					// them goes through SetTabsVisibleNoWizard.
					pnlFormButtons.Visible = true;
					pnlFormButtonsSingleItem.Visible = false;
					pnlWizzardButtons.Visible = false;

					lnkSave.Visible = true;
					lnkRefresh.Visible = true;
					lnkBack.Visible = true;

					//only use when its a grouping tab not in the wizzard experience
					var waTabs =
                                    from tabs in _dtSurfaceFields.AsEnumerable()
                                        where (tabs.Field<int>("surfaceFieldTypeId") == (int)pNums.WizardFieldType.TabGroup) &&
                                        (tabs.Field<bool>("isActive") == true) &&
                                        (tabs.Field<int>("parentId") == 0)
                                        orderby tabs.Field<int>("sequence")
								select tabs;

					// Guarded for the same reason as the wizard branches: an empty sequence cannot
					// be copied into a table.
					if (waTabs.Count() > 0) {
						ArrayList filteredTabs = utils.ConvertDataTableToList(waTabs.CopyToDataTable(),typeof(oSurfaceField));
						SetTabsVisibleNoWizard(filteredTabs,false);
					}
				}

				//set any fields that should not be visable or completely worked out externally
				SetCustomVisible();  

				//bind any lookups if they require
				PerformCustomPopulateAddOn();


				// Refreshes the update panel so that a partial postback sends the repopulated
				// form. It is only reached when save was not clicked.
				upSurface.Update();
			}
		}catch(Exception exc) {
			// The failure is passed to HandleException with the method name and the session user.
			// Redirect with false does not end the response, so the rest of the page lifecycle
			// still runs after this point.
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
			Response.Redirect("/error", false);
		}
	}


				
}
