/*
 * Shows or hides toggle-view containers on a surface form according to the item picked in a
 * drop-down, and clears the inputs inside each container it hides. The method finds the surface
 * field record whose name equals the drop-down's ID and the Visible toggle action. It then loads
 * the current surface's fields whose toggle action uses that record as its source. Each field's
 * semicolon-separated action values are matched against the selected text. A hidden field's value
 * is reset in a way that depends on its field type, and the update panel is refreshed at the end.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Collections;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// Precondition: ddl.ID must equal a stored surfaceFieldName. If no record matches, nothing is
    /// toggled and upSurface is not updated.
    /// </summary>
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID);

        if (fields != null && fields.Count > 0)
        {
            // Only the first matching record is used. Its recId becomes the actionSource criterion
            // below.
            oSurfaceField osf = (oSurfaceField)fields[0];
            string filterAction = "";

            // If several Visible toggle actions match, filterAction keeps the recId of the last
            // one returned. If none match, filterAction stays empty and is still sent as the
            // action criterion.
            foreach (oSurfaceAction osa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.SurfaceAction.ToggleViewAction).ToString() + ",Visible"))
                filterAction = osa.recId.ToString();

            // The values are joined with commas and line up by position with the four comma-joined
            // column names. The first value is the current surface, the last is the source field's
            // recId.
            foreach (oSurfaceField osfactions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", base.SurfaceApp.recId + "," + ((int)pNums.SurfaceAction.ToggleViewAction).ToString() + "," + filterAction + "," + osf.recId))
            {
                // The wrapper is found by the "divToggleView" prefix plus the field name. A field
                // with no such wrapper is skipped and keeps its value.
                Control ctrlView = pnlSurfaceForm.FindControl("divToggleView" + osfactions.surfaceFieldName);

                if (ctrlView != null)
                {
                    string actionVal = "";

                    // Wrapping each entry in pipes makes Contains match whole entries only. For
                    // example, "Yes;Maybe" becomes "|Yes||Maybe|", so "Yes" matches but "Ye" does
                    // not.
                    foreach (string s in osfactions.actionValue.Split(';'))
                        actionVal += "|" + s + "|";

                    // "&nbsp;" and "&nbsp" are stripped from the selected text, so an indented
                    // item still matches its plain value. A null SelectedItem always hides the
                    // wrapper.
                    if (ddl.SelectedItem != null && actionVal.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|"))
                        ctrlView.Visible = true;
                    else
                    {
                        ctrlView.Visible = false;

                        // A field type id outside the listed cases only hides the wrapper and does
                        // not clear a value.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), osfactions.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.PlainText:
                            case pNums.FieldType.Integer:
                            case pNums.FieldType.Decimal:
                            case pNums.FieldType.Date:
                            case pNums.FieldType.HTMLText:
                                ((TextBox)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName)).Text = "";
                                break;

                            case pNums.FieldType.Combo:
                                ((DropDownList)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName)).ClearSelection();
                                break;

                            case pNums.FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName)).Checked = false;
                                break;

                            case pNums.FieldType.Radiobutton:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName)).ClearSelection();
                                break;

                            case pNums.FieldType.Options:
                                ((ListBox)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName)).ClearSelection();
                                break;

                            // Tag boxes are named with the field name plus a 1-based index, such
                            // as "Tags1" and "Tags2". The loop stops at the first index that has
                            // no box.
                            case pNums.FieldType.Tags:
                                bool bFound = false;
                                int i = 0;

                                // at most 50 tag boxes are cleared
                                do
                                {
                                    bFound = false;
                                    i++;

                                    TextBox txtTag = (TextBox)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName + i);

                                    if (txtTag != null)
                                    {
                                        txtTag.Text = "";
                                        bFound = true;
                                    }
                                } while (bFound && i < 50);

                                break;

                            case pNums.FieldType.Selector:

                                // A non-alternate selector is a panel of checkboxes, each of which
                                // may have a companion text box. The alternate view is a
                                // CheckBoxList.
                                if (osfactions.alternateView == false)
                                {

                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName);

                                    if (pnl != null)
                                    {
                                        foreach (Control cntrl in pnl.Controls)
                                        {
                                            // The exact type check skips CheckBox subclasses. Only
                                            // direct children of the panel are visited.
                                            if (cntrl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chk = (CheckBox)cntrl;
                                                chk.Checked = false;

                                                // The companion text box ID is the checkbox ID plus
                                                // "Text", looked up in the checkbox's parent. The
                                                // text box is emptied and disabled.
                                                TextBox txt = (TextBox)cntrl.Parent.FindControl(chk.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    CheckBoxList chkl = (CheckBoxList)pnlSurfaceForm.FindControl(osfactions.surfaceFieldName);

                                    if (chkl != null)
                                        chkl.SelectedIndex = -1;
                                }

                                break;
                        }
                    }
                }
            }

            // Refreshes the update panel so the visibility and value changes are rendered in the
            // partial postback.
            upSurface.Update();
        }
    }
}
