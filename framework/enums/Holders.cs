namespace framework_business
{
    /// <summary>Constants of the surface framework.</summary>
    public class constants
    {
        /// <summary>Action type (actionType): 1 calculation, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceActionType
        {
            Numerical = (int)pNums.ActionType.Calculation,
            Aggregate = (int)pNums.ActionType.Aggregation,
            SurfaceFieldAggregate = (int)pNums.ActionType.Child
        }
    }

    /// <summary>Field types (surfaceFieldTypeId), the values of pNums.FieldType.</summary>
    public class surfaceFieldType
    {
        public const int DatePicker = (int)pNums.FieldType.Date;
        public const int control = (int)pNums.FieldType.Control;
        public const int ListingGrid = 1007;

        /// <summary>Field types of the top-level fields of a surface.</summary>
        public enum TypeName
        {
            Delinquent = (int)pNums.FieldType.Tab
        }
    }

    /// <summary>Field type holder: oSurfaceFieldType.Field.Type.TableName is the tab.</summary>
    public static class oSurfaceFieldType
    {
        /// <summary>Field types of a surface.</summary>
        public static class Field
        {
            /// <summary>Field type (surfaceFieldTypeId).</summary>
            public enum Type
            {
                TableName = (int)pNums.FieldType.Tab
            }
        }
    }

    /// <summary>Enumerations of the surface application.</summary>
    public static class enums
    {
        /// <summary>Field type (surfaceFieldTypeId).</summary>
        public enum surfaceFieldType
        {
            Tab = (int)pNums.FieldType.Tab
        }

        /// <summary>Grid edit type (surfaceGridEditTypeId): 0 none, 1 form, 2 row, 3 whole grid.</summary>
        public enum SurfaceAppGridEditType
        {
            None = 0
        }
    }

    /// <summary>Defaults of the site.</summary>
    public static class defaults
    {
        /// <summary>Table prefix of the framework's typed tables.</summary>
        public const string cacheKey = "pal_";
        /// <summary>Root path of the site's pages.</summary>
        public const string accessPath = "/";
        /// <summary>Folder of the site's pages under accessPath.</summary>
        public const string accessFolder = "";
    }

    /// <summary>Enumerations of the user-interface controls.</summary>
    public static class uiControlEnums
    {
        /// <summary>Field type (surfaceFieldTypeId).</summary>
        public enum SurfaceFieldTypes
        {
            Boolean = (int)pNums.FieldType.CheckBox
        }

        /// <summary>User type (oUser.userType): 1 end user, 5 mimic.</summary>
        public enum Accesslevel
        {
            Self = (int)pNums.UserType.User,
            Mimic = (int)pNums.UserType.Mimic
        }

        /// <summary>Flag of an active item (isActive).</summary>
        public enum InputStatus
        {
            Active = 1
        }

        /// <summary>Grid edit type (surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum GridEditType
        {
            NormalPopUpGrid = (int)pNums.SurfaceGridEditType.Form
        }
    }

    /// <summary>Field types of the grid's data filters (surfaceFieldTypeId).</summary>
    public enum oDataType
    {
        numeric = (int)pNums.FieldType.Number,
        date = (int)pNums.FieldType.Date,
        checkbox = (int)pNums.FieldType.CheckBox
    }

    /// <summary>Date type of a date field (surfaceDateTypeId).</summary>
    public enum oDataTypeDate
    {
        year = pNums.SurfaceDateType.Year
    }

    /// <summary>User types (oUser.userType), compared with the user's type as numbers.</summary>
    public static class TypeUserType
    {
        public const int Administrator = (int)pNums.UserType.Administrator;
        public const int Anonymous = (int)pNums.UserType.Mimic;
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum TypeSurfaceFieldType
    {
        UserNote = 1008,
        UserAccess = 1009
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public enum TypeSurfaceGridEditType
    {
        EditableGrid = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum eFieldType
    {
        groupContainer = (int)pNums.FieldType.Grid,
        radioButton = (int)pNums.FieldType.RadioButtonList
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum eSurfaceFieldDataType
    {
        Interactive = (int)pNums.FieldType.CheckBox
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public enum eSurfaceGridEditDisplayType
    {
        Expand = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum enumSurfaceFieldType
    {
        STEPNAV = (int)pNums.FieldType.Group,
        SURFACEGRID = (int)pNums.FieldType.Grid,
        DATASELECT = (int)pNums.FieldType.relationalDropdown,
        GROUPHEADING = (int)pNums.FieldType.GroupHeading,
        MODELDROPDOWN = (int)pNums.FieldType.Control
    }

    /// <summary>User type (oUser.userType).</summary>
    public enum enumUserSecurityLevel
    {
        CANDIDATE = (int)pNums.UserType.Mimic
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public enum gridEdittypes
    {
        BatchEdit = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>Action type (actionType): 1 calculation, 6 sum aggregation, 8 field aggregates.</summary>
    public enum oSurfaceActionType
    {
        To_Value = (int)pNums.ActionType.Calculation,
        Aggregate = (int)pNums.ActionType.Aggregation,
        To_Field = (int)pNums.ActionType.Child
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public static class oSurfaceGridEditType
    {
        public const int Inline = (int)pNums.SurfaceGridEditType.Grid;

        /// <summary>Grid edit types that open an edit form.</summary>
        public enum Edit
        {
            Modal = (int)pNums.SurfaceGridEditType.Form
        }
    }

    /// <summary>Settings of a surface application.</summary>
    public static class oSurfaceApp
    {
        /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
        public enum GridEditType
        {
            allRows = (int)pNums.SurfaceGridEditType.Grid
        }
    }

    /// <summary>Action type (actionType) of the buttons users press.</summary>
    public enum sysUserActions
    {
        srtAddLinkAutoNo = (int)pNums.ActionType.Item_Code
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum surfaceFieldItemTypes
    {
        ChildSurface = (int)pNums.FieldType.Grid
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum surfaceFieldTypes
    {
        RelationalSurface = (int)pNums.FieldType.Grid
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public enum surfaceGridEditTypes
    {
        BatchEdit = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>Field type (surfaceFieldTypeId) of web forms.</summary>
    public enum webFormTypeEnum
    {
        NoteField = 1010,
        MediaField = 1011
    }

    /// <summary>Enumerations of the administration screens.</summary>
    public static class xEnumerations
    {
        /// <summary>User type (oUser.userType).</summary>
        public enum UserType
        {
            External = (int)pNums.UserType.Administrator,
            Mimic = (int)pNums.UserType.Mimic
        }

        /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
        public enum AdminSurfaceGridEditType
        {
            SavePerPage = (int)pNums.SurfaceGridEditType.Grid
        }

        /// <summary>Field type (surfaceFieldTypeId).</summary>
        public enum schemaDataType
        {
            viewButton = 1012
        }
    }

    /// <summary>Grid edit type (surfaceGridEditTypeId).</summary>
    public enum SurfaceGridEditEnum
    {
        OnLoad = (int)pNums.SurfaceGridEditType.Grid
    }

    /// <summary>User type (oUser.userType) that may work on a wizard.</summary>
    public enum SurfaceAccessType
    {
        Admin = (int)pNums.UserType.Staff
    }

    /// <summary>Action type (actionType) of fields that get a number on a new item.</summary>
    public enum CustomSurfaceFieldAction
    {
        DoctorIssueNumber = (int)pNums.ActionType.Item_Code
    }

    /// <summary>Field type (surfaceFieldTypeId).</summary>
    public enum _surfaceFieldType
    {
        SubjectBalance = 1013
    }

    /// <summary>Notes module.</summary>
    public static class NoteModule
    {
        /// <summary>Note type (oNote.typeId).</summary>
        public enum NoteType
        {
            Group_Note = (int)pNums.NoteType.Note
        }
    }

    /// <summary>The application library.</summary>
    public static class App_Library
    {
        /// <summary>Field type (surfaceFieldTypeId).</summary>
        public enum surfaceFieldType
        {
            FormStep = (int)pNums.FieldType.Tab
        }
    }
}
