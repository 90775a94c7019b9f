using framework_business;

namespace framework_library
{
    /// <summary>Enumerations and names of the surface builder. The string-like members give their own
    /// names when joined to a string (control ID prefixes and suffixes, session keys).</summary>
    public static class _enum
    {
        /// <summary>Session key of the signed-in user.</summary>
        public const string user = "user";

        /// <summary>User type (oUser.userType): 1 end user, 2 staff, 4 administrator, 5 mimic.</summary>
        public enum UserType
        {
            Administrator = 1,
            Manager = 2
        }

        /// <summary>Aggregation actions (oSurfaceAction.action).</summary>
        public enum aggregate
        {
            Sum = 1
        }

        /// <summary>Attribute names and prefixes the form writes and reads.</summary>
        public static class appattribute
        {
            public const string childButtons = "childButtons";
            public const string tog = "tog";
        }

        /// <summary>Suffixes of the controls that accompany a field (image div, attachments, notes).</summary>
        public enum appfieldenum
        {
            Div = 1,
            LabelfAttachments = 2,
            LabelfNotes = 3
        }

        /// <summary>Prefixes of the containers the surface builder writes.</summary>
        public enum builderenum
        {
            div = 1,
            pnlSurfaceCompare_ = 2,
            pnlSurfaceForm_ = 3,
            pnlSurfaceGrid_ = 4
        }

        /// <summary>Calculation actions (oSurfaceAction.action).</summary>
        public enum calculation
        {
            Lookup = 1,
            Age = 2
        }

        /// <summary>Column names of a surface field row, and the names of the controls of a field.</summary>
        public static class subjectmanageenum
        {
            public const string accessLevel = "accessLevel";
            public const string action = "action";
            public const string actionSource = "actionSource";
            public const string actionType = "actionType";
            public const string actionValue = "actionValue";
            public const string comma = ",";
            public const string controlledValue = "controlledValue";
            public const string controlText = "controlText";
            public const string defaultToCurrent = "defaultToCurrent";
            public const string ExpandSurfaceGroupAccordianIds = "ExpandSurfaceGroupAccordianIds";
            public const string isActive = "isActive";
            public const string isCloneable = "isCloneable";
            public const string isComparable = "isComparable";
            public const string isControlled = "isControlled";
            public const string isHidden = "isHidden";
            public const string isReadOnly = "isReadOnly";
            public const string itemId = "itemId";
            public const string Label = "Label";
            public const string lbl = "lbl";
            public const string parentId = "parentId";
            public const string recId = "recId";
            public const string relationalFields = "relationalFields";
            public const string relationalSurface = "relationalSurface";
            public const string relationalValues = "relationalValues";
            public const string required = "required";
            public const string sequence = "sequence";
            public const string srt = "srt";
            public const string surfaceDateTypeId = "surfaceDateTypeId";
            public const string surfaceFieldDisplay = "surfaceFieldDisplay";
            public const string surfaceFieldName = "surfaceFieldName";
            public const string surfaceFieldTypeId = "surfaceFieldTypeId";
            public const string surfaceId = "surfaceId";
            public const string Value = "Value";
        }

        /// <summary>Action type (actionType): 1 calculation, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum surfaceActionType
        {
            calculation = 1,
            autoNumber = 5,
            aggregate = 6,
            wizard = 8
        }

        /// <summary>Date type of a date field (surfaceDateTypeId): 2 month and year, 3 year only.</summary>
        public enum surfaceFieldDate
        {
            Month = 2,
            Year = 3
        }

        /// <summary>Grid edit type (surfaceGridEditTypeId): 1 form, 2 row, 3 whole grid.</summary>
        public enum surfaceGridEditType
        {
            InLine = 3,
            FullGridInlineUpd2 = 3
        }

        /// <summary>Wizard aggregation actions (oSurfaceAction.action).</summary>
        public enum wizard
        {
            Sum = 1,
            Difference = 2
        }
    }

    /// <summary>Field types of the surface builder, the values of pNums.FieldType.</summary>
    public static class Enums
    {
        /// <summary>Field type (surfaceFieldTypeId).</summary>
        public enum SurfaceFieldTypes
        {
            Tab = (int)pNums.FieldType.Tab,
            TextBox = (int)pNums.FieldType.Text,
            NumericTextBox = (int)pNums.FieldType.Number,
            DecimalTextBox = (int)pNums.FieldType.Decimal,
            PickList = (int)pNums.FieldType.DropDownList,
            DateTextBox = (int)pNums.FieldType.Date,
            CheckBox = (int)pNums.FieldType.CheckBox,
            RadioButton = (int)pNums.FieldType.RadioButtonList,
            ImageUpload = (int)pNums.FieldType.Image,
            Caption = (int)pNums.FieldType.Memo,
            AddressTypeControl = (int)pNums.FieldType.Address,
            CheckBoxList = (int)pNums.FieldType.CheckBoxList,
            ControlledField = (int)pNums.FieldType.Control,
            Label = (int)pNums.FieldType.Label,
            MultiSelectBox = (int)pNums.FieldType.MultiSelect
        }
    }

    /// <summary>Field types (surfaceFieldTypeId), the values of pNums.FieldType.</summary>
    public static class oSurfaceFieldTypeEnum
    {
        /// <summary>A child surface shown as a grid.</summary>
        public const int Surface = (int)pNums.FieldType.Grid;
    }

    /// <summary>Grid edit types (surfaceGridEditTypeId): 1 form, 2 row, 3 whole grid.</summary>
    public static class oSurfaceGridEditTypeEnum
    {
        /// <summary>The whole grid is edited and saved at once.</summary>
        public const int Batch = (int)pNums.SurfaceGridEditType.Grid;
    }
}
