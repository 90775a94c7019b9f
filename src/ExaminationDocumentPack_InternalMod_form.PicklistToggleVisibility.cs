/*
 * When a picklist's selection changes, this shows or hides the toggle-view containers of the
 * fields that depend on it, and clears the values of any field it hides. It finds the surface
 * field record whose name matches the dropdown's ID, takes the "Visible" field-update action, and
 * queries fields on the current surface whose action source is that picklist. A dependent field's
 * container is shown only when the selected item's text is one of its semicolon-separated action
 * values. Otherwise the container is hidden and the field's input is reset according to its field
 * type, then upSurface is updated.
 */
#region references

using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion references

// form file for surface - ExaminationDocumentPack_InternalMod_form
public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Methods

    // Private Methods 

    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID);
        // Only the first matching record is used. If no field is named after the dropdown, nothing
        // is toggled and upSurface.Update is never reached.
        if (arrSurfaceFields != null && arrSurfaceFields.Count > 0)
        {
            oSurfaceField surfaceActionField = (oSurfaceField)arrSurfaceFields[0];
            string displayDivActionId = "";
            // If several "Visible" field-update actions exist, the last one enumerated wins; if
            // none exist, displayDivActionId stays empty and the query below matches by an empty action.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.ActionType.fieldUpdate) + ",Visible"))
                displayDivActionId = surfaceAction.recId.ToString();
            // The criteria values are comma-joined in the same order as the field list. For
            // example, surface 5, action 12 and source field 40 give "5,<fieldUpdate>,12,40".
            ArrayList toggledFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + ((int)pNums.ActionType.fieldUpdate).ToString() + "," + displayDivActionId + "," + surfaceActionField.recId);
            foreach (oSurfaceField surfaceField in toggledFields)
            {
                // A dependent field with no "divToggleView" container on the panel is skipped
                // entirely, so its value is not cleared either.
                Control c = pnlSurfaceForm.FindControl("divToggleView" + surfaceField.surfaceFieldName);
                if (c != null)
                {
                    string actionValuesString = "";
                    // Each value is wrapped in pipes so that only whole values match. For example,
                    // "A;B" becomes "|A||B|". Selecting "A" finds "|A|", but selecting "AB" finds
                    // nothing.
                    foreach (string value in surfaceField.actionValue.Split(';'))
                        actionValuesString = actionValuesString + "|" + value + "|";

                    // Non-breaking space entities are stripped from the item text, so
                    // "&nbsp;&nbsp;Sub" compares as "Sub". The match uses the item's Text, not its
                    // Value, and is case-sensitive. If nothing is selected, the container is
                    // hidden.
                    if ((ddl.SelectedItem != null && actionValuesString.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|")))
                    {
                        c.Visible = true;
                    }
                    else
                    {
                        c.Visible = false;
                        // A field type not listed below is hidden but its value is left as it is.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.textShort:
                            case pNums.FieldType.textLong:
                            case pNums.FieldType.textLongEditor:
                            case pNums.FieldType.textNumber:
                            case pNums.FieldType.readOnly:
                                ((TextBox)this.pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.pickList:
                                ((DropDownList)this.pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.checkBox:
                                ((CheckBox)this.pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.radioButton:
                                ((RadioButtonList)this.pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.listBox:
                                ((ListBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.dateTimePicker:
                                // Date/time fields are made of text boxes named with numeric
                                // suffixes starting at 1. Consecutive boxes are cleared until one
                                // is missing, with at most 50 tried. For example, "Start1" and
                                // "Start2" are cleared, and the loop stops at "Start3".
                                int tbNumber = 0;
                                bool moreForLoop = false;
                                do
                                {
                                    moreForLoop = false;
                                    tbNumber = tbNumber + 1;
                                    TextBox tb=(TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + tbNumber);
                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        moreForLoop = true;
                                    }
                                } while (moreForLoop && tbNumber < 50);
                                break;
                            case pNums.FieldType.multiSelectDropDown:
                                // In the alternate view the field is a CheckBoxList. Setting
                                // SelectedIndex to -1 clears every selected item.
                                if(surfaceField.alternateView)
                                {
                                    CheckBoxList cbl=(CheckBoxList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (cbl != null)
                                        cbl.SelectedIndex = -1;
                                }
                                else
                                {
                                    // In the other view the field is a panel. Only its direct
                                    // children whose exact type is CheckBox are unchecked, since
                                    // the GetType equality check excludes subclasses.
                                    Panel container=(Panel)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (container != null)
                                    {
                                        foreach (Control child in container.Controls)
                                        {
                                            if (child.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox cb = (CheckBox)child;
                                                cb.Checked = false;
                                                // A checkbox may be paired with a text box whose ID
                                                // is the checkbox ID plus "Text". That box is
                                                // emptied and disabled while its option is
                                                // unchecked.
                                                TextBox tbox = (TextBox)child.Parent.FindControl(cb.ID + "Text");
                                                if (tbox != null)
                                                {
                                                    tbox.Text="";
                                                    tbox.Enabled=false;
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
            // The update runs once, after every dependent field is processed, so all the
            // visibility and value changes are sent back together.
            upSurface.Update();
        }
    }

    #endregion Methods
}
