/*
 * Shows or hides the form blocks that depend on a drop-down list, based on the item the user
 * picked, and clears the inputs inside any block it hides. It finds the surface field record for
 * the list by its control ID and looks up the action record for type 3 "Visible". It then loads
 * every field of the current surface whose action source is that list. Each field's
 * semicolon-separated action values are compared with the selected item's text to set the
 * visibility of its "divToggleView" container, and the update panel is refreshed at the end.
 */
using System;  using System.Data;  using System.Configuration;  using System.Collections;  using System.Web;  using System.Web.Security;  using System.Web.UI;  using System.Web.UI.WebControls;  using System.Web.UI.WebControls.WebParts;  using System.Web.UI.HtmlControls; using framework_business;
public partial class controls_surface_custom_ExaminationDocumentPack_form : framework_business.ISurfaceBase
{
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        // The list's control ID is used as the field name, so it must equal the stored
        // surfaceFieldName; only the first matching record is used.
        ArrayList aslSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID, "", "pal_", false);
        if (aslSurfaceField != null && aslSurfaceField.Count > 0)
        {
            oSurfaceField osfIntent = (oSurfaceField)aslSurfaceField[0];
            string sSurfaceActionId = "";
            // If several action records match, the loop keeps the last one's recId; if none match,
            // the empty string goes into the query below.
            foreach (oSurfaceAction osa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", 3 + ",Visible", "", "pal_", false))
            {
                sSurfaceActionId = osa.recId.ToString();
            }
            // Criteria pair a comma-separated name list with a comma-separated value list in the
            // same order: this surface, action type 3, the visible action, and the picklist
            // field's own recId as source.
            foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + 3 + "," + sSurfaceActionId + "," + osfIntent.recId, "", "pal_", false))
            {
                // Fields without a toggle container are skipped entirely, so their inputs are
                // neither shown, hidden nor cleared.
                Control control = pnlSurfaceForm.FindControl("divToggleView" + osf.surfaceFieldName);
                if (control != null)
                {
                    string sValues = "";
                    // Wrapping each value in pipes makes the Contains test below match whole
                    // values only: for "Yes;No", sValues is "|Yes||No|", so selecting "No" finds
                    // "|No|" but a selected "N" finds nothing.
                    foreach (string s in osf.actionValue.Split(";".ToCharArray()))
                    {
                        sValues += "|" + s + "|";
                    }
                    // Non-breaking space entities, with or without the semicolon, are stripped
                    // from the item text before comparing; with no selected item the block is
                    // hidden.
                    if (ddl.SelectedItem != null && sValues.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|"))
                    {
                        control.Visible = true;
                    }
                    else
                    {
                        // A hidden block also has its field value reset, chosen by the field's
                        // stored type id.
                        control.Visible = false;
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), osf.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.SmallText:
                            case pNums.FieldType.BigText:
                            case pNums.FieldType.BigNumber:
                            case pNums.FieldType.Double:
                            case pNums.FieldType.Email:
                                // These direct casts assume the control exists with the expected
                                // type; all text-like field types share one reset.
                                TextBox otb = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                otb.Text = "";
                                break;
                            case pNums.FieldType.PickList:
                                DropDownList odll = (DropDownList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                odll.ClearSelection();
                                break;
                            case pNums.FieldType.YesNo:
                                CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                chk.Checked = false;
                                break;
                            case pNums.FieldType.YesNoIndeterminate:
                                RadioButtonList rbl = (RadioButtonList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                rbl.ClearSelection();
                                break;
                            case pNums.FieldType.OptionsList:
                                ListBox olb = (ListBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                olb.ClearSelection();
                                break;
                            case pNums.FieldType.NumberedList:
                                bool bExists = false;
                                int iCount = 0;
                                // Numbered list inputs are named with the field name plus 1, 2, 3
                                // and so on; the loop clears them in order until one is missing,
                                // and stops after 50.
                                do
                                {
                                    bExists = false;
                                    iCount++;
                                    TextBox otb2 = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + iCount);
                                    if (otb2 != null)
                                    {
                                        otb2.Text = "";
                                        bExists = true;
                                    }
                                } while (bExists && iCount < 50);
                                break;
                            case pNums.FieldType.CheckBoxList:
                                // In the alternate view the field is one CheckBoxList; otherwise
                                // it is a panel of separate check boxes, each possibly paired with
                                // a text box named with the check box ID plus "Text".
                                if (osf.alternateView)
                                {
                                    CheckBoxList cbll = (CheckBoxList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                    if (cbll != null)
                                    {
                                        cbll.SelectedIndex = -1;
                                    }
                                }
                                else
                                {
                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                                    if (pnl != null)
                                    {
                                        foreach (Control c in pnl.Controls)
                                        {
                                            // Exact type comparison means only plain CheckBox
                                            // children are reset, not subclasses of CheckBox.
                                            if (c.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox cbl = (CheckBox)c;
                                                cbl.Checked = false;
                                                // The paired text box is searched for in the check
                                                // box's parent, not in the whole form.
                                                TextBox tbl = (TextBox)c.Parent.FindControl(cbl.ID + "Text");
                                                if (tbl != null)
                                                {
                                                    tbl.Text = "";
                                                    tbl.Enabled = false;
                                                }
                                            }
                                        }

                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Reached only when the picklist has a field record; the panel is refreshed once after
            // all dependent fields are processed.
            upSurface.Update();
        }
    }
}
