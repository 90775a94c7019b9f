using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Members of the external moderation form that the class calls and no piece of it holds: the save
/// behind the criterion progress saves (saver, navigateChange, formIsValid), the add and edit of the
/// criteria's child rows (excgrdAddNew..., excgrdEdit...), the child row edit and the attachment and
/// note lists of the item's fields.
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    #region Custom event save

    /// <summary>
    /// The parameter a custom event's button registers on saver: "True" for the button that fired.
    /// </summary>
    private const string saveParameter = "@save<bool>";

    /// <summary>
    /// The fields a custom event hands to the save that follows it (see the progress save handlers):
    /// each under the name of its control, with the parameters it is saved with.
    /// </summary>
    private readonly surfaceSaver saver = new surfaceSaver();

    /// <summary>
    /// The fields registered for the next save: field(name, parameter, value) registers one,
    /// clearFields() forgets them all, Named(parameter, value) finds the field that carries it.
    /// </summary>
    private sealed class surfaceSaver
    {
        private readonly List<KeyValuePair<string, KeyValuePair<string, string>>> fields = new List<KeyValuePair<string, KeyValuePair<string, string>>>();

        public void field(string fieldName, string parameter, string value)
        {
            fields.Add(new KeyValuePair<string, KeyValuePair<string, string>>(fieldName, new KeyValuePair<string, string>(parameter, value)));
        }

        public void clearFields()
        {
            fields.Clear();
        }

        /// <summary>
        /// The name of the last field registered with the parameter set to the value; empty when none.
        /// </summary>
        public string Named(string parameter, string value)
        {
            for (int i = fields.Count - 1; i >= 0; i--)
                if (fields[i].Value.Key == parameter && string.Equals(fields[i].Value.Value, value, StringComparison.OrdinalIgnoreCase))
                    return fields[i].Key;
            return string.Empty;
        }
    }

    /// <summary>
    /// The button of the custom event being saved (the saver field whose "@save&lt;bool&gt;" is True).
    /// </summary>
    private string SavingField
    {
        get { return saver.Named(saveParameter, "True"); }
    }

    /// <summary>
    /// True when the custom event being saved is the moderation's full save (the SaveModeration
    /// button) rather than a criterion's progress save.
    /// </summary>
    private bool IsFullSave
    {
        get { return SavingField.EndsWith("SaveModeration"); }
    }

    /// <summary>
    /// Prepares the move a custom event's save makes: the tab of the button that fired (the first
    /// part of its name) stays the active tab when keepTab, and with validate the form's validators
    /// run: those of the button's part (&lt;Tab&gt;_&lt;Group&gt;) for a progress save, all of them for
    /// the full save. Returns true when the form may be saved.
    /// </summary>
    private bool navigateChange(bool validate, bool keepTab)
    {
        string fieldName = SavingField;

        if (keepTab && fieldName.IndexOf('_') > 0)
            ActiveTabPanel = fieldName.Substring(0, fieldName.IndexOf('_'));

        if (!validate)
            return true;

        if (IsFullSave || fieldName.LastIndexOf('_') <= 0)
            Page.Validate();
        else
            Page.Validate(fieldName.Substring(0, fieldName.LastIndexOf('_')));

        return Page.IsValid;
    }

    /// <summary>
    /// Saves the form when it is valid, as the button's own surface button does: a progress save
    /// stores the item and the child data of the button's part, the full save all of it; the result
    /// is shown (pnlResult). An invalid form is not saved and says so.
    /// </summary>
    private void formIsValid(bool isValid)
    {
        string fieldName = SavingField;
        pnlResult.Visible = true;

        if (!isValid)
        {
            lblResult.Text = "Please complete the required fields before saving.";
            return;
        }

        try
        {
            // a postback after a save keeps what the user saved (PopulateSurfaceFormCustom skips)
            ViewState["saveClicked"] = true;

            string groupName = IsFullSave || fieldName.LastIndexOf('_') <= 0 ? string.Empty : fieldName.Substring(0, fieldName.LastIndexOf('_'));
            if (!PerformSave(false, false, false, true, groupName))
                lblResult.Text = "your item was not saved.";
        }
        finally
        {
            ViewState["saveClicked"] = false;
        }
    }

    #endregion

    #region Criterion child rows

    /// <summary>
    /// Opens the criterion feedback modal for a new row (itemId 0) or for the row the edit link
    /// carries (its CommandArgument, passed on as the event's CommandEventArgs) of the child grid
    /// field fieldName: the grid's child surface is the field's relationalSurface.
    /// </summary>
    private void OpenCriterionRow(string fieldName, EventArgs e, bool isNew)
    {
        int itemId = 0;
        if (!isNew && e is CommandEventArgs)
            int.TryParse(Convert.ToString(((CommandEventArgs)e).CommandArgument), out itemId);

        foreach (DataRow field in MainFieldTable.AsEnumerable().Where(f => f.Field<string>("surfaceFieldName") == fieldName))
        {
            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field["relationalSurface"].ToString(), "", "pal_", false))
            {
                OpenCriterion(childSurface.recId, SurfaceAppItemId, itemId);
                return;
            }
        }
    }

    /// <summary>
    /// Wires the edit link of each row of a criterion's child grid (lnkEditChild) to the grid's edit
    /// handler: the repeater's ID ends with the grid field's name.
    /// </summary>
    protected void rptCriterionRows_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        LinkButton lnkEditChild = e.Item.FindControl("lnkEditChild") as LinkButton;
        if (lnkEditChild == null)
            return;

        string repeaterId = ((Control)sender).ID;
        foreach (KeyValuePair<string, CommandEventHandler> edit in CriterionRowEdits)
            if (repeaterId.EndsWith(edit.Key))
            {
                lnkEditChild.Command += edit.Value;
                break;
            }
    }

    /// <summary>
    /// The edit handler of each criterion child grid field.
    /// </summary>
    private Dictionary<string, CommandEventHandler> CriterionRowEdits
    {
        get
        {
            return new Dictionary<string, CommandEventHandler>
            {
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback", grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback", grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback", grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback", grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click },
                { "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback", grdEditExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click }
            };
        }
    }

    /// <summary>
    /// The cells of a criterion child grid's row: every column of the child surface's row except its
    /// item id, parent link and sort column.
    /// </summary>
    protected string CriterionRowCells(object dataItem)
    {
        StringBuilder cells = new StringBuilder();
        DataRowView row = dataItem as DataRowView;
        if (row == null)
            return string.Empty;

        foreach (DataColumn column in row.Row.Table.Columns)
        {
            string name = column.ColumnName.ToLower();
            if (name == "itemid" || name == "parentsurfaceitemid" || name == "sortcol")
                continue;
            cells.Append("<td>").Append(HttpUtility.HtmlEncode(Convert.ToString(row[column.ColumnName]))).Append("</td>");
        }
        return cells.ToString();
    }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback", e, false); }

    private void excgrdAddNewExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback", e, true); }

    private void excgrdEditExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click(object sender, EventArgs e)
    { OpenCriterionRow("ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback", e, false); }

    #endregion

    #region Child edit, attachments and notes

    /// <summary>
    /// Opens a child grid's row item the way its own surface's grid options say: a form (1) loads the
    /// child surface's form into the child placeholder (PersistChildEdit), a row (2) switches that row
    /// and a whole grid (3) switches the grid. editMode false fills the row without entering edit mode.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool editMode = true)
    {
        try
        {
            foreach (oSurfaceItem _childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions _gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), _gridOptions.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.Form:
                            PersistChildEdit(itemId);
                            break;

                        case pNums.SurfaceGridEditType.Row:
                            if (rptItem != null)
                                ToggleRowEdit(itemId, _childItem, editMode, rptItem);
                            break;

                        case pNums.SurfaceGridEditType.Grid:
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(editMode, (Repeater)rptItem.Parent, itemId, _childItem.surfaceId);
                            break;
                    }

                    // only the first grid options record of the child surface counts
                    break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the item's attachments in the display of each attachment field of the surface
    /// (&lt;field&gt;fAttachments on the form, &lt;field&gt;vAttachments in view mode).
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView)
    {
        try
        {
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Attachment + ",1", "sequence", "pal_", false))
            {
                HtmlGenericControl _display = pnlSurfaceForm.FindControl(_field.surfaceFieldName + (isView ? "vAttachments" : "fAttachments")) as HtmlGenericControl;
                if (_display != null)
                    BindAttachments(itemId, _display, _field.surfaceFieldName);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the item's notes in the display of each notes field of the surface (&lt;field&gt;fNotes on
    /// the form, &lt;field&gt;vNotes in view mode).
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView)
    {
        try
        {
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "sequence", "pal_", false))
            {
                HtmlGenericControl _display = pnlSurfaceForm.FindControl(_field.surfaceFieldName + (isView ? "vNotes" : "fNotes")) as HtmlGenericControl;
                if (_display != null)
                    BindNotes(itemId, _display);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the links to the item's files of one attachment field (pal_attachment moduleId 10) into
    /// parentControl.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            parentControl.InnerHtml = "";

            StringBuilder sb = new StringBuilder();
            foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName,isActive", "10," + itemId.ToString() + "," + fieldName + ",1", "dateSaved", "pal_", false))
            {
                string folder = attachment.typeId == 2 ? "/file/" : "/image/";
                string sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + folder + attachment.fileName;
                sb.AppendLine("<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(attachment.display) + "</a>");
            }

            if (sb.Length > 0)
                parentControl.InnerHtml = "<div class=\"list-group\">" + sb.ToString() + "</div>";
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the item's notes (pal_note moduleId 10, typeId 1), newest first, into parentControl: the
    /// title, the note's custom value and its caption.
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {
        try
        {
            parentControl.InnerHtml = "";

            oNote[] notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", 10 + "," + itemId.ToString() + "," + 1, "", "pal_", false)
                .OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();
            if (notes.Length == 0)
                return;

            StringBuilder sb = new StringBuilder();
            foreach (oNote note in notes)
            {
                sb.AppendLine("<div class=\"panel panel-success\" id=\"divfNote" + note.recId + "\">");
                sb.AppendLine("<div class=\"panel-heading\">" + HttpUtility.HtmlEncode(note.title) + " (" + utils.fixDate(note.dateSaved) + ")</div>");
                sb.AppendLine("<div class=\"panel-body\">");
                if (!string.IsNullOrEmpty(note.customValue))
                    sb.AppendLine("<b>" + HttpUtility.HtmlEncode(note.customValue) + "</b><br>");
                sb.AppendLine(note.caption);
                sb.AppendLine("</div></div>");
            }
            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Notes:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
