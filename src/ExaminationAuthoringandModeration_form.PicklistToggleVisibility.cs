/*
 * Shows or hides form sections according to the text selected in a picklist, and clears the inputs
 * inside any section it hides. The method finds the surface field whose name matches the
 * dropdown's ID. It then finds the "Visible" action record of action type 3 and fetches every
 * field on this surface whose action points at that record and whose action source is the
 * picklist. Each target's "divToggleView" wrapper is shown when the selected text is one of its
 * trigger values; otherwise it is hidden and its control is reset according to its field type. The
 * update panel is refreshed afterwards so the partial postback renders the changes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : framework_business.ISurfaceBase
{
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        // Only the first field record whose surfaceFieldName equals the dropdown's ID is used;
        // with no match nothing happens, not even the panel update.
        var fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID) as ArrayList;
        if (fields != null && fields.Count > 0)
        {
            var surfaceField = (oSurfaceField)fields[0];
            var actionGroupNum = "";
            // If several action records match, the loop keeps the last one's recId; if none match,
            // actionGroupNum stays empty and is still placed in the next query's criteria.
            foreach (var action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", 3 + @",Visible").Cast<oSurfaceAction>())
                actionGroupNum = action.recId.ToString();
            // Criteria names and values are passed as parallel comma-joined lists, e.g. names
            // "surfaceId,actionType,action,actionSource" with values "12,3,7,40".
            foreach (var targetField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + @"," + 3 + @"," + actionGroupNum + @"," + surfaceField.recId).Cast<oSurfaceField>())
            {
                // Targets with no toggle wrapper on the panel are skipped entirely, so their
                // values are neither shown, hidden nor cleared.
                var actionDiv = pnlSurfaceForm.FindControl("divToggleView" + targetField.surfaceFieldName);
                if (actionDiv != null)
                {
                    var actionValList = "";
                    // Each trigger value is wrapped in pipes so matching is on whole values:
                    // "Yes;No" becomes "|Yes||No|", and the selection "Yes" is tested as "|Yes|",
                    // which a value like "Yes, partly" would not match.
                    foreach (var value in targetField.actionValue.Split(';'))
                        actionValList += (@"|" + value + @"|");
                    // Non-breaking-space entities are stripped from the selected text before
                    // comparing, so padded item text still matches; with no selected item the
                    // section is hidden.
                    if (ddl.SelectedItem != null && actionValList.Contains(@"|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + @"|"))
                        actionDiv.Visible = true;
                    else
                    {
                        actionDiv.Visible = false;
                        // The stored type id is cast to the field-type enum; types without a case
                        // are hidden but keep their values, and each cast below assumes the
                        // control exists with that type.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), targetField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.EmailField:
                            case pNums.FieldType.AlphaNumeric:
                            case pNums.FieldType.Alpha:
                            case pNums.FieldType.Numeric:
                                ((TextBox)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Picklist:
                                ((DropDownList)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RadioButtons:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.TextArea:
                                ((TextBox)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Grid:
                                // Grid cells are named by the field name plus a 1-based counter,
                                // e.g. Score1, Score2; clearing stops at the first missing cell or
                                // after the fiftieth.
                                var fieldGridCnt = 0;
                                while (true)
                                {
                                    var foundGridData = false;
                                    fieldGridCnt++;
                                    var tb = (TextBox)pnlSurfaceForm.FindControl(targetField.surfaceFieldName + fieldGridCnt);
                                    if (tb != null)
                                    {
                                        tb.Text = @"";
                                        foundGridData = true;
                                    }
                                    if (!foundGridData)
                                        break;
                                    if (fieldGridCnt >= 50)
                                        break;
                                }
                                break;
                            case pNums.FieldType.CheckList:
                                // The alternate view is a single CheckBoxList; otherwise the
                                // options are separate checkboxes in a panel, each possibly paired
                                // with an "<id>Text" textbox.
                                if (targetField.alternateView)
                                {
                                    var cbl = (CheckBoxList)pnlSurfaceForm.FindControl(targetField.surfaceFieldName);
                                    if (cbl != null)
                                        cbl.SelectedIndex = -1;
                                }
                                else
                                {
                                    var cblGroup = (Panel)pnlSurfaceForm.FindControl(targetField.surfaceFieldName);
                                    if (cblGroup != null)
                                    {
                                        foreach (Control c in cblGroup.Controls)
                                        {
                                            // The exact type comparison skips controls derived
                                            // from CheckBox.
                                            if (c.GetType() == typeof(CheckBox))
                                            {
                                                var cb = (CheckBox)c;
                                                cb.Checked = false;
                                                var tb = (TextBox)cb.Parent.FindControl(cb.ID + @"Text");
                                                if (tb != null)
                                                {
                                                    tb.Text = @"";
                                                    tb.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.ListBox:
                                ((ListBox)pnlSurfaceForm.FindControl(targetField.surfaceFieldName)).ClearSelection();
                                break;
                        }
                    }
                }
            }
            // Runs once after all targets are processed, even when none changed.
            upSurface.Update();
        }
    }
}
