/*
 * Handles the postback events of a surface form and its grid: opening an item for editing or
 * viewing, deleting an item with its child items, cancelling, saving, comparing items and shaping
 * grid rows. The current item lives in page properties such as SurfaceAppItem and
 * SurfaceAppItemId. Moving between pages goes through an oSurfaceControlParcel stored in
 * Session["SurfaceControlParcel"], followed by a redirect that drops the query string. Child
 * surfaces return to their parent item, and a sub-child goes up one level by moving its
 * ChildParent ids into the Parent slots. Every handler except the grid's ItemCreated and PreRender
 * sends exceptions to exception.HandleException and redirects to /error.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.Collections;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
	#region surface form events
	/// <summary>
	/// Loads into the form the item whose recId is the link's CommandArgument. A non-numeric
	/// argument makes int.Parse throw, which ends in the catch and the error page. An id of zero or
	/// less, or an id with no stored item, leaves the form unchanged, but the update panel is still
	/// refreshed.
	/// </summary>
	protected void btnViewEdit_Click(object sender, EventArgs e)
	{
		try
		{			
			if (sender.GetType() == typeof(LinkButton))
			{			
				LinkButton link = (LinkButton)sender;
				int _id = int.Parse(((LinkButton)sender).CommandArgument);
				if (_id > 0)
				{
					// Each matching item overwrites the same page state, so if several items
					// match, the last one wins.
					foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", _id.ToString(), "", "pal_"))
					{
						SurfaceAppItem = item;
						SurfaceAppItemId = item.recId;
						ActiveTabPanel = string.Empty;
						// Published apps fill the form through the custom populate method and
						// other apps through the generic one; both receive the same item.
						if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(item);
						else PopulateSurfaceForm(item);
						
						// Ages are derived only after the form is populated, so they reflect the
						// dates just loaded; each call names the date-of-birth source field first
						// and the target age field second.
						CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
						CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
																										
						SetPatientType("PatientType_PatientType_PatientType");						
						
						// Wizard apps open on a stepped flow, so Finish is hidden and Next is
						// shown.
						if (SurfaceApp.isWizzard)
						{
							btnFinish.Visible = false;
							btnNext.Visible = true;
						}
						
						TogglePanels("pnlSurfaceForm");
						// For modal apps, a startup script opens the element whose id is
						// modSurfaceForm plus the app name, for example modSurfaceFormExams for an
						// app named Exams.
						if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
					}
				}
			}
			// Runs whether or not an item was found, so the panel re-renders either way.
			upSurface.Update();
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	
	/// <summary>
	/// Switches to the read-only view of an item by handing its context to the next request through
	/// Session and redirecting with mode=view.
	/// </summary>
	protected void lnkView_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int _id = int.Parse(((LinkButton)sender).CommandArgument);
				if (_id > 0)
				{
					foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", _id.ToString(), "", "pal_"))
					{
						SurfaceAppItem = item;
						SurfaceAppItemId = item.recId;
						ActiveTabPanel = string.Empty;
						
						// Wizard mode is turned off on the shared SurfaceApp before it goes into
						// the parcel, so the view request receives a non-wizard app.
						SurfaceApp.isWizzard = false;
						
						oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
						surfaceControlParcel.SurfaceApp = SurfaceApp;
						surfaceControlParcel.SurfaceAppItem = item;
						surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
						surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
						surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
						surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
						surfaceControlParcel.IsChildSurface = IsChildSurface;
						surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
						surfaceControlParcel.IsClone = IsClone;
						
						Session["SurfaceControlParcel"] = surfaceControlParcel;
						// Split('?')[0] strips any existing query string, so /exams?mode=form
						// becomes /exams?mode=view. Passing false lets the request finish rather
						// than ending it with a ThreadAbortException that the catch would
						// otherwise see.
						Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
					}
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	
	/// <summary>
	/// Soft-deletes the item whose recId is the CommandArgument, together with the child items
	/// linked to it. Deletion sets isDeleted and saves the item; the query-table row is removed
	/// only when that update succeeds.
	/// </summary>
	protected void lnkRemove_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				
				// A non-numeric CommandArgument throws here, before anything is deleted.
				int _id = int.Parse(((LinkButton)sender).CommandArgument);

                #region remove child surface app data

                // Child items are found through fields named ParentSurfaceItemId: every such field
                // is looked up, then every field-data row whose numeric value equals the removed
                // id, and the item owning each row is marked deleted.
                foreach (oSurfaceField parentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_"))
				{
					// The criteria pair two columns with two comma-separated values, so field 12
					// and item 40 give "12,40".
					foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", parentField.recId + "," + _id.ToString(), "", "pal_"))
					{
						foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", data.surfaceItemId.ToString(), "", "pal_"))
						{
							childItem.isDeleted = true;
							// Children are removed from the query table only, whereas the parent
							// below is also removed from the published table.
							if (xData.UpdateTyped("recId", childItem.recId.ToString(), typeof(oSurfaceItem), childItem, "pal_"))
								xData.DeleteSurfaceItemFromQueryTable(childItem.surfaceId, childItem.recId, false);
						}
					}
				}
				
				#endregion
				
				// The parent is handled after its children; if its update fails, the result panel
				// stays hidden.
				foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _id.ToString(), "", "pal_"))
				{
                    item.isDeleted = true;
					if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_"))
                    {
                        xData.DeleteSurfaceItemFromQueryTable(item.surfaceId, item.recId, false);
						xData.DeletePublishedSurfaceItem(item.surfaceId, item.recId);

                        pnlResult.Visible = true;
						lblResult.Text = "the selected item was deleted successfully.";
                    }
				}
            }
        }
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	
	/// <summary>
	/// Abandons the current item. A child surface goes back to its parent item in form mode; any
	/// other surface reloads its own page with a blank item.
	/// </summary>
	protected void btnCancel_Click(object sender, EventArgs e)
	{
		try
		{
			SurfaceAppItem = null;
			SurfaceAppItemId = 0;
			SurfaceAppGridEditTypeId = 0;
			
			if (IsChildSurface)
			{
				string navigateTo = string.Empty;
				// Only the first parent item and its first app are used, because both loops break
				// after one pass; if no app matches, nothing is redirected.
				foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_"))
				{
					foreach (oSurface app in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_"))
					{
						var surfaceControlParcel = new oSurfaceControlParcel();
						surfaceControlParcel.SurfaceApp = app;
						surfaceControlParcel.SurfaceAppItem = item;
						// A sub-child returns to a parent that is itself a child, so the ids held
						// in the ChildParent fields become the parcel's Parent ids and the
						// ChildParent slots are zeroed. A plain child returns to a top-level
						// parent with every link id set to zero.
						if (IsSubChildSurface)
						{
							surfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
							surfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
							surfaceControlParcel.ChildParentSurfaceId = 0;
							surfaceControlParcel.ChildParentSurfaceItemId = 0;
							surfaceControlParcel.IsChildSurface = true;
							surfaceControlParcel.IsSubChildSurface = false;
							surfaceControlParcel.IsClone = false;
						}
						else
						{
							surfaceControlParcel.ParentSurfaceId = 0;
							surfaceControlParcel.ParentSurfaceItemId = 0;
							surfaceControlParcel.ChildParentSurfaceId = 0;
							surfaceControlParcel.ChildParentSurfaceItemId = 0;
							surfaceControlParcel.IsChildSurface = false;
							surfaceControlParcel.IsSubChildSurface = false;
							surfaceControlParcel.IsClone = false;
						}
						Session["SurfaceControlParcel"] = surfaceControlParcel;
						// childAppName carries the parent app's name to the next request alongside
						// the parcel.
						Session["childAppName"] = app.name;
						Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
						
						break;
					}
					break;
				}
			}
			else
			{
				// A new empty oSurfaceItem makes the reloaded page open with no item selected,
				// while the parent, child and clone context is kept.
				var surfaceControlParcel = new oSurfaceControlParcel();
				surfaceControlParcel.SurfaceApp = SurfaceApp;
				surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
				surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
				surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
				surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
				surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
				surfaceControlParcel.IsChildSurface = IsChildSurface;
				surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
				surfaceControlParcel.IsClone = IsClone;

				Session["SurfaceControlParcel"] = surfaceControlParcel;
				Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	
	/// <summary>
	/// Fills one comparison column with the item chosen in the dropdown. The group number is the
	/// single character after the first underscore of the control ID, so "ddlCompare_2__x" gives
	/// group 2; only one character is read.
	/// </summary>
	protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
	{
		try
		{
			DropDownList ddl = (DropDownList)sender;
			var groupId = System.Convert.ToInt32(ddl.ID.Substring(ddl.ID.IndexOf('_') + 1, 1));
			
			string selectedValue = ddl.SelectedValue;
			string surfaceItemPrimaryValueIndex = "";
			// Each "__" removed shortens the ID by two characters, so a difference above two means
			// at least two double underscores. The text after the last one then becomes the
			// primary-value index, so "ddlCompare_1__a__5" gives "5"; with fewer occurrences the
			// index stays empty.
			if (ddl.ID.Length - ddl.ID.Replace("__", "").Length > 2)
				surfaceItemPrimaryValueIndex = ddl.ID.Substring(ddl.ID.LastIndexOf("__") + 2);
				
			// The selected value is used as a recId, and the break shows only the first match.
			foreach (oSurfaceItem compareItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", selectedValue, "", "pal_"))
			{
				PopulateSurfaceCompareView(compareItem, groupId, surfaceItemPrimaryValueIndex);				
				break;
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	#endregion
	
	#region save
	/// <summary>
	/// Saves the form, then acts on which button was pressed, told apart by the sender's ID:
	/// btnSaveBack and btnSaveDraft leave the form, btnSaveAndNew starts a blank item, btnSaveNext
	/// moves to the next tab, and any other button stays on the saved item.
	/// </summary>
	protected void btnSave_Click(object sender, EventArgs e)
	{
		
		try
		{
			// saveClicked is true only while this handler runs; the finally block resets it
			// whether the save succeeds, returns false or throws.
			this.ViewState["saveClicked"] = true;
			
			Control _sender = (Control)sender;
			if (_sender == null) return;

            // The draft flag is true only for btnSaveDraft and the back flag only for btnSaveBack.
            // When PerformSave returns false, the only step that still runs is clearing the
            // redirect session value.
            if (PerformSave(false, _sender.ID == "btnSaveDraft", _sender.ID == "btnSaveBack"))
			{
					pnlResult.Visible = true;
					
					if (_sender.ID == "btnSaveBack" || _sender.ID == "btnSaveDraft")
					{
						// The id is copied before the page state is cleared so it can still be
						// passed to a redirect target.
						int savedItemId = SurfaceAppItemId;
						SurfaceAppItem = null;
						SurfaceAppItemId = 0;
						SurfaceAppGridEditTypeId = 0;
						
						if (IsChildSurface)
						{
							string navigateTo = string.Empty;
							
							// Uses the same return path as cancel: the first parent item and its
							// first app are packed into the parcel, and the page reloads in form
							// mode.
							foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_"))
							{
								foreach (oSurface app in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_"))
								{
									var surfaceControlParcel = new oSurfaceControlParcel();
									surfaceControlParcel.SurfaceApp = app;
									surfaceControlParcel.SurfaceAppItem = item;
									if (IsSubChildSurface)
									{
										surfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
										surfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
										surfaceControlParcel.ChildParentSurfaceId = 0;
										surfaceControlParcel.ChildParentSurfaceItemId = 0;
										surfaceControlParcel.IsChildSurface = true;
										surfaceControlParcel.IsSubChildSurface = false;
										surfaceControlParcel.IsClone = false;
									}
									else
									{
										surfaceControlParcel.ParentSurfaceId = 0;
										surfaceControlParcel.ParentSurfaceItemId = 0;
										surfaceControlParcel.ChildParentSurfaceId = 0;
										surfaceControlParcel.ChildParentSurfaceItemId = 0;
										surfaceControlParcel.IsChildSurface = false;
										surfaceControlParcel.IsSubChildSurface = false;
										surfaceControlParcel.IsClone = false;
									}
									Session["SurfaceControlParcel"] = surfaceControlParcel;
									Session["childAppName"] = app.name;
									Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
									
									break;
								}
								break;
							}
						}
						else
						{
							// When Session holds SaveSurfaceActionRedirect, navigation goes there
							// instead, and the saved id travels in SaveSurfaceActionItemId.
							if (utils.verifySession("SaveSurfaceActionRedirect"))
							{
								Session["SaveSurfaceActionItemId"] = savedItemId;
								Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
							}
							else
							{
								var surfaceControlParcel = new oSurfaceControlParcel();
								surfaceControlParcel.SurfaceApp = SurfaceApp;
								surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
								surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
								surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
								surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
								surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
								surfaceControlParcel.IsChildSurface = IsChildSurface;
								surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
								surfaceControlParcel.IsClone = IsClone;

								Session["SurfaceControlParcel"] = surfaceControlParcel;
								Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
							}
						}
					}
					else if (_sender.ID == "btnSaveAndNew")
					{
						// The first script selects tab 0 of the strip named fsurfaceTabs plus the
						// app name (for example fsurfaceTabsExams) and is registered only on
						// postbacks; the second script forces a postback of the form panel.
						string _script = "setCurrentTab(" + 0 + ",'fsurfaceTabs" + SurfaceApp.name + "')";
						if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickResetTrigger", _script, true);						
						ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
						
						if (utils.verifySession("SaveSurfaceActionRedirect"))
						{
							Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
							Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
						}
						else
						{
							// Without a redirect target the same form is reused, so the flag is
							// cleared, the controls are reset, the cached Entity is dropped and a
							// new item is started, in that order.
							ViewState["saveClicked"] = false;
							
							ResetControls();
							this.Entity = null;
							NewItem();
						}
					}
					else if (_sender.ID == "btnSaveNext")
					{
						ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setNextTab", "ActivateNextTab();", true);
					}
					else
					{
						// The remaining buttons keep the user on the saved item unless a redirect
						// target is set; for modal apps, a script shows the modal again.
						if (utils.verifySession("SaveSurfaceActionRedirect"))
						{
                            Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
						}
						else
						{
							if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
						}
					}

                    // When the routed canvas-title is sales, a ReloadContacts command is bubbled
                    // to parent controls. This also happens after a redirect has been requested,
                    // because Redirect with false does not stop execution.
                    if (framework_business.handler.GetRoutedData("canvas-title") == "sales")
                    {
                        CommandEventArgs reloadArgs = new CommandEventArgs("ReloadContacts", "");
                        RaiseBubbleEvent(null, reloadArgs);
                    }
			}
				            
			// The redirect target is used once: it is cleared after every pass through the try
			// block, whether or not the save succeeded, but not when an exception is caught.
			framework_library.utils.disposeSession("SaveSurfaceActionRedirect");
			return;
        }
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); return; }
		finally
		{
			ViewState["saveClicked"] = false;
		}
	}
	
	#endregion
	
	#region grid events
	/// <summary>
	/// Sets column and row visibility in the grid from the current user's rights. Header and footer
	/// cells follow the same rules so their columns stay aligned with the rows.
	/// </summary>
	protected void rptSurfaceGrid_ItemDataBound(Object sender, RepeaterItemEventArgs e)
	{
		try
		{
			oUser user = handler.ReturnUser();
			
			if (e.Item.ItemType == ListItemType.Header)
			{
				// The user-link column appears only for external users, and only in apps that link
				// users.
				if (e.Item.FindControl("thUserLink") != null) ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = SurfaceApp.linkUser && user.userType == (int)xEnumerations.UserType.External;
				
				// View-button fields are taken from MainFieldTable by filtering on their field
				// type, and each has a header cell named th plus the field name. A cell is visible
				// when a non-Mimic user's userType reaches the field's accessLevel, or, for a
				// Mimic user, when mimicUserType does; accessLevel 2 shows it to userType 3 but
				// not to userType 1.
				foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + ((int)xEnumerations.schemaDataType.viewButton).ToString() + "", "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
					if (e.Item.FindControl("th" + f.surfaceFieldName) != null) ((HtmlTableCell)e.Item.FindControl("th" + f.surfaceFieldName)).Visible = (user.userType >= f.accessLevel && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= f.accessLevel && user.userType == (int)xEnumerations.UserType.Mimic);
					
				if (e.Item.FindControl("thStatus") != null) ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = MainGridOptions.showWizardStatus;
				// The edit, view, remove and clone columns need their grid option switched on and
				// also pass the same access test against their own access type.
				if (e.Item.FindControl("thEdit") != null) ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = MainGridOptions.allowEdit && ((user.userType >= MainGridOptions.editAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("thView") != null) ((HtmlTableCell)e.Item.FindControl("thView")).Visible = MainGridOptions.allowView && ((user.userType >= MainGridOptions.viewAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("thRemove") != null) ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = MainGridOptions.allowRemove && ((user.userType >= MainGridOptions.removeAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("thClone") != null) ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = MainGridOptions.allowClone && ((user.userType >= MainGridOptions.cloneAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
			}
			
			if (e.Item.ItemType == ListItemType.Footer)
			{
				// Footer cells repeat the header rules, with tf in place of th.
				if (e.Item.FindControl("tfUserLink") != null) ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = SurfaceApp.linkUser && user.userType == (int)xEnumerations.UserType.External;
				
				foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + ((int)xEnumerations.schemaDataType.viewButton).ToString() + "", "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
					if (e.Item.FindControl("tf" + f.surfaceFieldName) != null) ((HtmlTableCell)e.Item.FindControl("tf" + f.surfaceFieldName)).Visible = (user.userType >= f.accessLevel && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= f.accessLevel && user.userType == (int)xEnumerations.UserType.Mimic);
					
				if (e.Item.FindControl("tfStatus") != null) ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = MainGridOptions.showWizardStatus;
				if (e.Item.FindControl("tfEdit") != null) ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = MainGridOptions.allowEdit && ((user.userType >= MainGridOptions.editAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("tfView") != null) ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = MainGridOptions.allowView && ((user.userType >= MainGridOptions.viewAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("tfRemove") != null) ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = MainGridOptions.allowRemove && ((user.userType >= MainGridOptions.removeAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
				if (e.Item.FindControl("tfClone") != null) ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = MainGridOptions.allowClone && ((user.userType >= MainGridOptions.cloneAccessType && user.userType != (int)xEnumerations.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == (int)xEnumerations.UserType.Mimic));
			}
			
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// For each data row, the linked user's email becomes the link's tooltip. When the
				// item's userLink matches no shared user, the tooltip reads "no link found" and
				// the icon gets the palette-remove class.
				if (SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
				{
					((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = user.userType == (int)xEnumerations.UserType.External;
					LinkButton userLinkButton = (LinkButton)e.Item.FindControl("lnkUserLink");
					int _id = System.Convert.ToInt32(userLinkButton.CommandArgument.ToString());
					foreach (oSurfaceItem rowItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _id.ToString(), "", "pal_"))
					{
						bool userFound = false;
						// The title is removed first so that a rebound row does not keep an
						// earlier tooltip.
						userLinkButton.Attributes.Remove("title");
						foreach (ovUserShared ovUser in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", rowItem.userLink.ToString(), "", "pal_"))
						{
							userFound = true;
							userLinkButton.Attributes.Add("title", ovUser.email);
						}
						if (!userFound)
						{
							userLinkButton.Attributes.Add("title", "no link found");
							userLinkButton.CssClass = "fa fa-users palette-remove";
						}
					}
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	/// <summary>
	/// Attaches click handlers to buttons inside each grid item. ItemCreated also runs when items
	/// are rebuilt from view state on postback, so handlers added here are in place before the
	/// postback event fires. RegisterPostBackControl makes these buttons send full postbacks rather
	/// than partial update-panel ones.
	/// </summary>
	protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
	{
		ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
		
		LinkButton btnSBFCandidateReport = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
		if (btnSBFCandidateReport != null)
		{
			btnSBFCandidateReport.Click += new EventHandler(surfaceButton_Click);
			scriptManager.RegisterPostBackControl(btnSBFCandidateReport);
		}
		
		// Only a grid whose ID ends with the document-packs name sends its clone, view and edit
		// links to lnkHandleDocPackView_Click.
		if (((Repeater)sender).ID.EndsWith("ExaminationDocumentPacks_ExaminationDocumentPacks"))
		{
			LinkButton lnkClone = e.Item.FindControl("lnkClone") as LinkButton;
			if (lnkClone != null)
			{
				lnkClone.Click += new EventHandler(lnkHandleDocPackView_Click);
				scriptManager.RegisterPostBackControl(lnkClone);
			}
			
			LinkButton lnkView = e.Item.FindControl("lnkView") as LinkButton;
			if (lnkView != null)
			{
				lnkView.Click += new EventHandler(lnkHandleDocPackView_Click);
				scriptManager.RegisterPostBackControl(lnkView);
			}
			
			LinkButton lnkEdit = e.Item.FindControl("lnkEdit") as LinkButton;
			if (lnkEdit != null)
			{
				lnkEdit.Click += new EventHandler(lnkHandleDocPackView_Click);
				scriptManager.RegisterPostBackControl(lnkEdit);
			}
		}
	}
	protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
	{
	}
	
	/// <summary>
	/// Saves an inline-edited grid row. The button sits two levels below its RepeaterItem, so
	/// Parent.Parent is cast to reach the item.
	/// </summary>
	protected void lnkSaveRow_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
				oSurfaceItem si = new oSurfaceItem();
				ArrayList fieldData = new ArrayList();
				
				if (SurfaceApp != null)
				{
					// With the save-per-page edit type, the whole repeater is saved at once.
					// Otherwise only the current SurfaceAppItem is saved from this row, and
					// nothing is saved when that item is null.
					if (SurfaceAppGridEditTypeId == (int)xEnumerations.AdminSurfaceGridEditType.SavePerPage)
						SaveSurfaceGrid((Repeater)ri.Parent, SurfaceApp.recId);
					else
					{
						if (SurfaceApp != null && SurfaceAppItem != null)
						{
							si = SurfaceAppItem;
							
							SaveSurfaceRow(ref si, ref fieldData, ri);
							// Field data and the query table are written only after the item
							// update succeeds; the row then leaves edit mode showing the saved
							// item.
							if (xData.UpdateTyped("recId", si.recId.ToString(), typeof(oSurfaceItem), si, "pal_"))
							{
								xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), fieldData, "pal_");
								
								xData.SaveSurfaceItemToQueryTable(si.surfaceId, si.recId, false, false);
								
								SurfaceAppItem = si;
								SurfaceAppItemId = si.recId;
								ToggleRowEdit(si.recId, si, false, ri);
							}
						}
					}
					
					// Runs after either save path, whether or not it succeeded, provided the row's
					// parent is a Repeater.
					if (ri.Parent != null && ri.Parent.GetType() == typeof(Repeater)) KeepSelectedGridTab((Repeater)ri.Parent);
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	
	/// <summary>
	/// Leaves inline edit mode for the row without saving, redrawing it from the stored
	/// SurfaceAppItem; when that item is null, the row is left as it is.
	/// </summary>
	protected void lnkCancel_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				
				RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
				oSurfaceItem si = new oSurfaceItem();
				ArrayList fieldData = new ArrayList();
				
				if (SurfaceApp != null)
				{
					if (SurfaceApp != null && SurfaceAppItem != null)
					{
						si = SurfaceAppItem;
						ToggleRowEdit(si.recId, si, false, ri);
					}
				}
				
				if (ri.Parent.GetType() == typeof(Repeater)) KeepSelectedGridTab((Repeater)ri.Parent);
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false); }
	}
	#endregion

}
