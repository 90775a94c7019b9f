/*
 * Shows or hides the form fields that a picklist controls, based on the item the picklist
 * currently has selected. It finds the picklist's surface field record, then every field on the
 * current surface whose visible-type toggle action takes this picklist as its source. Each such
 * field's wrapper div is shown if the selected text is one of the field's semicolon-separated
 * action values. Otherwise the div is hidden and its inputs are cleared in a way chosen by field
 * type. The surface update panel is refreshed at the end so the changes render.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.IO;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase {
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl) {
        #region SetToggleViewActionVisibilityPicklist - sets visibility of controls based on custom visibility action settings

        // Only the first field record matching the picklist's ID is used; if none exists, nothing
        // changes and the update panel is not refreshed.
        ArrayList surfaceFieldsCol = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID, "", "pal_", false);
        if (surfaceFieldsCol != null && surfaceFieldsCol.Count > 0) {
            oSurfaceField vOnField = (oSurfaceField)surfaceFieldsCol[0];

            string toggleViewActionID = "";
            // Each match overwrites the variable, so the last record found wins; with no match the
            // ID stays empty in the next query's criteria.
            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", 3 + ",Visible", "", "pal_", false)) { toggleViewActionID = action.recId.ToString(); }
            // Criteria names and values are parallel comma-joined lists, e.g. surface 12 and
            // picklist field 40 give "12,3,<action id>,40".
            foreach (oSurfaceField vColField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + 3 + "," + toggleViewActionID + "," + vOnField.recId, "", "pal_", false)) {

                // Controlled fields without a toggle wrapper div on the form are skipped entirely.
                Control vControlDiv = pnlSurfaceForm.FindControl("divToggleView" + vColField.surfaceFieldName);
                if (vControlDiv != null) {
                    string optionActionValue = "";
                    // Wrapping each value in pipes makes the match whole-value: "Yes;No" becomes
                    // "|Yes||No|", so a selection of "No" matches "|No|" but "N" does not.
                    foreach (string actionValueSplit in vColField.actionValue.Split(';')) { optionActionValue += "|" + actionValueSplit + "|"; }
                    // Non-breaking-space entities are stripped from the item text before
                    // comparing; with no selected item the field is hidden.
                    if (ddl.SelectedItem != null && optionActionValue.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|")) {
                        vControlDiv.Visible = true;
                    } else {
                        vControlDiv.Visible = false;                        
                        // The stored type id is cast to the field type enum; types not listed
                        // below are hidden but left uncleared.
                        switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), vColField.surfaceFieldTypeId))) {
                            case pNums.FieldType.Text:
                            case pNums.FieldType.TextArea:
                            case pNums.FieldType.File:
                            case pNums.FieldType.Label:
                            case pNums.FieldType.Date:
                                ((TextBox)pnlSurfaceForm.FindControl(vColField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Picklist:
                                ((DropDownList)pnlSurfaceForm.FindControl(vColField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(vColField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RadioList:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(vColField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.ListBox:
                                ((ListBox)pnlSurfaceForm.FindControl(vColField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Line:
                                // Line fields are numbered text boxes (name1, name2, ...);
                                // clearing stops at the first missing number or after 50 boxes.
                                bool multipleLinesComplete = false;
                                int multipleLinesCount = 0;
                                do {
                                    multipleLinesComplete = false;
                                    multipleLinesCount++;
                                    TextBox vLineTextBox = (TextBox)pnlSurfaceForm.FindControl(vColField.surfaceFieldName + multipleLinesCount);
                                    if (vLineTextBox != null) {
                                        vLineTextBox.Text = "";
                                        multipleLinesComplete = true;
                                    }
                                } while (multipleLinesComplete && multipleLinesCount < 50);
                                break;
                            case pNums.FieldType.ImageLibrary:
                                // The alternate view is a single CheckBoxList; the default view is
                                // a panel of individual checkboxes.
                                if (vColField.alternateView) {
                                    CheckBoxList vCBL = (CheckBoxList)pnlSurfaceForm.FindControl(vColField.surfaceFieldName);
                                    if (vCBL != null) { vCBL.SelectedIndex = -1; }
                                } else {
                                    Panel vP = (Panel)pnlSurfaceForm.FindControl(vColField.surfaceFieldName);
                                    if (vP != null) {
                                        foreach (Control vC in vP.Controls) {
                                            if (vC.GetType() == typeof(CheckBox)) {
                                                CheckBox vCB = (CheckBox)vC;
                                                vCB.Checked = false;
                                                // A checkbox's companion text box, with ID ending in
                                                // "Text", is emptied and disabled together with it.
                                                TextBox vCBText = (TextBox)vC.Parent.FindControl(vCB.ID + "Text");
                                                if (vCBText != null) { vCBText.Text = ""; vCBText.Enabled = false; }
                                            }
                                        }
                                    }
                                }
                                break;
                        }                        
                    }
                }

            }

            // Runs once after every controlled field is processed, so all visibility and value
            // changes go out in one partial update.
            upSurface.Update();
        }

        #endregion End of SetToggleViewActionVisibilityPicklist
    }

}
