using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.Resources;
using System.Linq.Expressions;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
  {

  #region " controls "

  protected System.Web.UI.WebControls.DropDownList ddSurfaceEntries;
  protected System.Web.UI.HtmlControls.HtmlInputText txbPageNumber;
  protected System.Web.UI.WebControls.Panel pnlSurfaceGrid;
  protected System.Web.UI.UpdatePanel upSurface;
  protected controls_module_userLink userLink;
  protected System.Web.UI.WebControls.Label lblBulkUpdateResult;
  protected System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
  protected System.Web.UI.WebControls.Panel pnlBulkUpdate;
  protected System.Web.UI.UpdatePanel upBulkUpdate;

  #endregion

  #region " Properties and Fields "

#if DUPLICATE_PIECE // built once: the fuller MainGridOptions and MainFieldTable stand in SubjectManagement_grid.NotesAndProperties.cs
  public oSurfaceGridOptions MainGridOptions
    {
    set;
    get;
    }

  public DataTable MainFieldTable
    {
    get;
    set;
    }

#endif
  #endregion

  #region " methods "

  protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
    try
      {
      if (pnlBulkUpdate.Controls.Count > 0)
        {
        bool lUpdated = false;
        bool rowFound = false;
        ArrayList safeSurfaceFieldList = null;
        foreach (Control c in this.pnlSurfaceGrid.Controls)
          {
          if (c.GetType() == typeof(Repeater))
            {
            foreach (RepeaterItem rpItem in ((Repeater)c).Items)
              {
              CheckBox chk = (CheckBox)rpItem.FindControl("chkBulkUpdate");
              if (chk != null && chk.Checked)
                {
                rowFound = true;
                LinkButton link = (LinkButton)rpItem.FindControl("lnkEdit");
                if (link != null)
                  {
                  int itemId = int.Parse(link.CommandArgument);
                  if (itemId > 0)
                    {
                    foreach (oSurfaceItem lItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false))
                      {
                      ///lItem should only ever loop through a single Type
                      if (safeSurfaceFieldList == null)
                        {
                        safeSurfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", lItem.surfaceId + ",1,1", "sequence", "pal_", false);
                        }
                      lUpdated = this.PerformBulkUpdate(lItem, safeSurfaceFieldList);
                      break;
                      }
                    }
                  }
                }
              if (rowFound && !lUpdated)
                {
                break;
                }
              }
            }
          }
        this.pnlBulkUpdateResult.Visible = true;
        if (!rowFound)
          {
          lblBulkUpdateResult.Text = "No items have been selected.";
          }
        else if (lUpdated)
          {
          ClearBulkUpdate(safeSurfaceFieldList);
          lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
          }
        else
          {
          lblBulkUpdateResult.Text = "Bulk update failed.";
          }
        upBulkUpdate.Update();

        ///Reload Grid and Grid Tools
        int page = 0;
        int.TryParse(txbPageNumber.Value, out page);
        int pageSize = int.Parse(this.ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(page, pageSize);
        BindSurfaceGridColumnFilters(true);
        this.TogglePanels("pnlSurfaceGrid");
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
      else
        {
        this.TogglePanels("pnlSurfaceGrid");
        pnlBulkUpdateResult.Visible = true;
        lblBulkUpdateResult.Text = "No fields to update.";
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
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
        RepeaterItem li = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {
          this.EditSurface(itemId, li);
          }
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
        RepeaterItem li = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {

          Session["userLinkItemId"] = itemId;
          ((IControlBase)this.FindControl("userLink")).ReloadControl();
          ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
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
        RepeaterItem li = (RepeaterItem)((LinkButton)sender).Parent;
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {

          Session["userLinkItemId"] = itemId;
          ((IControlBase)this.FindControl("userLink")).ReloadControl();
          ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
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
        LinkButton lButton = (LinkButton)sender;
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {
          foreach (oSurfaceItem lItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false))
            {
            this.SurfaceAppItem = lItem;
            this.SurfaceAppItemId = lItem.recId;
            this.ActiveTabPanel = string.Empty;
            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
            parcel.SurfaceApp = this.SurfaceApp;
            parcel.SurfaceAppItem = lItem;
            parcel.ParentSurfaceId = this.ParentSurfaceId;
            parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
            parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
            parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
            parcel.IsChildSurface = this.IsChildSurface;
            parcel.IsSubChildSurface = this.IsSubChildSurface;
            parcel.IsClone = this.IsClone;

            this.Session["SurfaceControlParcel"] = parcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
          }
        }
      this.upSurface.Update();
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  protected void lnkView_Click(object sender, EventArgs e)
    {
    try
      {
      if (sender.GetType() == typeof(LinkButton))
        {
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {
          foreach (oSurfaceItem lItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false))
            {
            this.SurfaceAppItem = lItem;
            this.SurfaceAppItemId = lItem.recId;
            this.ActiveTabPanel = string.Empty;
            this.SurfaceApp.isWizzard = false;
            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
            parcel.SurfaceApp = this.SurfaceApp;
            parcel.SurfaceAppItem = lItem;
            parcel.ParentSurfaceId = this.ParentSurfaceId;
            parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
            parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
            parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
            parcel.IsChildSurface = this.IsChildSurface;
            parcel.IsSubChildSurface = this.IsSubChildSurface;
            parcel.IsClone = this.IsClone;

            this.Session["SurfaceControlParcel"] = parcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
            }
          
          dynamic enquiryUC = this.FindControl("enquiryUC");
          if (enquiryUC != null)
            {
            oUser lUser = new oUser();
            if (utils.verifySession("user"))
              {
              lUser = (oUser)Session["user"];
              }
            string noteSurfaceFieldName = "";
            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + "," + (int)oSurfaceField.surfaceFieldType.TextBox + ",1", "", "pal_", false))
              {
              noteSurfaceFieldName = f.surfaceFieldName;
              break;
              }

            Session["noteSurfaceFieldName"] = noteSurfaceFieldName;
            Session["account"] = xDebtors.SetAccountItem(itemId, SurfaceApp.recId, lUser);
            Session["loadType"] = "Embedded";
            enquiryUC.ReloadControl();
            }

          }
        }
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  protected void lnkRemove_Click(object sender, EventArgs e)
    {
    try
      {
      if (sender.GetType() == typeof(LinkButton))
        {
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);

        //Check if there are references to it, if so delete them as well
        foreach (oSurfaceField parentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false))
          {
          foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", parentField.recId + "," + itemId.ToString(), "", "pal_", false))
            {
            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", data.surfaceItemId.ToString(), "", "pal_", false))
              {
              childItem.isDeleted = true;
              if (xData.UpdateTyped("recId", childItem.recId.ToString(), typeof(oSurfaceItem), childItem, "pal_", false))
                { ///Update Surface Builder Query Table on Item Removal
                xData.DeleteSurfaceItemFromQueryTable(childItem.surfaceId, childItem.recId, false);
                }
              }
            }
          }

        foreach (oSurfaceItem lItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false))
          {
          lItem.isDeleted = true;
          if (xData.UpdateTyped("recId", lItem.recId.ToString(), typeof(oSurfaceItem), lItem, "pal_", false))
            { ///Update Surface Builder Query Table on Item Removal
            xData.DeleteSurfaceItemFromQueryTable(lItem.surfaceId, lItem.recId, false);
            xData.DeletePublishedSurfaceItem(lItem.surfaceId, lItem.recId);
            int page = 0;
            int.TryParse(txbPageNumber.Value, out page);
            int pageSize = int.Parse(this.ddSurfaceEntries.SelectedValue);
            this.BindSurfaceGrid(page, pageSize);
            this.BindSurfaceGridColumnFilters(true);
            }
          }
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
        RepeaterItem li = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        int itemId = int.Parse(((LinkButton)sender).CommandArgument);
        if (itemId > 0)
          {
          this.CloneSurface(itemId);
          }
        }
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  protected void chkBulkUpdateAll_OnCheckedChanged(object sender, EventArgs e)
    {
    try
      {
      CheckBox bulkCheckBoxAll = (CheckBox)sender;
      if (bulkCheckBoxAll != null)
        {
        foreach (Control c in this.pnlSurfaceGrid.Controls)
          {
          if (c.GetType() == typeof(Repeater))
            {
            foreach (RepeaterItem rpItem in ((Repeater)c).Items)
              {
              CheckBox chk = (CheckBox)rpItem.FindControl("chkBulkUpdate");
              if (chk != null)
                {
                chk.Checked = bulkCheckBoxAll.Checked;
                }
              }
            }
          }
        }
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
    ScriptManager manager = ScriptManager.GetCurrent(this.Page);
    LinkButton lb = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
    if (lb != null)
      {
      lb.Click += new EventHandler(surfaceButton_Click);
      manager.RegisterPostBackControl(lb);
      }
    lb = e.Item.FindControl("ProfileHeader_SBFCandidateReport") as LinkButton;
    if (lb != null)
      {
      lb.Click += new EventHandler(surfaceButton_Click);
      manager.RegisterPostBackControl(lb);
      }
    }

  protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
    try
      {
      oUser lUser = handler.ReturnUser();
      ///Headers
      if (e.Item.ItemType == ListItemType.Header)
        {
        if (e.Item.FindControl("thUserLink") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = this.SurfaceApp.linkUser && lUser.userType == (int)pNums.UserType.Admin;
          }

        foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)oSurfaceField.surfaceFieldType.PassWord, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
          {
          if (e.Item.FindControl("th" + f.surfaceFieldName) != null)
            {
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("th" + f.surfaceFieldName)).Visible = (lUser.userType >= f.accessLevel && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                                                  (lUser.mimicUserType >= f.accessLevel && lUser.userType == (int)pNums.UserType.Mimic);
            }
          }

        if (e.Item.FindControl("thStatus") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thStatus")).Visible = this.MainGridOptions.showWizardStatus;
          }

        if (e.Item.FindControl("thEdit") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thEdit")).Visible = this.MainGridOptions.allowEdit && ((lUser.userType >= this.MainGridOptions.editAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                             (lUser.mimicUserType >= this.MainGridOptions.editAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("thView") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thView")).Visible = this.MainGridOptions.allowView && ((lUser.userType >= this.MainGridOptions.viewAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                             (lUser.mimicUserType >= this.MainGridOptions.viewAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("thRemove") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thRemove")).Visible = this.MainGridOptions.allowRemove && ((lUser.userType >= this.MainGridOptions.removeAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                               (lUser.mimicUserType >= this.MainGridOptions.removeAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("thClone") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("thClone")).Visible = this.MainGridOptions.allowClone && ((lUser.userType >= this.MainGridOptions.cloneAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                              (lUser.mimicUserType >= this.MainGridOptions.cloneAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }
        }

      ///Footers
      if (e.Item.ItemType == ListItemType.Footer)
        {
        if (e.Item.FindControl("tfUserLink") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = this.SurfaceApp.linkUser && lUser.userType == (int)pNums.UserType.Admin;
          }

        foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)oSurfaceField.surfaceFieldType.PassWord, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
          {
          if (e.Item.FindControl("tf" + f.surfaceFieldName) != null)
            {
            ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tf" + f.surfaceFieldName)).Visible = (lUser.userType >= f.accessLevel && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                                                  (lUser.mimicUserType >= f.accessLevel && lUser.userType == (int)pNums.UserType.Mimic);
            }
          }

        if (e.Item.FindControl("tfStatus") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = this.MainGridOptions.showWizardStatus;
          }

        if (e.Item.FindControl("tfEdit") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = this.MainGridOptions.allowEdit && ((lUser.userType >= this.MainGridOptions.editAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                             (lUser.mimicUserType >= this.MainGridOptions.editAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("tfView") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfView")).Visible = this.MainGridOptions.allowView && ((lUser.userType >= this.MainGridOptions.viewAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                             (lUser.mimicUserType >= this.MainGridOptions.viewAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("tfRemove") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = this.MainGridOptions.allowRemove && ((lUser.userType >= this.MainGridOptions.removeAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                               (lUser.mimicUserType >= this.MainGridOptions.removeAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }

        if (e.Item.FindControl("tfClone") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tfClone")).Visible = this.MainGridOptions.allowClone && ((lUser.userType >= this.MainGridOptions.cloneAccessType && lUser.userType != (int)pNums.UserType.Mimic) ||
                                                                                              (lUser.mimicUserType >= this.MainGridOptions.cloneAccessType && lUser.userType == (int)pNums.UserType.Mimic));
          }
        }

      ///Items
      if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

        if (this.SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
          {
          ((System.Web.UI.HtmlControls.HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = lUser.userType == (int)pNums.UserType.Admin;
          LinkButton linkUser = (LinkButton)e.Item.FindControl("lnkUserLink");
          int itemId = System.Convert.ToInt32(linkUser.CommandArgument.ToString());
          foreach (oSurfaceItem lItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false))
            {
            bool found = false;
            linkUser.Attributes.Remove("title");
            foreach (ovUserShared lUserItem in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", lItem.userLink.ToString(), "", "pal_", false))
              {
              found = true;
              linkUser.Attributes.Add("title", lUserItem.email);
              }

            if (!found)
              {
              linkUser.Attributes.Add("title", "no link found");
              linkUser.CssClass = "fa fa-users palette-remove";
              }
            }
          }

        LinkButton customButton = e.Item.FindControl("PatientInformation_PatientDetails_Dictated") as LinkButton;
        if (customButton != null)
          {
          DataRow LDataRow = xData.GetSurfaceQueryItemData(SurfaceApp.recId, Convert.ToInt32(customButton.CommandArgument.ToString()), false).Rows[0];
          customButton.Text = " ";
          customButton.AddCssClass("padding12");
          customButton.RemoveCssClass("btn-danger");
          if (LDataRow["PatientProfileHeader_Dictated"].ToString() == "1")
            {
            customButton.AddCssClass("btn-success");
            }
          else
            {
            customButton.AddCssClass("btn-danger");
            }
          }

        customButton = e.Item.FindControl("PatientInformation_PatientDetails_Sent") as LinkButton;
        if (customButton != null)
          {
          DataRow LDataRow = xData.GetSurfaceQueryItemData(SurfaceApp.recId, Convert.ToInt32(customButton.CommandArgument.ToString()), false).Rows[0];
          customButton.Text = " ";
          customButton.AddCssClass("padding12");
          customButton.RemoveCssClass("btn-danger");
          if (LDataRow["PatientProfileHeader_Sent"].ToString() == "1")
            {
            customButton.AddCssClass("btn-success");
            }
          else
            {
            customButton.AddCssClass("btn-danger");
            }
          }
        }
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

  protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
    try
      {
      if (sender.GetType() == typeof(LinkButton))
        {
        RepeaterItem li = (RepeaterItem)((LinkButton)sender).Parent.Parent;
        oSurfaceItem LItem = new oSurfaceItem();
        ArrayList itemFields = new ArrayList();
        if (this.SurfaceApp != null)
          {
          if (this.SurfaceAppGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid)
            {
            ////This is the main entry point for Grid->Form due to only one record being available at 
            ////the RepeaterItemEventArgs. All other Grid Edit Options populate the single Page->Form 
            ////entry point
            SaveSurfaceGrid((Repeater)li.Parent, SurfaceApp.recId, 0);
            }
          else
            {///// Single Edit...
            if (SurfaceAppItem != null)
              {
              LItem = SurfaceAppItem;
              SaveSurfaceRow(ref LItem, ref itemFields, li);
              if (xData.UpdateTyped("recId", LItem.recId.ToString(), typeof(oSurfaceItem), LItem, "pal_", false))
                {
                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), itemFields, "pal_", false);
                xData.SaveSurfaceItemToQueryTable(LItem.surfaceId, LItem.recId, true, false);
                this.SurfaceAppItem = LItem;
                this.SurfaceAppItemId = LItem.recId;
                ToggleRowEdit(LItem.recId, LItem, false, li);
                }
              }
            }
          ///Keep the selected grid tab after save
          if (li.Parent != null && li.Parent.GetType() == typeof(Repeater))
            {
            KeepSelectedGridTab((Repeater)li.Parent);
            }
          int page = 0;
          int.TryParse(txbPageNumber.Value, out page);
          int pageSize = int.Parse(this.ddSurfaceEntries.SelectedValue);
          this.BindSurfaceGrid(page, pageSize);
          this.BindSurfaceGridColumnFilters(true);
          }
        }
      }
    catch (Exception ex)
      {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
      }
    }

  #endregion
  }
