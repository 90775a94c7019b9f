/*
 * Saves, opens for editing and bulk-updates surface items shown in a repeater-based grid inside a
 * web forms control. SaveSurfaceGrid walks each repeater row and reads that row's input controls
 * by field name. It fills one field-data record per eligible field, saves new records and updates
 * existing ones in two batches, then refreshes the item's query-table copy and puts the row back
 * into display mode. EditSurface opens one item either as a form, passing a parcel through session
 * and redirecting, or in place in the grid. PerformBulkUpdate writes the item and its bulk field
 * values and then logs a note, while ClearBulkUpdate blanks the bulk panel. Every method catches
 * its exceptions, hands them to the shared handler and redirects to /error without ending the
 * response.
 */
using System.Collections;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Xml.Schema;
public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase
{
	#region Methods
	private void SaveSurfaceGrid( Repeater rptEdit , int surfaceId , int parentSurfaceItemId = 0 )
	{
		try
		{
			// Fields are loaded once for the surface, ordered by sequence. The list is reused for
			// every row, both to pick the fields to save and to find the source fields of divide
			// and lookup calculations.
			ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific( "recId" , typeof ( oSurfaceField ) , "surfaceId" , surfaceId.ToString( ) , "sequence" , "pal_" , false );
			// The header row is reached as the first child of the repeater's first control. The
			// edit and delete headers are relabelled only when that template contains them.
			HtmlTableCell headerEdit = ( HtmlTableCell )rptEdit.Controls[ 0 ].Controls[ 0 ].FindControl( "thEdit" );
			HtmlTableCell headerDelete = ( HtmlTableCell )rptEdit.Controls[ 0 ].Controls[ 0 ].FindControl( "thDelete" );
			if ( headerEdit != null )
				headerEdit.InnerText = "Edit";
			if ( headerDelete != null )
				headerDelete.InnerText = "Delete";
			// This stays 0 unless the first row carries a non-empty parent hidden field on a child
			// surface. While it is 0 on a child surface, each row with an edit link gets a
			// brand-new surface item.
			int newParentSurfaceItemId = 0;
			// With no user in session the new items are stamped with creator 0.
			int userId = 0;
			if ( utils.verifySession( "user" ) )
				userId = ( ( oUser )Session[ "user" ] ).recId;

			foreach ( RepeaterItem _item in rptEdit.Items )
			{
				// Only row index 0 is inspected, so the parent id read from the first row applies
				// to every later row.
				if ( _item.ItemIndex == 0 && _item.FindControl ( "hfParentSurfaceItemId" ) != null && IsChildSurface )
				{
					HiddenField hf = ( HiddenField )_item.FindControl ( "hfParentSurfaceItemId" );
					if ( hf.Value != "" )
						newParentSurfaceItemId = Convert.ToInt32 ( hf.Value );
				}
				LinkButton lnkEdit = null;
				LinkButton lnkSaveRow = null;
				LinkButton lnkRemove = null;
				LinkButton lnkCancel = null;
				LinkButton lnkView = null;
				lnkEdit = ( LinkButton )_item.FindControl ( "lnkEdit" );
				lnkSaveRow = ( LinkButton )_item.FindControl ( "lnkSaveRow" );
				lnkRemove = ( LinkButton )_item.FindControl ( "lnkRemove" );
				lnkCancel = ( LinkButton )_item.FindControl ( "lnkCancel" );
				lnkView = ( LinkButton )_item.FindControl ( "lnkView" );
				// A row with no edit link saves nothing, so only data rows are processed.
				if ( lnkEdit != null )
				{
					// The row's item id travels in the edit link's argument. A non-numeric value
					// throws, which the catch below handles, and every later row is left unsaved.
					int recId = int.Parse ( lnkEdit.CommandArgument );
					// A new item replaces the row's id here, so every field record built below for
					// this row is new as well.
					if ( newParentSurfaceItemId == 0 && IsChildSurface )
					{
						oSurfaceItem _newItem = new oSurfaceItem ( );
						_newItem.createdBy = userId;
						_newItem.dateCreated = System.DateTime.Now;
						_newItem.isActive = true;
						_newItem.isDeleted = false;
						_newItem.isWizardCompleted = false;
						_newItem.lastTabCompleted = 0;
						_newItem.surfaceId = surfaceId;
						recId = xData.SaveTyped( "recId" , typeof ( oSurfaceItem ) , _newItem , "pal_" , false );
					}
					// The row is put back into display mode: edit, remove and view are shown,
					// while save and cancel are hidden with the noShow class.
					if ( lnkEdit != null )
						lnkEdit.RemoveCssClass( "noShow" );
					if ( lnkSaveRow != null )
						lnkSaveRow.AddCssClass( "noShow" );
					if ( lnkRemove != null )
						lnkRemove.RemoveCssClass( "noShow" );
					if ( lnkCancel != null )
						lnkCancel.AddCssClass( "noShow" );
					if ( lnkView != null )
						lnkView.RemoveCssClass( "noShow" );

					oSurfaceAction divideAction = new oSurfaceAction ( );
					oSurfaceAction lookupAction = new oSurfaceAction ( );
					oSurfaceAction sumAction = new oSurfaceAction ( );
					// The action catalogue is reloaded for every row. When several actions match
					// the same kind, the last one in the collection wins. The chosen actions'
					// recIds are then compared with each field's action.
					ArrayList actions = xData.GetTypedCollection( "recId" , typeof ( oSurfaceAction ) , "" , "pal_" , false );
					foreach ( oSurfaceAction action in actions )
						if ( action.actionType == ( int )pNums.ActionType.Calculation )
							switch ( action.action )
							{
								case "Divide": divideAction = action; break;
								case "Lookup": lookupAction = action; break;
								default: break;
							}
						else if ( action.actionType == ( int )pNums.ActionType.Aggregation && action.action == "Sum" )
							sumAction = action;

					ArrayList _saveList = new ArrayList ( );
					ArrayList _updateList = new ArrayList ( );
					// Grid fields that are active and not one of the listed non-value types are
					// saved. The ParentSurfaceItemId field is always included, whatever its flags
					// or type.
					foreach ( oSurfaceField f in surfaceFields )
						if ( ( f.isGrid && f.isActive && f.surfaceFieldTypeId != ( int )pNums.FieldType.File && f.surfaceFieldTypeId != ( int )pNums.FieldType.Attachment && f.surfaceFieldTypeId != ( int )pNums.FieldType.Button && f.surfaceFieldTypeId != ( int )pNums.FieldType.Carousel && f.surfaceFieldTypeId != ( int )pNums.FieldType.Chart && f.surfaceFieldTypeId != ( int )pNums.FieldType.ChecklistSelect && f.surfaceFieldTypeId != ( int )pNums.FieldType.CodeBuilder && f.surfaceFieldTypeId != ( int )pNums.FieldType.Document && f.surfaceFieldTypeId != ( int )pNums.FieldType.LableEditable && f.surfaceFieldTypeId != ( int )pNums.FieldType.Map && f.surfaceFieldTypeId != ( int )pNums.FieldType.MapCondition && f.surfaceFieldTypeId != ( int )pNums.FieldType.Sketcher && f.surfaceFieldTypeId != ( int )pNums.FieldType.SurfaceLink && f.surfaceFieldTypeId != ( int )pNums.FieldType.Workflow && f.surfaceFieldTypeId != ( int )pNums.FieldType.DocumentSelect && f.surfaceFieldTypeId != ( int )pNums.FieldType.ChartData ) || f.surfaceFieldName == "ParentSurfaceItemId" )
						{
							oSurfaceFieldData _data = null;
							if ( newParentSurfaceItemId == 0 && IsChildSurface )
							{
								_data = new oSurfaceFieldData ( );
								_data.surfaceId = surfaceId;
								_data.surfaceFieldID = f.recId;
								_data.surfaceItemId = recId;
							}
							else
							{
								// Criteria names and values are comma-joined in the same order. A
								// row with no stored value for this field gets a fresh record.
								ArrayList _field = xData.GetTypedByCriteriaSpecific( "recId" , typeof ( oSurfaceFieldData ) , "surfaceId,surfaceItemId,surfaceFieldID" , surfaceId + "," + recId + "," + f.recId , "" , "pal_" , false );
								if ( _field == null || _field.Count <= 0 )
								{
									_data = new oSurfaceFieldData ( );
									_data.surfaceId = surfaceId;
									_data.surfaceFieldID = f.recId;
									_data.surfaceItemId = recId;
								}
								else
									_data = ( oSurfaceFieldData )_field [ 0 ];
							}
							// lbl is the visible display text and lblToSort carries the text used
							// for sorting. Both are found by prefixing the field name.
							Label lblToSort = ( Label )_item.FindControl ( "lblToSort" + f.surfaceFieldName );
							Label lbl = ( Label )_item.FindControl ( "lbl" + f.surfaceFieldName );
							// Enum.ToObject does not check that the id is a defined member. An
							// unknown type matches no case, but the record is still queued for
							// saving.
							pNums.FieldType fieldType = ( pNums.FieldType )Enum.ToObject ( typeof ( pNums.FieldType ) , f.surfaceFieldTypeId );
							if ( lbl != null )
								lbl.RemoveCssClass( "noShow" );
							switch ( fieldType )
							{
								// Decimal input is stored as raw text in the character column and
								// is HTML-encoded only for display.
								case pNums.FieldType.Decimal:
									TextBox txtDecimal = ( TextBox )_item.FindControl ( f.surfaceFieldName );
									if ( txtDecimal != null )
									{
										txtDecimal.AddCssClass( "noShow" );
										_data.surfaceFieldValueChar = txtDecimal.Text;
										lbl.Text = Server.HtmlEncode(_data.surfaceFieldValueChar);
										lblToSort.Text = Server.HtmlEncode(_data.surfaceFieldValueChar);
									}
									break;
								case pNums.FieldType.Integer:
									// This field takes the method's parentSurfaceItemId argument,
									// not the id read from the hidden field.
									if ( f.surfaceFieldName == "ParentSurfaceItemId" )
									{
										_data.surfaceFieldValueNum = parentSurfaceItemId;
									}
									else
									{
										TextBox txtNumber = ( TextBox )_item.FindControl ( f.surfaceFieldName );
										if ( txtNumber != null )
										{
											txtNumber.AddCssClass( "noShow" );
											int number = 0;
											// A failed parse leaves 0, so input such as "12a" is
											// saved and shown as 0.
											int.TryParse ( txtNumber.Text , out number );
											_data.surfaceFieldValueNum = number;
											lbl.Text = _data.surfaceFieldValueNum.ToString ( );
											lblToSort.Text = _data.surfaceFieldValueNum.ToString ( );
										}
									}
									break;
								case pNums.FieldType.Currency:
									TextBox txtCurrency = ( TextBox )_item.FindControl ( f.surfaceFieldName );
									if ( txtCurrency != null )
									{
										txtCurrency.AddCssClass( "noShow" );
										decimal cur = 0;
										// Unparseable currency becomes 0. Parsed values such as
										// "1234.5" are stored as decimals and then formatted for
										// both labels.
										decimal.TryParse ( txtCurrency.Text , out cur );
										_data.surfaceFieldValueDecimal = cur;
										lbl.Text = utils.returnFormattedDecimal ( Convert.ToString ( _data.surfaceFieldValueDecimal ) , false );
										lblToSort.Text = utils.returnFormattedDecimal ( Convert.ToString ( _data.surfaceFieldValueDecimal ) , false );
									}
									break;
								case pNums.FieldType.Lookup:
									DropDownList ddlLookup = ( DropDownList )_item.FindControl ( f.surfaceFieldName );
									if ( ddlLookup != null )
									{
										ddlLookup.AddCssClass( "noShow" );
										int lookupId = 0;
										// A non-numeric selected value saves lookup id 0, while
										// the labels still show the selected item's text.
										int.TryParse ( ddlLookup.SelectedValue , out lookupId );
										_data.surfaceFieldLookupID = lookupId;
										lbl.Text = ddlLookup.SelectedItem.Text;
										lblToSort.Text = ddlLookup.SelectedItem.Text;
									}
									break;
								case pNums.FieldType.MultiSelectList:
									ListBox lstMulti = ( ListBox )_item.FindControl ( f.surfaceFieldName );
									if ( lstMulti != null )
									{
										string strValue = string.Empty;
										string strDisplay = string.Empty;
										// Selected items are joined in list order, values with ","
										// and texts with "; ". For example, selecting A (value 1)
										// and C (value 3) saves "1,3" and displays "A; C".
										foreach ( ListItem li in lstMulti.Items )
											if ( li.Selected )
												if ( strValue == string.Empty )
												{
													strValue = li.Value.ToString ( );
													strDisplay = li.Text.ToString ( );
												}
												else
												{
													strValue = strValue + "," + li.Value;
													strDisplay = strDisplay + "; " + li.Text.ToString ( );
												}
										// The list is removed from rendering with Visible = false,
										// whereas the other inputs are hidden with the noShow
										// class.
										lstMulti.Visible = false;
										_data.surfaceFieldValueChar = strValue;
										lbl.Text = strDisplay;
										lblToSort.Text = strDisplay;
									}
									break;
								case pNums.FieldType.Date:
									TextBox txtDate = ( TextBox )_item.FindControl ( f.surfaceFieldName );
									if ( txtDate != null )
									{
										txtDate.AddCssClass( "noShow" );
										// An empty date box leaves both the stored date and the
										// labels untouched.
										if ( txtDate.Text != string.Empty )
										{
											// A year-only entry gets "/01/01" appended, so it
											// parses as the first day of that year.
											if ( f.surfaceDateTypeId == pNums.SurfaceDateType.Year )
												_data.surfaceFieldValueDate = utils.formatStringToDate ( txtDate.Text + "/01/01" );
											else
												_data.surfaceFieldValueDate = utils.formatStringToDate ( txtDate.Text );
											lbl.Text = _data.surfaceFieldValueDate.ToString ( "dd/MM/yyyy" );
											lblToSort.Text = _data.surfaceFieldValueDate.ToString ( "dd/MM/yyyy" );
										}
									}
									break;
								case pNums.FieldType.CheckBox:
									// The runtime type name decides between a server CheckBox and
									// an HtmlInputCheckBox template. The lblchk box is the
									// read-only copy shown in display mode.
									if ( _item.FindControl ( f.surfaceFieldName ).GetType ( ).Name == "CheckBox" )
									{
										CheckBox chk = ( CheckBox )_item.FindControl ( f.surfaceFieldName );
										CheckBox lblChk = ( CheckBox )_item.FindControl ( "lblchk" + f.surfaceFieldName );
										if ( chk != null && lblChk != null )
										{
											chk.AddCssClass( "noShow" );
											lblChk.RemoveCssClass( "noShow" );
											_data.surfaceFieldValueBool = chk.Checked;
											lblChk.Checked = chk.Checked;
											if ( _data.surfaceFieldValueBool )
												lblToSort.Text = "Yes";
											else
												lblToSort.Text = "No";
										}
									}
									else if ( _item.FindControl ( f.surfaceFieldName ).GetType ( ).Name == "HtmlInputCheckBox" )
									{
										HtmlInputCheckBox chk = ( HtmlInputCheckBox )_item.FindControl ( f.surfaceFieldName );
										HtmlInputCheckBox lblChk = ( HtmlInputCheckBox )_item.FindControl ( "lblchk" + f.surfaceFieldName );
										if ( chk != null && lblChk != null )
										{
											// For the HTML checkbox the whole class attribute is
											// replaced or removed, not a single class added or
											// taken away.
											chk.Attributes.Add ( "class" , "noShow" );
											lblChk.Attributes.Remove ( "class" );
											_data.surfaceFieldValueBool = chk.Checked;
											lblChk.Checked = chk.Checked;
											if ( _data.surfaceFieldValueBool )
												lblToSort.Text = "Yes";
											else
												lblToSort.Text = "No";
										}
									}
									break;
								case pNums.FieldType.LabelPlain:
									TextBox txtPlain = ( TextBox )_item.FindControl ( f.surfaceFieldName );
									if ( txtPlain != null )
									{
										txtPlain.AddCssClass( "noShow" );
										_data.surfaceFieldValueChar = txtPlain.Text;
										lbl.Text = Server.HtmlEncode(_data.surfaceFieldValueChar);
										lblToSort.Text = Server.HtmlEncode(_data.surfaceFieldValueChar);
									}
									break;

								case pNums.FieldType.TextEditor:
									// The value is cleared first so that a failed divide or lookup
									// leaves an empty value rather than a stale one. The branches
									// are tried in this order: divide, lookup, sum, then plain
									// text.
									_data.surfaceFieldValueChar = "";
									TextBox txt = ( TextBox )_item.FindControl ( f.surfaceFieldName );
									if ( txt != null )
										if ( f.actionType == ( int )pNums.ActionType.Calculation && f.action == divideAction.recId )
										{
											decimal? dividend = null;
											decimal? divisor = null;
											bool isCurrency = false;
											// The field whose id is actionSource supplies the
											// dividend. The field whose id is parsed from
											// actionValue supplies the divisor. The result is
											// dividend / divisor.
											foreach ( oSurfaceField of in surfaceFields )
											{
												// If actionValue is non-numeric or 0, no field is
												// taken as the divisor, so the division produces "".
												int ofIdForActionValue = 0;
												int.TryParse ( f.actionValue , out ofIdForActionValue );
												// The dividend check comes first. A field that is
												// both the source and the divisor therefore only
												// supplies the dividend, and the divisor stays null.
												if ( of.recId == f.actionSource )
												{
													switch ( ( pNums.FieldType )Enum.ToObject ( typeof ( pNums.FieldType ) , of.surfaceFieldTypeId ) )
													{
														case pNums.FieldType.Decimal:
															TextBox txtFirstDecimal = ( TextBox )_item.FindControl ( of.surfaceFieldName );
															decimal firstDecimal = 0;
															if ( txtFirstDecimal != null && decimal.TryParse ( txtFirstDecimal.Text , out firstDecimal ) )
																dividend = firstDecimal;
															break;
														case pNums.FieldType.Integer:
														case pNums.FieldType.Currency:
															TextBox txtFirst = ( TextBox )_item.FindControl ( of.surfaceFieldName );
															decimal first = 0;
															if ( txtFirst != null && decimal.TryParse ( txtFirst.Text , out first ) )
																dividend = first;
															break;
													}
													// Currency formatting depends only on the dividend
													// field's type.
													if ( of.surfaceFieldTypeId == ( int )pNums.FieldType.Currency )
														isCurrency = true;
												}
												else if ( ofIdForActionValue > 0 )
												{
													if ( of.recId == ofIdForActionValue )
													{
														switch ( ( pNums.FieldType )Enum.ToObject ( typeof ( pNums.FieldType ) , of.surfaceFieldTypeId ) )
														{
															case pNums.FieldType.Decimal:
																TextBox txtSecondDecimal = ( TextBox )_item.FindControl ( of.surfaceFieldName );
																decimal secondDecimal = 0;
																if ( txtSecondDecimal != null && decimal.TryParse ( txtSecondDecimal.Text , out secondDecimal ) )
																	divisor = secondDecimal;
																break;
															case pNums.FieldType.Integer:
															case pNums.FieldType.Currency:
																TextBox txtSecond = ( TextBox )_item.FindControl ( of.surfaceFieldName );
																decimal second = 0;
																if ( txtSecond != null && decimal.TryParse ( txtSecond.Text , out second ) )
																	divisor = second;
																break;
														}
													}
												}
											}
											// For example, a dividend of 10 and a divisor of 4
											// gives "2.5"-style formatted text for currency.
											// Otherwise decimal.Round(2.5, 0) gives 2, because the
											// default rounding goes to the even number.
											if ( dividend.HasValue && divisor.HasValue )
												if ( divisor != 0 )
												{
													if ( isCurrency )
														_data.surfaceFieldValueChar = utils.returnFormattedDecimal ( ( dividend / divisor ).ToString ( ) , false );
													else
														_data.surfaceFieldValueChar = decimal.Round ( ( decimal )dividend / ( decimal )divisor , 0 ).ToString ( );
													// This break leaves the switch case and skips the
													// reset below. A zero or missing operand falls
													// through to the empty result.
													break;
												}
											_data.surfaceFieldValueChar = "";
										}
										else if ( f.actionType == ( int )pNums.ActionType.Calculation && f.action == lookupAction.recId )
										{
											decimal lookupVal = 0;
											bool calcLookup = false;
											foreach ( oSurfaceField of in surfaceFields )
											{
												if ( of.recId == f.actionSource )
												{
													TextBox txtSecond = ( TextBox )_item.FindControl ( of.surfaceFieldName );
													if ( txtSecond == null )
														break;
													// Only the first field matching actionSource is
													// read. Its text must parse as a decimal before
													// CalculateLookup is called; otherwise the value
													// stays "".
													calcLookup = decimal.TryParse ( txtSecond.Text , out lookupVal );
													break;
												}
											}
											if ( calcLookup )
												_data.surfaceFieldValueChar = CalculateLookup ( f , lookupVal );
										}
										else if ( f.actionType == ( int )pNums.ActionType.Aggregation && f.action == sumAction.recId )
										{
											int parentArchId = 0;
											// actionValue must parse as an integer parent id. The
											// sum over the actionSource field for this item goes
											// into the decimal column.
											if ( int.TryParse ( f.actionValue , out parentArchId ) )
												_data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum ( parentArchId , f.actionSource , recId , false );
										}
										else
										{
											// Numeric text goes to the decimal column and any
											// other text to the character column, so a number
											// leaves the character value "".
											decimal total = 0;
											if ( decimal.TryParse ( txt.Text , out total ) )
												_data.surfaceFieldValueDecimal = total;
											else
												_data.surfaceFieldValueChar = txt.Text;
											// For code-generating fields the text is kept in
											// session under surfaceCodeUsed. When several rows set
											// it, the last row processed wins.
											if ( f.actionType == ( int )pNums.ActionType.GenerateCode )
												Session[ "surfaceCodeUsed" ] = txt.Text;
										}
									break;
								// These types set no value, but their records are still queued.
								case pNums.FieldType.ForeignKey:
									break;
								case pNums.FieldType.Chart:
									break;
								case pNums.FieldType.Map:
									break;
								case pNums.FieldType.Carousel:
									break;
								case pNums.FieldType.DocumentSelect:
									break;
							}

							// A record id of 0 marks a record not yet stored. Such records go to
							// the insert batch and the rest to the update batch.
							if ( _data.recId == 0 )
								_saveList.Add ( _data );
							else
								_updateList.Add ( _data );
						}
					// Records are written once per row after all its fields are built. The
					// query-table copy is then rebuilt from the saved data.
					if ( _saveList.Count > 0 )
						xData.SaveTypedCollection( "recId" , typeof ( oSurfaceFieldData ) , _saveList , "pal_" , false );
					if ( _updateList.Count > 0 )
						xData.UpdateTypedCollection( "recId" , typeof ( oSurfaceFieldData ) , _updateList , "pal_" , false );
					xData.SaveSurfaceItemToQueryTable ( surfaceId , recId , true , false );
				}
			}
		}
		catch ( Exception ex )
		{
			// Redirect with false does not end the response. Any exception stops the remaining
			// rows from being saved.
			exception.HandleException ( "surface:" , System.Reflection.MethodBase.GetCurrentMethod ( ).Name , ex , Session[ "user" ] , true );
			Response.Redirect ( "/error" , false );
		}
	}
	private void EditSurface( int itemId , RepeaterItem rptItem )
	{
		try
		{
			// Only the first returned item is handled, because the loop always breaks at the end
			// of its first pass.
			ArrayList dataItems = xData.GetTypedByCriteriaSpecific( "rcId" , typeof ( oSurfaceItem ) , "recId" , itemId.ToString ( ) , "" , "pal_" , false );
			IEnumerator enumerator = dataItems.GetEnumerator( );
			while ( enumerator.MoveNext( ) )
			{
				oSurfaceItem data = ( oSurfaceItem )( enumerator.Current );
				// The page-level item state is set before branching, so ToggleRowEdit,
				// ToggleGridEdit and the form view see this item.
				SurfaceAppItem = data;
				SurfaceAppItemId = data.recId;
				ActiveTabPanel = string.Empty;

				pNums.SurfaceGridEditType gridEditType = ( pNums.SurfaceGridEditType )Enum.ToObject ( typeof ( pNums.SurfaceGridEditType ) , SurfaceAppGridEditTypeId );
				oSurfaceControlParcel scp = new oSurfaceControlParcel ( );
				// A published surface always opens as a form, whatever the grid edit type. The
				// parcel in session carries the surface and item to the form.
				if ( SurfaceApp.isPublished )
				{
					scp.SurfaceApp = SurfaceApp;
					scp.SurfaceAppItem = data;
					Session[ "SurfaceControlParcel" ] = scp;
					// The query string is dropped and mode=form appended. For example,
					// ".../page?id=5" becomes ".../page?mode=form".
					Response.Redirect ( Request.Url.AbsoluteUri.Split ( new char[] { '?' } ) [ 0 ] + "?mode=form" , false );
					break;
				}

				switch ( gridEditType )
				{
					case pNums.SurfaceGridEditType.PopUp:
						scp.SurfaceApp = SurfaceApp;
						scp.SurfaceAppItem = data;
						Session[ "SurfaceControlParcel" ] = scp;
						Response.Redirect ( Request.Url.AbsoluteUri.Split ( new char[] { '?' } ) [ 0 ] + "?mode=form" , false );
						break;

					case pNums.SurfaceGridEditType.GridRow:
						if ( rptItem != null )
						{
							ToggleRowEdit ( itemId , data , true , rptItem );
							// The selected grid tab is kept only when the row's parent is a
							// Repeater.
							if ( rptItem.Parent.GetType ( ) == typeof ( Repeater ) )
								KeepSelectedGridTab ( ( Repeater )rptItem.Parent );
						}
						break;

					case pNums.SurfaceGridEditType.AllInGrid:
						if ( rptItem != null )
						{
							// AllInGrid switches the whole parent repeater into edit mode for this
							// item's surface.
							ToggleGridEdit ( true , ( Repeater )rptItem.Parent , itemId , data.surfaceId );
						}
						break;

					// Edit types not listed above fall back to opening the form.
					default:
						scp.SurfaceApp = SurfaceApp;
						scp.SurfaceAppItem = data;
						Session[ "SurfaceControlParcel" ] = scp;
						Response.Redirect ( Request.Url.AbsoluteUri.Split ( new char[] { '?' } ) [ 0 ] + "?mode=form" , false );
						break;
				}
				break;
			}
		}
		catch ( Exception ex )
		{
			exception.HandleException ( "surface:" , System.Reflection.MethodBase.GetCurrentMethod ( ).Name , ex , Session[ "user" ] , true );
			Response.Redirect ( "/error" , false );
		}
	}

	private void SaveSurfaceRow( ref oSurfaceItem _surfaceItem , ref ArrayList surfaceData , RepeaterItem rptItem )
	{
		try
		{
			ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific( "recId" , typeof ( oSurfaceField ) , "surfaceId,isActive" , _surfaceItem.surfaceId + ",1" , "sequence" , "pal_" , false );
			LinkButton lnkEdit = ( LinkButton )rptItem.FindControl ( "lnkEdit" );
			LinkButton lnkSaveRow = ( LinkButton )rptItem.FindControl ( "lnkSaveRow" );
			// The row's edit-link id must match the item for the row to be switched back to
			// display mode. surfaceData is passed on by reference to SetRowMode.
			int recId = int.Parse ( lnkEdit.CommandArgument );
			if ( recId == _surfaceItem.recId )
				SetRowMode ( rptItem , _surfaceItem , false , ref surfaceData );
		}
		catch ( Exception ex )
		{
			exception.HandleException ( "surface:" , System.Reflection.MethodBase.GetCurrentMethod ( ).Name , ex , Session[ "user" ] , true );
			Response.Redirect ( "/error" , false );
		}
	}

	private bool PerformBulkUpdate( oSurfaceItem item , ArrayList bulkFields )
	{
		bool ret = false;
		try
		{
			// The item is stamped as updated by the current user and forced active and not deleted
			// before saving.
			oUser currentUser = handler.ReturnUser ( );
			item.dateUpdated = System.DateTime.Now;
			item.updatedBy = currentUser.recId;
			item.isActive = true;
			item.isDeleted = false;
			ArrayList items = new ArrayList ( );
			// SaveBulkUpdate fills items with the field records. Field data and the query table
			// are written only if that succeeds and the item update also returns true.
			if ( SaveBulkUpdate ( item , bulkFields , ref items ) )
				if ( xData.UpdateTyped ( "recId" , item.recId.ToString ( ) , typeof ( oSurfaceItem ) , item , "pal_" , false ) )
				{
					xData.UpdateTypedCollection ( "recId" , typeof ( oSurfaceFieldData ) , items , "pal_" , false );
					xData.SaveSurfaceItemToQueryTable ( item.surfaceId , item.recId , true , false );
					ret = true;
					string fieldName = "";
					// The note is tagged with the name of the first active SurfaceLink field of
					// SurfaceApp. It stays "" when there is none.
					foreach ( oSurfaceField c in xData.GetTypedByCriteriaSpecific( "recId" , typeof ( oSurfaceField ) , "surfaceId,surfaceFieldTypeId,isActive" , SurfaceApp.recId + "," + ( int )pNums.FieldType.SurfaceLink + ",1" , "" , "pal_" , false ) )
					{
						fieldName = c.surfaceFieldName;
						break;
					}
					// A user-generated capture note records the edit against the item id.
					oNote note = new oNote ( );
					note.moduleId = ( int )pNums.Module.Capture;
					note.typeId = ( int )pNums.NoteType.UserGenerated;
					note.entityId = item.recId;
					note.title = "Surface Item Details Edited";
					note.caption = "The surface item details were edited.";
					note.dateSaved = System.DateTime.Now;
					note.userIdSaved = currentUser.recId;
					note.isActive = true;
					note.fieldName = fieldName;
					note.recId = xData.SaveTyped ( "recId" , typeof ( oNote ) , note , "pal_" , false );
				}
		}
		catch ( Exception ex )
		{
			exception.HandleException ( "surface:" , System.Reflection.MethodBase.GetCurrentMethod ( ).Name , ex , Session[ "user" ] , true );
			Response.Redirect ( "/error" , false );
		}
		// The result is false when the bulk save or the item update fails, or when an exception
		// was handled.
		return ret;
	}

	private void ClearBulkUpdate( ArrayList bulkFields )
	{
		try
		{
			// File and attachment fields are skipped. Each bulk control is named "bulk_" plus the
			// field name.
			foreach ( oSurfaceField field in bulkFields )
				if ( field.surfaceFieldTypeId != ( int )pNums.FieldType.File )
					if ( field.surfaceFieldTypeId != ( int )pNums.FieldType.Attachment )
					{
						TextBox txt = null;
						// Only integer, currency, lookup and plain-label controls are reset. Other
						// field types keep their bulk input.
						switch ( ( pNums.FieldType )Enum.ToObject ( typeof ( pNums.FieldType ) , field.surfaceFieldTypeId ) )
						{
							case pNums.FieldType.Integer:
								txt = ( TextBox )pnlBulkUpdate.FindControl ( "bulk_" + field.surfaceFieldName );
								// A missing control moves straight on to the next field.
								if ( txt == null )
									continue;
								txt.Text = "";
								break;
							case pNums.FieldType.Currency:
								txt = ( TextBox )pnlBulkUpdate.FindControl ( "bulk_" + field.surfaceFieldName );
								if ( txt == null )
									continue;
								txt.Text = "";
								break;
							case pNums.FieldType.Lookup:
								DropDownList ddl = ( DropDownList )pnlBulkUpdate.FindControl ( "bulk_" + field.surfaceFieldName );
								if ( ddl == null )
									continue;
								ddl.ClearSelection ( );
								break;
							case pNums.FieldType.LabelPlain:
								txt = ( TextBox )pnlBulkUpdate.FindControl ( "bulk_" + field.surfaceFieldName );
								if ( txt != null )
									txt.Text = "";
								break;
						}
					}
		}
		catch ( Exception ex )
		{
			exception.HandleException ( "surface:" , System.Reflection.MethodBase.GetCurrentMethod ( ).Name , ex , Session[ "user" ] , true );
			Response.Redirect ( "/error" , false );
		}
	}
	#endregion
}
