using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The notes of a surface item (pal_note, moduleId 10, entityId = the item's recId, typeId 1): lists
/// them newest first and adds one. Embedded once on a surface (the field named notes) it shows every
/// note of the item the surface shows (its SurfaceAppItemId); as the control of a "Surface Notes"
/// module field the surface reloads it with the field's data (ReloadControl) and it shows the notes
/// of that field only (fieldName = the field's surfaceFieldName).
/// </summary>
public partial class controls_module_surfacenotes : UserControl
{
    /// <summary>
    /// The module of a surface item's notes, as the surfaces write them.
    /// </summary>
    private const int surfaceModuleId = 10;

    /// <summary>
    /// The module of the files attached to a note (entityId = the note's recId).
    /// </summary>
    private const int noteModuleId = 17;

    protected Panel pnlSurfaceNotes;
    protected Panel pnlAddNote;
    protected TextBox txtNote;
    protected Button btnAddNote;
    protected Label lblNoteResult;
    protected Repeater rptNotes;
    protected Label lblNoNotes;

    #region Properties

    /// <summary>
    /// Set by the surface from the field's isControlled flag before ReloadControl: a confidential
    /// field lists only the notes the signed-in user wrote (administrators see all).
    /// </summary>
    public bool Confidential
    {
        get { return ViewState["Confidential"] != null && (bool)ViewState["Confidential"]; }
        set { ViewState["Confidential"] = value; }
    }

    /// <summary>
    /// The item whose notes are shown: the one ReloadControl was given, else the one the
    /// enclosing surface shows.
    /// </summary>
    private int EntityId
    {
        get
        {
            int entityId = ViewState["EntityId"] == null ? 0 : (int)ViewState["EntityId"];
            if (entityId > 0)
                return entityId;

            ISurfaceBase surface = EnclosingSurface();
            if (surface == null)
                return 0;
            if (surface.SurfaceAppItemId > 0)
                return surface.SurfaceAppItemId;
            return surface.SurfaceAppItem == null ? 0 : surface.SurfaceAppItem.recId;
        }
        set { ViewState["EntityId"] = value; }
    }

    /// <summary>
    /// The field whose notes are shown and added (empty: every note of the item).
    /// </summary>
    private string FieldName
    {
        get { return (string)ViewState["FieldName"] ?? string.Empty; }
        set { ViewState["FieldName"] = value; }
    }

    /// <summary>
    /// True when the notes are only shown (a view), not added to.
    /// </summary>
    private bool IsView
    {
        get { return ViewState["IsView"] != null && (bool)ViewState["IsView"]; }
        set { ViewState["IsView"] = value; }
    }

    #endregion

    #region Methods called by the surfaces

    /// <summary>
    /// Shows the notes of the field and item of fieldData (a form: notes can be added).
    /// alternateView is accepted as the surfaces pass it for every module field; the notes look the
    /// same in both views.
    /// </summary>
    public void ReloadControl(oSurfaceFieldData fieldData, bool alternateView)
    {
        ReloadControl(fieldData, alternateView, false);
    }

    /// <summary>
    /// Shows the notes of the field and item of fieldData; isView shows them read-only (a view).
    /// </summary>
    public void ReloadControl(oSurfaceFieldData fieldData, bool alternateView, bool isView)
    {
        EntityId = fieldData.surfaceItemId;
        IsView = isView;

        string fieldName = fieldData.surfaceFieldName ?? string.Empty;
        if (fieldName == string.Empty && fieldData.surfaceFieldID > 0)
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", fieldData.surfaceFieldID.ToString(), "", "pal_", false))
                fieldName = field.surfaceFieldName;
        FieldName = fieldName;

        lblNoteResult.Text = string.Empty;
    }

    /// <summary>
    /// Called by the surface's save with the field's data row: a note typed but not yet added is
    /// saved for the row's item (once the item has a recId). The row itself is left as it is.
    /// </summary>
    public void SaveControlData(ref oSurfaceFieldData fieldData)
    {
        if (txtNote.Text.Trim() == string.Empty || fieldData.surfaceItemId <= 0)
            return;

        EntityId = fieldData.surfaceItemId;
        SaveNote(fieldData.surfaceItemId);
    }

    #endregion

    #region Events

    protected void btnAddNote_Click(object sender, EventArgs e)
    {
        try
        {
            if (txtNote.Text.Trim() == string.Empty)
            {
                lblNoteResult.Text = "Type a note first.";
                return;
            }

            int entityId = EntityId;
            if (entityId <= 0)
            {
                lblNoteResult.Text = "Save the item before adding notes.";
                return;
            }

            if (SaveNote(entityId))
                lblNoteResult.Text = "Note added.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfacenotes:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        BindNotes();
    }

    #endregion

    #region Notes

    /// <summary>
    /// Saves the typed note for the item as the signed-in user and empties the box; false when
    /// nobody is signed in.
    /// </summary>
    private bool SaveNote(int entityId)
    {
        oUser user = handler.ReturnUser();
        if (user.recId == 0)
        {
            lblNoteResult.Text = "No user login detected. The note was not saved.";
            return false;
        }

        oNote note = new oNote();
        note.moduleId = surfaceModuleId;
        note.entityId = entityId;
        note.typeId = (int)pNums.NoteType.Note;
        note.fieldName = FieldName;
        note.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
        // the caption is HTML (the surfaces' own notes come from an editor), so the typed text is encoded
        note.caption = HttpUtility.HtmlEncode(txtNote.Text.Trim()).Replace("\r\n", "\n").Replace("\n", "<br />");
        note.userIdSaved = user.recId;
        note.dateSaved = DateTime.Now;
        note.isActive = true;
        note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

        txtNote.Text = string.Empty;
        return true;
    }

    /// <summary>
    /// Lists the item's active notes (of the field, when one is set), newest first.
    /// </summary>
    private void BindNotes()
    {
        pnlAddNote.Visible = !IsView;

        List<oNote> notes = new List<oNote>();
        int entityId = EntityId;
        if (entityId > 0)
        {
            string criteriaFields = "moduleId,entityId,typeId,isActive";
            string criteriaValues = surfaceModuleId + "," + entityId + "," + (int)pNums.NoteType.Note + ",1";
            if (FieldName != string.Empty)
            {
                criteriaFields += ",fieldName";
                criteriaValues += "," + FieldName;
            }
            notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), criteriaFields, criteriaValues, "dateSaved DESC", "pal_", false).Cast<oNote>().ToList();

            if (Confidential)
            {
                oUser user = handler.ReturnUser();
                if (user.userType < (int)pNums.UserType.Administrator)
                    notes = notes.Where(n => n.userIdSaved == user.recId).ToList();
            }
        }

        rptNotes.DataSource = notes;
        rptNotes.DataBind();
        lblNoNotes.Visible = notes.Count == 0;
    }

    /// <summary>
    /// The note's custom value, captioned by its note type, as HTML (empty when it has none).
    /// </summary>
    protected string NoteCustomValue(object dataItem)
    {
        oNote note = (oNote)dataItem;
        if (string.IsNullOrEmpty(note.customValue))
            return string.Empty;

        string caption = string.Empty;
        foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), "", "pal_", false))
            caption = noteType.customItem;

        return "<div><b>" + HttpUtility.HtmlEncode(caption == string.Empty ? note.customValue : caption + ": " + note.customValue) + "</b></div>";
    }

    /// <summary>
    /// Links to the files attached to the note (pal_attachment, moduleId 17), as HTML.
    /// </summary>
    protected string NoteAttachments(object dataItem)
    {
        oNote note = (oNote)dataItem;
        StringBuilder sb = new StringBuilder();
        foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", noteModuleId + "," + note.recId, "", "pal_", false))
        {
            string url = (attachment.sourcePath ?? string.Empty) + "/upload/" + attachment.folderName + (attachment.typeId == 1 ? "/image/" : "/file/") + attachment.fileName;
            sb.Append("<a class=\"list-group-item\" target=\"_blank\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + HttpUtility.HtmlEncode(attachment.display) + "</a>");
        }
        return sb.Length == 0 ? string.Empty : "<div class=\"list-group\">" + sb + "</div>";
    }

    /// <summary>
    /// The surface control this one sits in (null when none).
    /// </summary>
    private ISurfaceBase EnclosingSurface()
    {
        Control parent = Parent;
        while (parent != null && !(parent is ISurfaceBase))
            parent = parent.Parent;
        return (ISurfaceBase)parent;
    }

    #endregion
}
