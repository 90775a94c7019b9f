using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace framework_business
{
    /// <summary>
    /// Base of every surface user control (grid, view and form). It holds what a surface is showing:
    /// the surface and its item, the parent surface and item when it is shown inside another one,
    /// the child item a form shows below itself, the clone/child flags, the typed entity of a
    /// published surface and the open tab. Each value is kept in the control's ViewState, so a
    /// postback finds it again; a value set before the control is in the page (a parent loading a
    /// child surface sets them right after LoadControl) is marked dirty so that it is saved too.
    /// </summary>
    public abstract class ISurfaceBase : UserControl
    {
        #region State

        private object GetState(string key)
        {
            return ViewState[key];
        }

        private void SetState(string key, object value)
        {
            ViewState[key] = value;
            ViewState.SetItemDirty(key, true);
        }

        private int GetInt(string key)
        {
            object value = GetState(key);
            return value == null ? 0 : (int)value;
        }

        private bool GetBool(string key)
        {
            object value = GetState(key);
            return value != null && (bool)value;
        }

        #endregion

        #region The surface and its item

        /// <summary>
        /// The surface this control shows.
        /// </summary>
        public oSurface SurfaceApp
        {
            get { return (oSurface)GetState("SurfaceApp"); }
            set { SetState("SurfaceApp", value); }
        }

        /// <summary>
        /// The item of the surface being shown (null for a new item).
        /// </summary>
        public oSurfaceItem SurfaceAppItem
        {
            get { return (oSurfaceItem)GetState("SurfaceAppItem"); }
            set { SetState("SurfaceAppItem", value); }
        }

        /// <summary>
        /// The recId of the item being shown (0 for a new item).
        /// </summary>
        public int SurfaceAppItemId
        {
            get { return GetInt("SurfaceAppItemId"); }
            set { SetState("SurfaceAppItemId", value); }
        }

        /// <summary>
        /// The grid edit type of the surface (pNums.SurfaceGridEditType value) the grid rows use.
        /// </summary>
        public int SurfaceAppGridEditTypeId
        {
            get { return GetInt("SurfaceAppGridEditTypeId"); }
            set { SetState("SurfaceAppGridEditTypeId", value); }
        }

        /// <summary>
        /// The typed entity of a published surface's item (e.g. an oExaminationDocumentPack read
        /// from its publ_ table).
        /// </summary>
        public object Entity
        {
            get { return GetState("Entity"); }
            set { SetState("Entity", value); }
        }

        /// <summary>
        /// The ClientID (or name) of the tab that is open on the form (empty when none is).
        /// </summary>
        public string ActiveTabPanel
        {
            get { return (string)GetState("ActiveTabPanel") ?? string.Empty; }
            set { SetState("ActiveTabPanel", value); }
        }

        /// <summary>
        /// The number of rows a grid shows when a parent limits it (0: no limit).
        /// </summary>
        public int RowLimit
        {
            get { return GetInt("RowLimit"); }
            set { SetState("RowLimit", value); }
        }

        /// <summary>
        /// The active fields of the surface ordered by sequence, as stored in ViewState under
        /// "mainFieldTable" (the key the surfaces' own MainFieldTable properties use), else read
        /// from pal_surfaceField.
        /// </summary>
        public DataTable MainFieldTable
        {
            get
            {
                if (ViewState["mainFieldTable"] == null)
                    return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false);
                return (DataTable)ViewState["mainFieldTable"];
            }
            set { ViewState["mainFieldTable"] = value; }
        }

        #endregion

        #region Parent and child surfaces

        /// <summary>
        /// The surface this one is shown inside (0 when it stands alone).
        /// </summary>
        public int ParentSurfaceId
        {
            get { return GetInt("ParentSurfaceId"); }
            set { SetState("ParentSurfaceId", value); }
        }

        /// <summary>
        /// The item of the parent surface this one belongs to.
        /// </summary>
        public int ParentSurfaceItemId
        {
            get { return GetInt("ParentSurfaceItemId"); }
            set { SetState("ParentSurfaceItemId", value); }
        }

        /// <summary>
        /// The parent surface of a child surface that was opened on its own (passed on in the parcel).
        /// </summary>
        public int ChildParentSurfaceId
        {
            get { return GetInt("ChildParentSurfaceId"); }
            set { SetState("ChildParentSurfaceId", value); }
        }

        /// <summary>
        /// The parent item of a child surface that was opened on its own (passed on in the parcel).
        /// </summary>
        public int ChildParentSurfaceItemId
        {
            get { return GetInt("ChildParentSurfaceItemId"); }
            set { SetState("ChildParentSurfaceItemId", value); }
        }

        /// <summary>
        /// True when this surface is shown as the child of another.
        /// </summary>
        public bool IsChildSurface
        {
            get { return GetBool("IsChildSurface"); }
            set { SetState("IsChildSurface", value); }
        }

        /// <summary>
        /// True when this surface is the child of a child surface.
        /// </summary>
        public bool IsSubChildSurface
        {
            get { return GetBool("IsSubChildSurface"); }
            set { SetState("IsSubChildSurface", value); }
        }

        /// <summary>
        /// True when the item is being cloned into a new one.
        /// </summary>
        public bool IsClone
        {
            get { return GetBool("IsClone"); }
            set { SetState("IsClone", value); }
        }

        /// <summary>
        /// The item of a child surface that this form shows below itself.
        /// </summary>
        public oSurfaceItem ChildAppItem
        {
            get { return (oSurfaceItem)GetState("ChildAppItem"); }
            set { SetState("ChildAppItem", value); }
        }

        /// <summary>
        /// True when the child item is new.
        /// </summary>
        public bool ChildIsNew
        {
            get { return GetBool("ChildIsNew"); }
            set { SetState("ChildIsNew", value); }
        }

        /// <summary>
        /// True when the child item is shown read-only.
        /// </summary>
        public bool ChildIsView
        {
            get { return GetBool("ChildIsView"); }
            set { SetState("ChildIsView", value); }
        }

        /// <summary>
        /// True when the child item is being cloned.
        /// </summary>
        public bool ChildIsClone
        {
            get { return GetBool("ChildIsClone"); }
            set { SetState("ChildIsClone", value); }
        }

        #endregion

        #region Controls

        private Panel surfaceForm;

        /// <summary>
        /// The form's panel with ID "pnlSurfaceForm" that holds the field controls. The page
        /// parser assigns it here when the class does not declare the field itself; otherwise it
        /// is found by ID.
        /// </summary>
        public Panel pnlSurfaceForm
        {
            get { return surfaceForm ?? FindControl("pnlSurfaceForm") as Panel; }
            set { surfaceForm = value; }
        }

        #endregion

        #region Overridden by each surface

        /// <summary>
        /// Shows the item: read-only when isView, blank for a new item when isNew; isPersisting is
        /// set when a parent reloads its child on each postback. Each surface overrides it.
        /// </summary>
        public virtual void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
        {
        }

        /// <summary>
        /// Saves the item shown; the flags are handed to the surface's own save (its PerformSave).
        /// Each surface overrides it.
        /// </summary>
        public virtual void SaveControl(bool finish, bool draft, bool closing)
        {
        }

        #endregion
    }

    /// <summary>
    /// Base of the embedded controls that a surface reloads after putting their input into the
    /// session (the user-link control reads Session["userLinkItemId"]).
    /// </summary>
    public abstract class IControlBase : UserControl
    {
        /// <summary>
        /// Reloads the control from what the surface left in the session.
        /// </summary>
        public abstract void ReloadControl();
    }
}
