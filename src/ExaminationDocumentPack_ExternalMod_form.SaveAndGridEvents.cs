/*
 * Handles postback events for a surface form and its grid. The compare dropdown loads a stored
 * item into a comparison view. The save buttons call PerformSave and then pick a redirect, client
 * script or form reset by button ID. Grid binding shows or hides header, footer and row cells by
 * access level. The row links save or leave one grid row, and a text box change fills calculated
 * target fields. State passed between requests lives in Session keys and ViewState["saveClicked"].
 * Most handlers log exceptions and call Response.Redirect with endResponse false, so code after a
 * redirect still runs.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Reflection;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
  protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
  {
    try
    {
      DropDownList compareDDL = (DropDownList)sender;
      // Reads the one character after the first underscore as the surface index, so only a single
      // digit 0 to 9 is taken; for ID "ddlCompare_2__Summary" this gives 2.
      int surfaceAppIndex = Convert.ToInt32(compareDDL.ID.Substring(compareDDL.ID.IndexOf('_') + 1, 1));
      string surfaceItemId = compareDDL.SelectedValue;
      string compareViewName = "";
      // Each removed "__" shortens the ID by 2, so a difference above 2 means at least two "__"
      // pairs; "ddlCompare_2__x__Summary" differs by 4 and yields view name "Summary", while
      // "ddlCompare_2__Summary" differs by 2 and leaves the name empty.
      if (compareDDL.ID.Length - compareDDL.ID.Replace("__", "").Length > 2) compareViewName = compareDDL.ID.Substring(compareDDL.ID.LastIndexOf("__") + 2);
      // Only the first item with the selected recId is shown, because of the break; if there is no
      // match, nothing changes.
      foreach (oSurfaceItem compSurfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId, ""))
      {
        PopulateSurfaceCompareView(compSurfaceItem, surfaceAppIndex, compareViewName);
        break;
      }
    }
    catch (Exception ex)
    {
      // capture exception and send to error page
      exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// The clicked button's ID picks the branch: btnSaveBack and btnSaveDraft leave the form,
  /// btnSaveAndNew starts a blank record, btnSaveNext moves to the next tab, and any other ID stays
  /// on the saved item.
  /// </summary>
  protected void btnSave_Click(object sender, EventArgs e)
  {
    try
    {
      // set save clicked flag to true in view state so newly added children can repopulate
      ViewState["saveClicked"] = true;

      Control btnSave = (Control)sender;

      // A sender that is not a Control throws at the cast above and reaches the catch instead.
      if (btnSave == null) return;

      // The second flag is true only for btnSaveDraft and the third only for btnSaveBack; when
      // PerformSave returns false, no follow-up action runs, and only the session cleanup and the
      // finally block execute.
      if(PerformSave(false, btnSave.ID == "btnSaveDraft", btnSave.ID == "btnSaveBack", false, "")) 
      {
        pnlResult.Visible = true;

        if (btnSave.ID == "btnSaveBack" || btnSave.ID == "btnSaveDraft")
        {
          // drop surface data saved in page session
          var savedSurfaceAppItemId = SurfaceAppItemId;
          SurfaceAppItem = null;
          SurfaceAppItemId = 0;
          SurfaceAppGridEditTypeId = 0;

          // A child surface returns to its parent: the parent item is loaded by
          // ParentSurfaceItemId, then its surface, and a parcel describing that parent is stored
          // for the next request.
          if (IsChildSurface)
          {
            foreach (oSurfaceItem surfaceAppItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), ""))
            {
              foreach (oSurface surfaceApp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceAppItem.surfaceId.ToString(), ""))
              {
                oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();

                controlParcel.SurfaceApp = surfaceApp;
                controlParcel.SurfaceAppItem = surfaceAppItem;

                // A sub-child's parent is itself a child, so the parcel shifts the ChildParent ids
                // up one level; otherwise the parent opens as a top-level surface with all parent
                // ids zero.
                if (IsSubChildSurface)
                {
                  controlParcel.ParentSurfaceId = ChildParentSurfaceId;
                  controlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                  controlParcel.ChildParentSurfaceId = 0;
                  controlParcel.ChildParentSurfaceItemId = 0;
                  controlParcel.IsChildSurface = true;
                  controlParcel.IsSubChildSurface = false;
                  controlParcel.IsClone = false;
                }
                else
                {
                  controlParcel.ParentSurfaceId = 0;
                  controlParcel.ParentSurfaceItemId = 0;
                  controlParcel.ChildParentSurfaceId = 0;
                  controlParcel.ChildParentSurfaceItemId = 0;
                  controlParcel.IsChildSurface = false;
                  controlParcel.IsSubChildSurface = false;
                  controlParcel.IsClone = false;
                }

                // The next request reads this parcel to rebuild the surface, and childAppName
                // carries the parent's name alongside it.
                Session["SurfaceControlParcel"] = controlParcel;

                Session["childAppName"] = surfaceApp.name;

                // The query string is dropped and mode=form is added; because the redirect does
                // not end the response, the breaks keep the loops to the first matching item and
                // surface.
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                break;
              }

              break;
            }
          }
          else
          {
            // handle save and run action
            if (utils.verifySession("SaveSurfaceActionRedirect"))
            {
              // Uses the id kept before the reset, since SurfaceAppItemId is already 0 here.
              Session["SaveSurfaceActionItemId"] = savedSurfaceAppItemId;
              Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
            }
            else
            {
              // A non-child surface reopens on the same page with a blank item and its current
              // parent context unchanged.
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

              Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
          }
        }
        else if (btnSave.ID == "btnSaveAndNew")
        {
          // The tab reset is registered only on postback; it and the forcePostBack script use
          // different keys, so both run.
          string newTabScript = "setCurrentTab(0,'fsurfaceTabs" + SurfaceApp.name + "')";
          if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickResetTrigger", newTabScript, true);

          ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceRefresh", "forcePostBack('" + this.pnlSurfaceForm.ClientID + "');", true);

          // handle save and run action
          if (utils.verifySession("SaveSurfaceActionRedirect"))
          {
            // SurfaceAppItemId is not reset on this branch, so it still holds the saved item's id.
            Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
          }
          else
          {
            // set save clicked flag to false for mimic of Detach action in user link
            this.ViewState["saveClicked"] = false;

            // Clears the form fields and the cached Entity before NewItem begins a fresh record on
            // the same page.
            ResetControls();
            Entity = null;
            NewItem();
          }
        }
        else if (btnSave.ID == "btnSaveNext")
        {
          // Saving here only advances the client-side tab; the form and item stay as they are.
          ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setNextTab", "ActivateNextTab();", true);
        }
        else
        {
          // handle save and run action
          if (utils.verifySession("SaveSurfaceActionRedirect"))
          {
            // A plain save redirects only when a save-and-run target is waiting in session;
            // otherwise a modal surface is shown again.
            Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
          }
          else if(SurfaceApp.isModal)
          {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
          }
        }
        // After any successful save on the sales canvas, a ReloadContacts command bubbles up to
        // the containing controls.
        if (handler.GetRoutedData("canvas-title") == "sales")
        {
          var args = new CommandEventArgs("ReloadContacts", "");
          RaiseBubbleEvent(null, args);
        }
      }

      // Runs after both a successful and a failed save (an exception skips it), so a pending
      // save-and-run redirect applies to one save attempt only.
      utils.disposeSession("SaveSurfaceActionRedirect");
    }
    catch (Exception ex)
    {
      // capture exception and send to error page
      exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
    }
    finally
    {
      // Runs on every exit, including the early return and after exceptions, so the true flag set
      // at the start lasts only while this handler runs.
      this.ViewState["saveClicked"] = false;
    }
  }

  /// <summary>
  /// Most cells use one access rule: visible when userType is at least the required level, except
  /// for Mimic users, whose mimicUserType is compared instead; for example, a required level of 2
  /// and a Mimic user with mimicUserType 3 gives 3 &gt;= 2, so the cell is visible.
  /// </summary>
  protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
  {
    try
    {
      oUser user = handler.ReturnUser();

      if (e.Item.ItemType == ListItemType.Header)
      {
        // The user link column appears only when the surface links users and the current user is
        // an Admin.
        if (e.Item.FindControl("thUserLink") != null) ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = (this.SurfaceApp.linkUser && user.userType == (int)pNums.UserType.Admin);

        // Each field with surfaceFieldTypeId 22 has a header cell named "th" plus the field name,
        // shown by that field's accessLevel.
        foreach (oSurfaceField surfaceField in from oSurfaceField boundField in MainFieldTable.Select("surfaceFieldTypeId=" + 22).AsEnumerable()
                                               select boundField)
        {
          if (e.Item.FindControl("th" + surfaceField.surfaceFieldName) != null) ((HtmlTableCell)e.Item.FindControl("th" + surfaceField.surfaceFieldName)).Visible = (user.userType >= surfaceField.accessLevel && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= surfaceField.accessLevel && user.userType == (int)pNums.UserType.Mimic);
        }

        if (e.Item.FindControl("thStatus") != null) ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = MainGridOptions.showWizardStatus;
        // Edit, view, remove and clone columns each need their grid option turned on and the
        // access rule to pass against that action's own access type.
        if (e.Item.FindControl("thEdit") != null) ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = MainGridOptions.allowEdit && ((user.userType >= MainGridOptions.editAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("thView") != null) ((HtmlTableCell)e.Item.FindControl("thView")).Visible = MainGridOptions.allowView && ((user.userType >= MainGridOptions.viewAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("thRemove") != null) ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = MainGridOptions.allowRemove && ((user.userType >= MainGridOptions.removeAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("thClone") != null) ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = MainGridOptions.allowClone && ((user.userType >= MainGridOptions.cloneAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == (int)pNums.UserType.Mimic));
      }

      // The footer repeats the header rules with the "tf" prefix; the two must change together, or
      // column counts in header and footer will differ.
      if (e.Item.ItemType == ListItemType.Footer)
      {
        if (e.Item.FindControl("tfUserLink") != null) ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = (this.SurfaceApp.linkUser && user.userType == (int)pNums.UserType.Admin);

        foreach (oSurfaceField surfaceField in from oSurfaceField boundField in MainFieldTable.Select("surfaceFieldTypeId=" + 22).AsEnumerable()
                                               select boundField)
        {
          if (e.Item.FindControl("tf" + surfaceField.surfaceFieldName) != null) ((HtmlTableCell)e.Item.FindControl("tf" + surfaceField.surfaceFieldName)).Visible = (user.userType >= surfaceField.accessLevel && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= surfaceField.accessLevel && user.userType == (int)pNums.UserType.Mimic);
        }

        if (e.Item.FindControl("tfStatus") != null) ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = MainGridOptions.showWizardStatus;
        if (e.Item.FindControl("tfEdit") != null) ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = MainGridOptions.allowEdit && ((user.userType >= MainGridOptions.editAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("tfView") != null) ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = MainGridOptions.allowView && ((user.userType >= MainGridOptions.viewAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("tfRemove") != null) ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = MainGridOptions.allowRemove && ((user.userType >= MainGridOptions.removeAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == (int)pNums.UserType.Mimic));
        if (e.Item.FindControl("tfClone") != null) ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = MainGridOptions.allowClone && ((user.userType >= MainGridOptions.cloneAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == (int)pNums.UserType.Mimic));
      }

      // For data rows, only the user link cell is handled here.
      if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
      {
        if (this.SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
        {
          ((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = (user.userType == (int)pNums.UserType.Admin);
          // CommandArgument holds the row item's recId; a non-numeric value throws in
          // Convert.ToInt32 and goes to the error page.
          LinkButton linkButton = (LinkButton)e.Item.FindControl("lnkUserLink");

          int appItemId = Convert.ToInt32(linkButton.CommandArgument);

          foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", appItemId.ToString(), ""))
          {
            bool linkFound = false;
            // The title is cleared first so a rebind does not keep an old value; each matching
            // user record then sets it to that user's email.
            linkButton.Attributes.Remove("title");

            foreach (ovUserShared usrLink in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", surfaceItem.userLink.ToString(), ""))
            {
              linkFound = true;

              linkButton.Attributes.Add("title", usrLink.email);
            }

            // When no user record matches the item's userLink, the link shows a "no link found"
            // tooltip and switches to a different CSS class.
            if (!linkFound)
            {
              linkButton.Attributes.Add("title", "no link found");
              linkButton.CssClass = "fa fa-users palette-remove";
            }
          }
        }
      }
    }
    catch (Exception ex)
    {
      // capture exception and send to error page
      exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// ItemCreated also runs when items are rebuilt on postback, so the Click handler is wired on
  /// every request; registering the link as a postback control makes it cause a full postback
  /// rather than a partial update.
  /// </summary>
  protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
  {
    ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
    LinkButton lbApplicantInformation_ApplicantInformation_SBFCandidateReport = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
		if (lbApplicantInformation_ApplicantInformation_SBFCandidateReport != null) {
      lbApplicantInformation_ApplicantInformation_SBFCandidateReport.Click += new EventHandler(surfaceButton_Click);
			scriptManager.RegisterPostBackControl(lbApplicantInformation_ApplicantInformation_SBFCandidateReport);
    }
  }
  
  protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
  {
  }

  /// <summary>
  /// Needs the link's Parent.Parent to be the RepeaterItem, or the cast throws. In grid-edit mode
  /// every row is saved through SaveSurfaceGrid; otherwise only the item held in SurfaceAppItem is
  /// written from this row.
  /// </summary>
  protected void lnkSaveRow_Click(object sender, EventArgs e)
  {
    try
    {
      // An exact type check, so types derived from LinkButton are ignored.
      if (sender.GetType() == typeof(LinkButton))
      {
        RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        oSurfaceItem surfaceAppItem = new oSurfaceItem();
        ArrayList updColl = new ArrayList();

        if (SurfaceApp != null)
        {
          // save multiple rows from grid
          if (SurfaceAppGridEditTypeId == (int)pNums.SurfaceGridEditType.gridEdit)
          {
            SaveSurfaceGrid((Repeater)ri.Parent, SurfaceApp.recId, false, 0);
          }
          else
          {
            if (SurfaceApp != null && SurfaceAppItem != null)
            {
              surfaceAppItem = SurfaceAppItem;
              // SaveSurfaceRow fills the item and the field-data collection by ref from this row's
              // controls.
              SaveSurfaceRow(ref surfaceAppItem, ref updColl, ri);

              // Field data and the query table are written only after the item update succeeds; on
              // failure, page state is left as it was and the row stays editable.
              if (xData.UpdateTyped("recId", surfaceAppItem.recId.ToString(), typeof(oSurfaceItem), surfaceAppItem, ""))
              {
                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updColl, "");

                // save searchable extract of surface inteo query table
                xData.SaveSurfaceItemToQueryTable(surfaceAppItem.surfaceId, surfaceAppItem.recId, false, false);

                // Page state is updated so later requests work with the saved item.
                SurfaceAppItem = surfaceAppItem;
                SurfaceAppItemId = surfaceAppItem.recId;

                // toggle row edit disablement
                ToggleRowEdit(surfaceAppItem.recId, surfaceAppItem, false, ri);
              }
            }
          }

          // return to gridTab selection on last save
          if (ri.Parent != null && ri.Parent.GetType() == typeof(Repeater)) KeepSelectedGridTab((Repeater)ri.Parent);
        }
      }
    }
    catch (Exception ex)
    {
      // capture exception and send to error page
      exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false); ;
    }
  }

  /// <summary>
  /// Writes nothing: it calls ToggleRowEdit the same way a successful single-row save does, then
  /// restores the selected grid tab.
  /// </summary>
  protected void lnkCancel_Click(object sender, EventArgs e)
  {
    try
    {
      if (sender.GetType() == typeof(LinkButton))
      {
        // Like save, the cancel link sits one container below the repeater item.
        RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        oSurfaceItem surfaceAppItem = new oSurfaceItem();
        ArrayList updColl = new ArrayList();

        if (SurfaceApp != null)
        {
          if (SurfaceApp != null && SurfaceAppItem != null)
          {
            surfaceAppItem = SurfaceAppItem;

            // toggle row edit disablement
            ToggleRowEdit(surfaceAppItem.recId, surfaceAppItem, false, ri);
          }
        }

        // return to gridTab selection on last save
        if (ri.Parent.GetType() == typeof(Repeater)) KeepSelectedGridTab((Repeater)ri.Parent);
      }
    }
    catch (Exception ex)
    {
      // capture exception and send to error page
      exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false); ;
    }
  }

  /// <summary>
  /// The sender's ID must equal a surfaceFieldName. Every field whose actionSource is that field's
  /// recId is a target, and each target gets a value computed by its own action.
  /// </summary>
  protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
  {
    TextBox txtSender = (TextBox)sender;

    foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", txtSender.ID, ""))
    {
      foreach (oSurfaceField surfaceFieldAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionSource", surfaceField.recId.ToString(), ""))
      {
        String surfaceFieldTarget = surfaceFieldAction.surfaceFieldName;
        // The target's action id names an oSurfaceAction row whose action string picks the
        // calculation.
        int actionId = surfaceFieldAction.action;

        String actionIdString = actionId.ToString();
        String calcResult = String.Empty;

        // calculate source for TextBox control on form
        foreach (oSurfaceAction surfaceFieldActionSource in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionIdString, ""))
        {
          // An action string other than VAT, Age or Gender leaves calcResult empty, which clears
          // the target.
          switch(surfaceFieldActionSource.action)
          {
            case "VAT":
              oSetup setup = handler.ReturnSetup(false);

              // When the setup is not VAT-registered, the result stays empty and the target is
              // cleared.
              if (!setup.vatRegistered) break; 

              // Non-numeric text leaves the result empty.
              Decimal calcVatDecimal;
              if (Decimal.TryParse(txtSender.Text, out calcVatDecimal))
                calcResult = utils.CalculateVAT(setup.vatRate, calcVatDecimal, false).ToString("N2");
              break;
            case "Age":
              // Date fields are parsed as DateTime first, and an unparsable date leaves the result
              // empty; other field types pass their raw text to CalculateAge's second argument.
              if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
              {
                DateTime calcDob;
                if (DateTime.TryParse(txtSender.Text, out calcDob))
                  calcResult = utils.CalculateAge(calcDob, null).ToString();
              }
              else
              {
                calcResult = utils.CalculateAge(null, txtSender.Text).ToString();
              }
              break;
            case "Gender":
              // The entered text goes straight to formatGenderFromID, and its result is converted
              // to a string.
              calcResult = utils.formatGenderFromID(txtSender.Text).ToString();
              break;
          }
        }

        // A text box whose ID equals the target field name must exist under this control, because
        // FindControl returns null otherwise and setting Text would then throw.
        TextBox txtTarget = (TextBox)this.FindControl(surfaceFieldTarget);
        txtTarget.Text = calcResult;
      }
    }
  }
}
