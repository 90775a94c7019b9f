/*
 * Given a picklist, shows or hides the form fields whose toggle rules name that picklist as their
 * source, and empties any field it hides. The method first finds the picklist's own field record
 * by its control ID. It then finds the record id of the Toggle action with action Visible. With
 * both ids and the current surface's recId, it selects the dependent field records. Each dependent
 * field is found in pnlSurfaceForm through a wrapper named "divToggleView" plus its field name,
 * and its input control by the bare field name.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : framework_business.ISurfaceBase
{
    #region Actions
    /// <summary>
    /// The ddl.ID must equal a surfaceFieldName in the field records; if no record matches, the
    /// method does nothing, not even the final upSurface.Update call.
    /// </summary>
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        //Iterate actions
        ArrayList alItems = xData.GetTypedByCriteriaSpecific("recId",
                                                                                 typeof(oSurfaceField), "surfaceFieldName",
                                                                                 ddl.ID, "", "pal_", false);
        if (alItems != null && alItems.Count > 0)
        {
            // Only the first matching record is used as the source; further records with the same
            // name are ignored.
            oSurfaceField _selectedField = (oSurfaceField)alItems[0];
            string _toAction = "";
            // If several Toggle/Visible actions come back, the loop leaves _toAction holding the
            // recId of the last one enumerated; if none come back it stays empty.
            foreach (oSurfaceAction toggleAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.SurfaceActionTypes.Toggle).ToString() + ",Visible", "", "pal_", false))
            {
                _toAction = toggleAction.recId.ToString();
            }

            // Four column names are paired by position with four comma-joined values: this
            // surface, the Toggle type, the action id found above and the source field's recId.
            IEnumerator fieldEnumerator = xData.GetTypedByCriteriaSpecific("recId",
                                                                                   typeof(
                                                                                       oSurfaceField),
                                                                                   "surfaceId,actionType,action,actionSource",
                                                                                   base.SurfaceApp.recId + "," +
                                                                                   ((int)pNums.SurfaceActionTypes.
                                                                                             Toggle).ToString() + "," +
                                                                                   _toAction + "," + _selectedField.recId,
                                                                                   "", "pal_",
                                                                                   false).GetEnumerator();
            while (fieldEnumerator.MoveNext())
            {
                oSurfaceField toggleField = (oSurfaceField)fieldEnumerator.Current;
                // A dependent field with no wrapper control in the form is skipped entirely, so it
                // is neither shown, hidden nor cleared.
                Control ctrl = pnlSurfaceForm.FindControl("divToggleView" + toggleField.surfaceFieldName);
                if (ctrl != null)
                {
                    // Each configured value is wrapped in pipes so matching is by whole value:
                    // actionValue "Yes;Maybe" becomes "|Yes||Maybe|", so a selected text of "Yes"
                    // matches while "Ye" does not, because "|Ye|" does not occur.
                    string formattedValues = "";
                    foreach (string s in toggleField.actionValue.Split(';'))
                        formattedValues += "|" + s + "|";

                    // The &nbsp; entities are removed from the item text so that padded dropdown
                    // entries still compare equal to the configured values. A dropdown with no
                    // selection always hides the field.
                    if (ddl.SelectedItem != null && formattedValues.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|"))
                        ctrl.Visible = true;
                    else
                    {
                        // Hiding also resets the field's input so a hidden field does not keep a
                        // value; field types not listed in the switch are hidden without being
                        // cleared.
                        ctrl.Visible = false;
                        //clear field
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), toggleField.surfaceFieldTypeId))
                        {
                            //string
                            case pNums.FieldType.VARCHAR:
                            // All string-like types clear the same way; here and in the picklist,
                            // checkbox, radio and multi-picklist branches the control is cast
                            // without a null check, so it must exist under the field name with
                            // exactly the expected type.
                            case pNums.FieldType.VARCHAR_40:
                            case pNums.FieldType.VARCHAR_15:
                            case pNums.FieldType.VARCHAR_5:
                            case pNums.FieldType.AUTO:
                                ((TextBox)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName)).Text = "";
                                break;

                            //picklist
                            case pNums.FieldType.PICKLIST:
                                ((DropDownList)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName)).ClearSelection();
                                break;

                            //checkbox
                            case pNums.FieldType.CHECKBOX:
                                ((CheckBox)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName)).Checked = false;
                                break;

                            //radiobuttons
                            case pNums.FieldType.RADIOS:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName)).ClearSelection();
                                break;

                            //textboxpicklist:
                            case pNums.FieldType.TEXTBOXARRAY:
                                // The array's text boxes carry a numeric suffix after the field
                                // name; each is emptied in turn until one is missing or fifty have
                                // been handled.
                                bool notNull = false;
                                int i = 0;
                                do
                                {
                                    notNull = false;
                                    // i is incremented before the lookup, so the first name tried
                                    // ends in 1, and the i < 50 test caps the scan at the box
                                    // ending in 50.
                                    i++;
                                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName + i);
                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        notNull = true;
                                    }
                                } while (notNull && i < 50);
                                break;

                            case pNums.FieldType.MULTIPICKLIST:
                                ((ListBox)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName)).ClearSelection();
                                break;

                            // A radio-column field has two layouts chosen by alternateView: a
                            // Panel of separate checkboxes, or a single CheckBoxList.
                            case pNums.FieldType.RADIOCOLS:
                                //uncheck checkboxes
                                if (!toggleField.alternateView)
                                {
                                    //default
                                    Panel ctrlRC = (Panel)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName);
                                    if (ctrlRC != null)
                                    {
                                        foreach (Control rc in ctrlRC.Controls)
                                        {
                                            // The exact-type comparison matches only plain
                                            // CheckBox children, not subclasses, and only direct
                                            // children of the panel are scanned.
                                            if (rc.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox cbRC = (CheckBox)rc;
                                                cbRC.Checked = false;
                                                // A checkbox may have a companion text box with the
                                                // same ID plus "Text", searched in the checkbox's
                                                // naming container; it is emptied and disabled along
                                                // with the unchecked box.
                                                TextBox tbRC = (TextBox)cbRC.Parent.FindControl(cbRC.ID + "Text");
                                                if (tbRC != null)
                                                {
                                                    tbRC.Text = "";
                                                    tbRC.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //alt view
                                    CheckBoxList cblRC = (CheckBoxList)pnlSurfaceForm.FindControl(toggleField.surfaceFieldName);
                                    // Setting SelectedIndex to -1 clears every selected item of
                                    // the list at once.
                                    if (cblRC != null)
                                        cblRC.SelectedIndex = -1;
                                }
                                break;
                        }
                    }
                }
            }

            // Runs once after all dependent fields are processed, so visibility changes and
            // cleared values are sent back together.
            upSurface.Update();
        }
    }
    #endregion
}
