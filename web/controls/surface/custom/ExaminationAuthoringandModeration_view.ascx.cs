using System;
using System.Reflection;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Shows the item's notes in the view's notes control (every note of the item, newest first;
    /// read-only when isView) and empties the note editor of the add-note pop-up.
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = false)
    {
        try
        {
            oSurfaceFieldData noteData = new oSurfaceFieldData();
            noteData.surfaceItemId = itemId;
            noteData.surfaceId = SurfaceApp.recId;
            notes.ReloadControl(noteData, false, isView);
            radNewNote.Content = string.Empty;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the item's files in the view's files control (the files of the item the view shows);
    /// an item not yet saved has none to show.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = false)
    {
        try
        {
            files.Visible = itemId > 0;
            hfFieldNameFile.Value = string.Empty;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the first row of a child grid whose grid option edits on load: the row's item
    /// becomes the child item and its row switches to edit mode (unless isView keeps it
    /// read-only), as a row edit of the grid does.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem item, bool isView = false)
    {
        try
        {
            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                ChildAppItem = childItem;
                ChildIsNew = false;
                ChildIsView = isView;
                if (!isView)
                    ToggleRowEdit(itemId, childItem, true, item);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
