/*
 * Gives names to the integer codes the framework stores for field types, action types, grid edit
 * types, date types, user types, note types, modules and a few other settings, all nested in one
 * static class. Most enums give many names to one number, so values written under different names
 * still compare equal when compared as the same enum type or cast to int. Enums in the holder and
 * library classes take their values from these members through (int) casts, so changing a number
 * here changes every alias built on it. Names are case-sensitive, and the same name can carry
 * different numbers in different enums or in different case forms.
 */
namespace framework_business
{
    /// <summary>The framework's enumerations. The values are the numbers stored in the database.</summary>
    public static class pNums
    {
        /// <summary>The type of a surface field (oSurfaceField.surfaceFieldTypeId), as stored in the database.
        /// Names that stand for the same field type share one value (the numbers the code also
        /// compares as literals: 3 text box, 4 number, 5 decimal, 6 pick list, 7 date, ...); names that one
        /// switch lists side by side have different values.</summary>
        public enum FieldType
        {
            // 1: tab
            fieldForm = 1,
            FormTab = 1,
            PanelNext = 1,
            PreRender = 1,
            SubTab = 1,
            /// <summary>
            /// Tab (1) is the source of the tab aliases elsewhere.
            /// surfaceFieldType.TypeName.Delinquent, oSurfaceFieldType.Field.Type.TableName,
            /// enums.surfaceFieldType.Tab, App_Library.surfaceFieldType.FormStep,
            /// Enums.SurfaceFieldTypes.Tab, WizardFieldType.TabGroup and SurfaceField.fieldType.Tab
            /// all become 1 through (int) casts of this member.
            /// </summary>
            Tab = 1,
            Tab_Head = 1,
            // 2: group (field set inside a tab)
            fieldSet = 2,
            /// <summary>
            /// Group (2) feeds enumSurfaceFieldType.STEPNAV, WizardFieldType.Group and
            /// SurfaceField.fieldType.GroupingStart, so those names all compare equal to a stored
            /// 2.
            /// </summary>
            Group = 2,
            grouping = 2,
            SubSection = 2,
            // 3: text box
            _FldTextBox = 3,
            Capture = 3,
            Char = 3,
            ChildGrid = 3,
            EmailInput = 3,
            fieldTextarea = 3,
            FreeField = 3,
            FreeTextField = 3,
            Link = 3,
            lookupText = 3,
            MultipleTextBoxes = 3,
            multiTextbox = 3,
            NumberInputBox = 3,
            PlainText = 3,
            ShortText = 3,
            Shorttext = 3,
            SingleTxt = 3,
            SmallText = 3,
            STRING = 3,
            String = 3,
            TEXT = 3,
            /// <summary>
            /// Text (3) is the member Enums.SurfaceFieldTypes.TextBox casts, so that alias is 3. It
            /// is not FieldType.TextBox, which is a separate member with the value 448.
            /// </summary>
            Text = 3,
            text = 3,
            Text_Area = 3,
            Text_Box = 3,
            TEXTBOX = 3,
            Textbox = 3,
            textBox = 3,
            /// <summary>
            /// All of these case forms are 3, but TextBox with that exact casing is 448 in the
            /// block of single-name types. Enum.Parse matches names with case by default, so
            /// "textbox" yields 3 and "TextBox" yields 448.
            /// </summary>
            textbox = 3,
            TEXTBOX_CHAR = 3,
            TEXTBOXARRAY = 3,
            TextField = 3,
            TextInput = 3,
            TextShort = 3,
            textShort = 3,
            TextSingleLine = 3,
            Title = 3,
            // 4: whole number text box
            _FldTextInt = 4,
            CaptureNumeric = 4,
            Count = 4,
            DigitsOnly = 4,
            fieldNumber = 4,
            File_No = 4,
            INTEGER = 4,
            integer = 4,
            IntegerInput = 4,
            IntegerInputField = 4,
            LabelInt = 4,
            Num = 4,
            NUMBER = 4,
            /// <summary>
            /// Number (4) backs oDataType.numeric, Enums.SurfaceFieldTypes.NumericTextBox,
            /// WizardFieldType.Number and SurfaceField.fieldType.DigitsOnly. NumericTextBox spelled
            /// like this is 4, while NumericTextbox with a lower-case b is 345.
            /// </summary>
            Number = 4,
            number = 4,
            number_autocalculation = 4,
            Number_Box = 4,
            Number_Int_ = 4,
            NumberBox = 4,
            NumberedList = 4,
            NumberInt = 4,
            numbertext = 4,
            NumberTextBox = 4,
            NumberWhole = 4,
            Numeric = 4,
            numeric = 4,
            NumericalValue = 4,
            NumericField = 4,
            NumericTextBox = 4,
            numerictextbox = 4,
            PercentageField = 4,
            TEXTBOX_INTEGER = 4,
            TextBoxInt = 4,
            TextboxNum = 4,
            TextBoxNumber = 4,
            TextBoxNumeric = 4,
            TextboxNumeric = 4,
            textboxNumeric = 4,
            TextBoxNumericWhole = 4,
            textNumber = 4,
            Unit = 4,
            // 5: decimal / currency text box
            _fldTextDecimal = 5,
            CalculatedPercentage = 5,
            CaptureDecimal = 5,
            currency = 5,
            Dec = 5,
            DECIMAL = 5,
            /// <summary>
            /// Decimal (5) backs Enums.SurfaceFieldTypes.DecimalTextBox, WizardFieldType.Decimal
            /// and SurfaceField.fieldType.Decimal. decimalvalue in lower case is 140, while
            /// DecimalValue is 5.
            /// </summary>
            Decimal = 5,
            Decimal2 = 5,
            Decimal_Box = 5,
            DecimalBox = 5,
            DecimalField = 5,
            DecimalInput = 5,
            DecimalInput_Standalone = 5,
            DecimalInputField = 5,
            decimaltext = 5,
            DecimalValue = 5,
            DOLLAR = 5,
            Double = 5,
            /// <summary>
            /// dropDown sits with the decimal names at 5. Dropdown, dropdown and DROPDOWN are 6 and
            /// DropDown is 160, so the value depends on the exact casing of the name.
            /// </summary>
            dropDown = 5,
            ExtPriceField = 5,
            LabelDecimal = 5,
            money = 5,
            Number_Dec_ = 5,
            number_decimal_autocalculation = 5,
            NumberDecimal = 5,
            Sum = 5,
            TEXTBOX_DECIMAL = 5,
            TextboxDec = 5,
            TextBoxDecimal = 5,
            textboxDecimal = 5,
            TextboxEN = 5,
            TextBoxNumericDecimal = 5,
            TextboxNumericDecimal = 5,
            // 6: pick list (drop-down list, lookup id)
            _fldLookup = 6,
            COMBO = 6,
            Combo = 6,
            Combobox = 6,
            DataBoundDropdown = 6,
            DD = 6,
            DROPDOWN = 6,
            Dropdown = 6,
            dropdown = 6,
            DROPDOWNLIST = 6,
            /// <summary>
            /// DropDownList (6) is the member Enums.SurfaceFieldTypes.PickList casts.
            /// SurfaceField.fieldType.DropDownList is a different name built on relationalDropdown,
            /// so it is 13 and not 6.
            /// </summary>
            DropDownList = 6,
            dropdownlist = 6,
            dropDownTypeAhead = 6,
            fieldSelect = 6,
            htmlSelect = 6,
            IntegerRef = 6,
            ListDropDown = 6,
            ListOfValues = 6,
            loadList = 6,
            Lookup_Standalone = 6,
            LookupTableDropdown = 6,
            lookupText_cascade = 6,
            ManyToOne = 6,
            Pick_List = 6,
            PICKLIST = 6,
            PickList = 6,
            Picklist = 6,
            pickList = 6,
            Select = 6,
            SelectDrop = 6,
            Selection_DB = 6,
            SelectOne = 6,
            single_select_dropdown = 6,
            SingleLoopUp = 6,
            StaticList = 6,
            // 7: date text box
            _fldDate = 7,
            Calendar = 7,
            CalendarField = 7,
            CaptureDate = 7,
            DATE = 7,
            /// <summary>
            /// Date (7) backs surfaceFieldType.DatePicker, oDataType.date,
            /// Enums.SurfaceFieldTypes.DateTextBox and SurfaceFieldType.Date. DateTime is 137 and
            /// Calender is 83, so those names are not date text boxes under this enum.
            /// </summary>
            Date = 7,
            date = 7,
            DateField = 7,
            DatePicker = 7,
            Datepicker = 7,
            DatePickerCtrl = 7,
            datePopup = 7,
            DateSeven = 7,
            datetime = 7,
            DateTimePicker = 7,
            dateTimePicker = 7,
            DateValue = 7,
            fieldDateTime = 7,
            TEXTBOX_DATE = 7,
            TextBoxDate = 7,
            textboxDate = 7,
            TextDate = 7,
            /// <summary>
            /// Year and year are field types with the value 7. The date-type constants
            /// SurfaceDateType.Year and DateType.Year are 3, so a field type must never be compared
            /// against a date type.
            /// </summary>
            Year = 7,
            year = 7,
            // 8: check box (yes/no)
            _fldCheckBox = 8,
            Bit = 8,
            Bool = 8,
            BOOLEAN = 8,
            /// <summary>
            /// Boolean (8) backs uiControlEnums.SurfaceFieldTypes.Boolean,
            /// eSurfaceFieldDataType.Interactive, oDataType.checkbox and
            /// Enums.SurfaceFieldTypes.CheckBox. The lower-case boolean is a separate member with
            /// the value 74.
            /// </summary>
            Boolean = 8,
            BooleanField = 8,
            BooleanTrueFalse = 8,
            CHECK = 8,
            Check = 8,
            check = 8,
            Check_Box = 8,
            CHECKBOX = 8,
            /// <summary>
            /// CheckBox, Checkbox, checkBox, checkbox and CHECKBOX all share 8. CheckBoxYN (95) and
            /// checkboxNoLabel (93) do not.
            /// </summary>
            CheckBox = 8,
            Checkbox = 8,
            checkBox = 8,
            checkbox = 8,
            Checkbox_inc_BOOL = 8,
            CheckBoxOption = 8,
            CustomCheckBox = 8,
            fieldOption = 8,
            ListSelectCheckBox = 8,
            Logical = 8,
            Option = 8,
            SelectRadio = 8,
            tickBox = 8,
            tickbox = 8,
            TrueFalse = 8,
            yes_no = 8,
            YesNoTri = 8,
            // 9: radio button list (lookup id)
            _fldTextYesNo = 9,
            AUTONUMBER = 9,
            combobox = 9,
            CustomSearchSelect = 9,
            DataBoundLargeDropdown = 9,
            DropDownConstant = 9,
            DropDownDetail = 9,
            DropDownListSearchable = 9,
            DropdownWithReason = 9,
            DropOtherDD = 9,
            ForeignKey = 9,
            htmlSelectNomenclature = 9,
            ListRadio = 9,
            ListSelectRadioButton = 9,
            LookupDropDown = 9,
            LookupLink = 9,
            LookupList = 9,
            LookupMandatory = 9,
            LookupRadioButton = 9,
            /// <summary>
            /// multiSelect in this casing is 9, a radio button list. MultiSelect and Multiselect
            /// are 30, _fldMultiSelect is 30 and _fldMultiselect is 40.
            /// </summary>
            multiSelect = 9,
            Project = 9,
            RADIO = 9,
            Radio = 9,
            Radio_Button_List = 9,
            RadioButton = 9,
            Radiobutton = 9,
            radioButton = 9,
            radiobutton = 9,
            /// <summary>
            /// RadioButtonList (9) backs eFieldType.radioButton and
            /// Enums.SurfaceFieldTypes.RadioButton. DropDownConstant is also 9 here, while
            /// SurfaceField.fieldType.DropDownConstant is built on Control and is 28.
            /// </summary>
            RadioButtonList = 9,
            RadioButtonListRef = 9,
            RadioButtons = 9,
            RadioList = 9,
            RADIOLOOKUP = 9,
            RADIOS = 9,
            RadioYesNo = 9,
            Relational = 9,
            SelectOneRelational = 9,
            SingleCheckbox = 9,
            StaticLookup = 9,
            StudentApplicationStatePicklist = 9,
            Switch = 9,
            TEXTBOX_READONLY = 9,
            yes_no_cascade = 9,
            YesNoIndeterminate = 9,
            YesNoWithLookup = 9,
            // 10: button
            AutomatedAction = 10,
            Button = 10,
            fieldButton = 10,
            // 11: child surface grid
            Container = 11,
            DynamicControl = 11,
            /// <summary>
            /// Grid (11) is the child-surface grid behind surfaceFieldItemTypes.ChildSurface,
            /// surfaceFieldTypes.RelationalSurface, eFieldType.groupContainer,
            /// enumSurfaceFieldType.SURFACEGRID, oSurfaceFieldTypeEnum.Surface,
            /// SurfaceFieldType.ChildSurface and the SurfaceGrid wizard and field aliases. The
            /// FieldType names ChildSurface (101) and Childsurface (102) are not 11.
            /// </summary>
            Grid = 11,
            grid = 11,
            Repeater = 11,
            Surface = 11,
            SurfaceGrid = 11,
            // 12: attachments
            Attachment = 12,
            attachment = 12,
            Attachments_Manager = 12,
            File = 12,
            FileAttachment = 12,
            // 13: relational field
            RelatedFields = 13,
            /// <summary>
            /// relationalDropdown (13) backs enumSurfaceFieldType.DATASELECT,
            /// WizardFieldType.RelationalField and SurfaceField.fieldType.DropDownList.
            /// RelationalField in FieldType itself is 387, while WizardFieldType.RelationalField is
            /// 13.
            /// </summary>
            relationalDropdown = 13,
            // 14: calculated field
            Action = 14,
            AutoCompDecimal = 14,
            Calculated = 14,
            CalculatedCurrency = 14,
            CalculatedField = 14,
            CalculatedLookup = 14,
            calculatedLookupSection = 14,
            CALCULATION = 14,
            /// <summary>
            /// Calculation (14) backs WizardFieldType.CalculatedField and
            /// SurfaceField.fieldType.TextHidden. CalculatedField in this enum is also 14.
            /// </summary>
            Calculation = 14,
            Code = 14,
            Computed = 14,
            Function = 14,
            LabelDecimalCalc = 14,
            LABELTEXT = 14,
            LookupDD = 14,
            LookupTextBoxField = 14,
            ManageData = 14,
            MediumText = 14,
            /// <summary>
            /// None is 14 and not 0, so it cannot serve as an empty or default field type.
            /// default(FieldType) still has no name.
            /// </summary>
            None = 14,
            number_decimal_manual = 14,
            ReadOnlyText = 14,
            Text_Custom = 14,
            textArea = 14,
            TextboxCalculated = 14,
            TextBoxDecimalCalc = 14,
            TextEditor = 14,
            WebControl = 14,
            // 15: auto-numbered code field
            AutoLookup = 15,
            /// <summary>
            /// AutoNumber (15) differs from AUTONUMBER (9) and Autonumber (67). Three casings give
            /// three different field types.
            /// </summary>
            AutoNumber = 15,
            Generate = 15,
            Query = 15,
            // 16: group heading
            CheckGroup = 16,
            Group_Head = 16,
            GroupFieldSet = 16,
            /// <summary>
            /// GroupHeading (16) backs enumSurfaceFieldType.GROUPHEADING,
            /// WizardFieldType.GroupHeader and SurfaceField.fieldType.GroupingHeadingStart. Heading
            /// (246), HEADING (245) and Section_Break (396) are not 16.
            /// </summary>
            GroupHeading = 16,
            RadioGroup = 16,
            Section = 16,
            tabDivider = 16,
            Translate = 16,
            // 17: image upload
            FILEUPLOAD = 17,
            FileUpload = 17,
            IMAGE = 17,
            /// <summary>
            /// Image (17) is the member Enums.SurfaceFieldTypes.ImageUpload casts.
            /// FieldType.ImageUpload itself is 274, so the library alias and the FieldType name of
            /// the same spelling disagree.
            /// </summary>
            Image = 17,
            image = 17,
            Image_File_Upload = 17,
            ImageLink = 17,
            Images = 17,
            Picture = 17,
            RadAsyncUpload = 17,
            RadToolImage = 17,
            UploadAPicture = 17,
            // 20: multi-line text (text area)
            _fldEmailFieldForEmailNotification = 20,
            ajaxLookupVersion2 = 20,
            calculatedText = 20,
            CapsInputField = 20,
            CapsText = 20,
            CapturedAudio = 20,
            Character2 = 20,
            COLOUR = 20,
            Comment = 20,
            controlCode = 20,
            CustomTextLine = 20,
            DataBound = 20,
            DateOfBirthField = 20,
            DCDetail = 20,
            Description = 20,
            DropDownStatic = 20,
            Email = 20,
            EmailBox = 20,
            EmailField = 20,
            encryptedText = 20,
            FieldFormatter = 20,
            fieldRepeat = 20,
            free_text = 20,
            HTML_important = 20,
            HTMLText = 20,
            Hyperlink = 20,
            Image_Existing = 20,
            /// <summary>
            /// LABEL in capitals is 20, a multi-line text. Label is 29 and label is 290.
            /// </summary>
            LABEL = 20,
            LabelHtml = 20,
            LabelPlain = 20,
            LongText = 20,
            /// <summary>
            /// Memo (20) backs Enums.SurfaceFieldTypes.Caption, so a Caption in the surface builder
            /// is stored as a multi-line text type.
            /// </summary>
            Memo = 20,
            MoneyGroup = 20,
            Name = 20,
            Password = 20,
            PERCENTAGE = 20,
            Permission = 20,
            PhoneInput = 20,
            RadEditorField = 20,
            RichTextEditor = 20,
            SalValue = 20,
            SortOrder = 20,
            Telephone = 20,
            TEXTAREA = 20,
            TextBoxMultiline = 20,
            TextBoxWithCaption = 20,
            TextLong = 20,
            textLongEditor = 20,
            TextMultiLine = 20,
            TextReadOnly = 20,
            UrlLink = 20,
            Varchar = 20,
            // 21: notes
            Note = 21,
            NoteControl = 21,
            NotEditable = 21,
            Notes = 21,
            notes = 21,
            Notes_Manager = 21,
            // 25: address (six lines)
            Address = 25,
            ADDRESSBLOCK = 25,
            AddressField = 25,
            AddressLine = 25,
            CellPhone = 25,
            ClearText = 25,
            Composite = 25,
            CompositeTelephoneMultiple = 25,
            ContactDetail = 25,
            Html = 25,
            IDNumberField = 25,
            ListServerDriven = 25,
            MoneyRan = 25,
            Percentage = 25,
            PhoneNumber = 25,
            Phonenumber = 25,
            QualificationSelection = 25,
            Rating = 25,
            TelelNo = 25,
            YearDateMonth = 25,
            // 26: check box list
            Alerts = 26,
            calculatedLookupMutli = 26,
            CHECKBOXCOMBO = 26,
            CheckboxGroup = 26,
            /// <summary>
            /// CheckBoxList and CheckboxList are 26 and back Enums.SurfaceFieldTypes.CheckBoxList.
            /// CHECKBOXLIST is 90, checkboxList is 91 and CheckBoxListRef is 92.
            /// </summary>
            CheckBoxList = 26,
            CheckboxList = 26,
            CHECKBOXMULTI = 26,
            CheckBoxSetLookup = 26,
            CheckList = 26,
            ControlList = 26,
            ImageLibrary = 26,
            LookupCheckBoxGrp = 26,
            LookupMultiValue = 26,
            lookupText_multiSelectRemarks = 26,
            Multi_Select = 26,
            MultiCheckbox = 26,
            MultiCheckList = 26,
            MultiOption = 26,
            MultipleCheckboxes = 26,
            MultipleChoiceWithRemarks = 26,
            multiSelectCheckbox = 26,
            multiSelectDropDown = 26,
            multiselectdropdown = 26,
            RADIOCOLS = 26,
            RankedLookup = 26,
            Selector = 26,
            TextGrid = 26,
            // 28: controlled field (user control)
            Anatomical = 28,
            BodyMap = 28,
            /// <summary>
            /// Control (28) backs surfaceFieldType.control, enumSurfaceFieldType.MODELDROPDOWN,
            /// Enums.SurfaceFieldTypes.ControlledField, WizardFieldType.ControlField and
            /// SurfaceField.fieldType.DropDownConstant.
            /// </summary>
            Control = 28,
            controlDropdown = 28,
            ControlEvent = 28,
            ControlForm = 28,
            ControllerControl = 28,
            Custom = 28,
            Module = 28,
            ModuleLoader = 28,
            USERCONTROL = 28,
            // 29: label
            CaseStudyLabel = 29,
            Content = 29,
            ContentContainer = 29,
            ContentDirectory = 29,
            ContentType = 29,
            contentType = 29,
            ContentView = 29,
            /// <summary>
            /// Label (29) backs Enums.SurfaceFieldTypes.Label, SurfaceFieldTypes.Content,
            /// WizardFieldType.Label and SurfaceField.fieldType.Label.
            /// </summary>
            Label = 29,
            LookupCategory = 29,
            Popup = 29,
            // 30: multi-select list box
            _fldMultiSelect = 30,
            CustomSelect2 = 30,
            DROPDOWNMULTI = 30,
            DropDownMulti = 30,
            dropDownMulti = 30,
            DropdownMultiple = 30,
            LINECASCADE = 30,
            List = 30,
            LISTBOX = 30,
            ListBox = 30,
            Listbox = 30,
            listBox = 30,
            listbox = 30,
            ListOfValuesMultiple = 30,
            ListSelectMultiSelectBox = 30,
            Lookup_Multi = 30,
            LookupListBox = 30,
            LookupListMultiple = 30,
            LookupMultiSelect = 30,
            LookupMultiValueDropDown = 30,
            LookupTableMulti = 30,
            lookupText_multiSelect = 30,
            ManyToMany = 30,
            MultiList = 30,
            MultiLookUp = 30,
            MultiLoopUp = 30,
            MULTIPICKLIST = 30,
            multipledropdownlist = 30,
            MultipleResponse = 30,
            /// <summary>
            /// MultiSelect (30) backs Enums.SurfaceFieldTypes.MultiSelectBox. Multi_Select with an
            /// underscore is 26, a check box list, and not 30.
            /// </summary>
            MultiSelect = 30,
            Multiselect = 30,
            MultiSelectDropDown = 30,
            MULTISELECTLIST = 30,
            MultiSelectList = 30,
            MultiSelectPicklist = 30,
            Options = 30,
            OptionsList = 30,
            PicklistMulti = 30,
            PickListMultiSelect = 30,
            Selection = 30,
            SelectMany = 30,
            SelectMulti = 30,
            SelectMultiple = 30,
            // field types that have no synonym
            _fldAddPDFPages = 31,
            _fldChooserControl = 32,
            _fldCMSDocLibraryFileChooser = 33,
            _fldExamSpecific_FeedbackList = 34,
            _fldFileUpload = 35,
            _fldFormTemplateValues = 36,
            _fldgMapLocation = 37,
            _fldHTMLSummaryfield = 38,
            _fldLearningMaterialUpload = 39,
            _fldMultiselect = 40,
            _fldOnlineAssessment = 41,
            _fldQuestionnaire = 42,
            _fldReportUpload = 43,
            _fldScoreCard = 44,
            _fldSignature = 45,
            _fldSurfaceList = 46,
            _FldTextArea = 47,
            ACTIONBUTTON = 48,
            ActionTable = 49,
            address = 50,
            AddressCompany = 51,
            AddressPerson = 52,
            AddressPersonOverseas = 53,
            Alpha = 54,
            AlphaNumeric = 55,
            amendLink = 56,
            ApprovedAddressList = 57,
            ApprovedIndividualDCList = 58,
            AttachmentGrid = 59,
            Audit = 60,
            AuditGrid = 61,
            AuditGridDate = 62,
            AUTO = 63,
            AutoComplete = 64,
            autocomplete = 65,
            autocompleteCheck = 66,
            Autonumber = 67,
            AutoNumeric = 68,
            Barcode = 69,
            BigNumber = 70,
            BigText = 71,
            Binary = 72,
            BlockContents = 73,
            boolean = 74,
            ButtonField = 75,
            ButtonOrderDown = 76,
            ButtonOrderUp = 77,
            CalcCurrency = 78,
            CalcDate = 79,
            CalcNumeric = 80,
            CalcPercent = 81,
            CalcTime = 82,
            Calender = 83,
            caps = 84,
            Carousel = 85,
            CascadeLookup = 86,
            CatalogHideDrop = 87,
            Chart = 88,
            ChartData = 89,
            CHECKBOXLIST = 90,
            checkboxList = 91,
            CheckBoxListRef = 92,
            checkboxNoLabel = 93,
            CheckBoxSet = 94,
            CheckBoxYN = 95,
            ChecklistSelect = 96,
            CHECKTEXT = 97,
            CHECKTEXTAREA = 98,
            CHECKTEXTAREACOMBO = 99,
            ChildAppNotesList = 100,
            ChildSurface = 101,
            Childsurface = 102,
            ClientHistory = 103,
            CodeBuilder = 104,
            CollapsingPane = 105,
            ComboGrouping = 106,
            Common = 107,
            CompanyLink = 108,
            CompetencyDetailed = 109,
            CompetencyUnits = 110,
            Confirm_Delete = 111,
            confirmLink = 112,
            Contact = 113,
            ContactDetails = 114,
            ContentHook = 115,
            ContentUploader = 116,
            ControlState = 117,
            Copy = 118,
            CreatedBy = 119,
            CreatedDate = 120,
            CURRENCY = 121,
            Currency = 122,
            CurrencyAUD = 123,
            currencyConvert = 124,
            CurrencyField = 125,
            CurrencyTextbox = 126,
            CustomControl = 127,
            CustomField = 128,
            CustomUpload = 129,
            DataGrid = 130,
            DataLabel = 131,
            DataList = 132,
            DataListConnector = 133,
            dataListViewer = 134,
            DateRange = 135,
            DateTextbox = 136,
            DateTime = 137,
            day = 138,
            DBSEARCH = 139,
            decimalvalue = 140,
            Delimiter = 141,
            Department = 142,
            DependencyAction = 143,
            DetailView = 144,
            DisplayAUD = 145,
            DisplayCurrency = 146,
            DisplayDate = 147,
            DisplayDateTime = 148,
            DisplayDecimal = 149,
            DisplayField = 150,
            DisplayImage = 151,
            DisplayNumber = 152,
            DisplayPoints = 153,
            DisplayText = 154,
            displayText = 155,
            Document = 156,
            DocumentSelect = 157,
            documentView = 158,
            DragDropScale = 159,
            DropDown = 160,
            DropDownList_Altered = 161,
            DROPDOWNLIST_CHECKBOX_LIST = 162,
            DropDownList_Dynamic = 163,
            DropdownManual = 164,
            DropDownTextbox = 165,
            DynamicLookup = 166,
            DynamicLookupWithFormGroupAndControl = 167,
            DynamicLookupWithFormGroupAndCriteria = 168,
            DynamicLookupWithFormGroupCriteriaAndControl = 169,
            DynamicLookupWithProc = 170,
            DynamicLookupWithProcAndControl = 171,
            DynamicLookupWithProcAndTable = 172,
            DynamicLookupWithProcNoControl = 173,
            DynamicOptionBox = 174,
            DynamicTable = 175,
            EditedBy = 176,
            EditedDate = 177,
            editLink = 178,
            email = 179,
            Emailaddress = 180,
            EmployeeLookup = 181,
            EnableLookup = 182,
            EnableMultipleChoice = 183,
            EquationAction = 184,
            ExchangeRate = 185,
            ExpandingPanel = 186,
            FGrid = 187,
            FieldGroupExpandKey = 188,
            FieldGrouping = 189,
            FIELDLABEL = 190,
            Fieldset = 191,
            FieldSetEnd = 192,
            FieldSetStart = 193,
            fieldText = 194,
            FILE = 195,
            FileAttach = 196,
            FileDownload = 197,
            Filehandler = 198,
            FileLibrary = 199,
            FileLink = 200,
            FileList = 201,
            FileMP3 = 202,
            FileMultiple = 203,
            FileOperation = 204,
            FILES = 205,
            FileSingle = 206,
            FilesUpDown = 207,
            fileSurfaceField = 208,
            fileSurfaceMedia = 209,
            fileUpload = 210,
            FileUploader = 211,
            FileUploadGrid = 212,
            folder = 213,
            Font = 214,
            format_filename = 215,
            FormHeader = 216,
            FreeList = 217,
            FreeText = 218,
            frequency = 219,
            FullTextEditor = 220,
            fxFileUpload = 221,
            Gauge = 222,
            GaugePercentage = 223,
            generic = 224,
            GenericRangeMaximum = 225,
            GenericRangeMaximumLookUp = 226,
            GenericRangeMaximumLookUpDD = 227,
            GenericRangeMinimum = 228,
            GenericRangeMinimumLookUp = 229,
            GenericRangeMinimumLookUpDD = 230,
            GenericRef = 231,
            GeometryPoint = 232,
            Google = 233,
            GoogleMap = 234,
            Graph = 235,
            GRID_PLACEHOLDER = 236,
            GridCalender = 237,
            GridHeader = 238,
            GridRow = 239,
            GridRowItem = 240,
            group = 241,
            GroupField = 242,
            Header = 243,
            HeaderImage = 244,
            HEADING = 245,
            Heading = 246,
            HelpText = 247,
            hidden = 248,
            HiddenField = 249,
            HiddenValue = 250,
            HorizontalRule = 251,
            HR = 252,
            html = 253,
            HTML5 = 254,
            HTML_COLUMN = 255,
            HTML_HEADING = 256,
            HTML_INPUT_IMAGE = 257,
            HTML_TEXTBOX_LABEL = 258,
            HTML_TEXTBOX_MULTILINE = 259,
            HtmlBlock = 260,
            htmlTable = 261,
            HyperLink = 262,
            hyperlink = 263,
            HyperlinkNoValidate = 264,
            ID_Number = 265,
            IDNumber = 266,
            iFrame = 267,
            IMAGE_BROWSER = 268,
            ImageBrowser = 269,
            ImageDisplay = 270,
            ImageMultiple = 271,
            ImagePicker = 272,
            ImageSingle = 273,
            ImageUpload = 274,
            IndexedSearch = 275,
            IndicatesCompleteIncomplete = 276,
            Information = 277,
            InfoWindow = 278,
            inlineCheckBox = 279,
            INPUT_TYPE_CHECKBOX = 280,
            InputGauge = 281,
            Int = 282,
            Integer = 283,
            InvitationLink = 284,
            Item = 285,
            ItemList = 286,
            JSON = 287,
            JSONPivot = 288,
            KeyWord = 289,
            label = 290,
            LabelHideShow = 291,
            LabelSpace = 292,
            LableEditable = 293,
            Lang = 294,
            LINE = 295,
            Line = 296,
            LineBreak = 297,
            link = 298,
            LINKFIELDS = 299,
            LiteralText = 300,
            Locked = 301,
            Logo = 302,
            Lookup = 303,
            lookup = 304,
            Lookup_Background = 305,
            lookup_cascade = 306,
            LookupAction = 307,
            LookupCrossSurface = 308,
            LookupDropdown = 309,
            LookupField = 310,
            LookupForeignTable = 311,
            LookupTable = 312,
            LookupTableRadioButtons = 313,
            MAP = 314,
            Map = 315,
            MapCondition = 316,
            Math = 317,
            MemberAttendance = 318,
            MemoHTML = 319,
            Metric = 320,
            Moderation = 321,
            ModifiedBy = 322,
            ModifiedDate = 323,
            ModuleName = 324,
            Money = 325,
            mRadioButtons = 326,
            mRadioButtonsCompare = 327,
            MuliMediaVideo = 328,
            Multi_Checkbox = 329,
            Multi_Lookup = 330,
            Multilabel = 331,
            Multilabelcheckbox = 332,
            MultiLineText = 333,
            MultiLineTxt = 334,
            MultiLookup = 335,
            MultipleChoice = 336,
            MultipleLookup = 337,
            MultiTextbox = 338,
            name = 339,
            NavigateAction = 340,
            NEWLINE = 341,
            Notification = 342,
            Notify = 343,
            NotifyType = 344,
            NumericTextbox = 345,
            Page_Break = 346,
            PalSelector = 347,
            Panel = 348,
            PARAGRAPH = 349,
            Paragraph = 350,
            Party = 351,
            Pass = 352,
            PasswordTxt = 353,
            pdfSignatureForm = 354,
            percentage = 355,
            Personalizer = 356,
            PersonLink = 357,
            PERSONSEARCH = 358,
            Phone = 359,
            PHYSICALSTOCK = 360,
            Pin = 361,
            PLACEHOLDER = 362,
            pnCaseWorker = 363,
            pnClient = 364,
            Points = 365,
            PopUpMessage = 366,
            PortalMultiple = 367,
            PortalSingle = 368,
            ProgressBar = 369,
            QUERY = 370,
            QuickSearch = 371,
            RAD_CALENDAR_INPUT = 372,
            Radio_Boxes = 373,
            RadModelHeading = 374,
            RangeMaximumChar = 375,
            RangeMaximumDate = 376,
            RangeMaximumDecimal = 377,
            RangeMaximumInteger = 378,
            RangeMinimumChar = 379,
            RangeMinimumDate = 380,
            RangeMinimumDecimal = 381,
            RangeMinimumInteger = 382,
            Readonly = 383,
            readOnly = 384,
            rejectLink = 385,
            Relation = 386,
            RelationalField = 387,
            Relationship = 388,
            repeater = 389,
            RepeatingFieldSet = 390,
            RichText = 391,
            RichTextArea = 392,
            RichTextbox = 393,
            SearchBox = 394,
            SearchButton = 395,
            Section_Break = 396,
            SectionGrouping = 397,
            SectionHeader = 398,
            SelectManyRelational = 399,
            SelfReferencing = 400,
            SendEmail = 401,
            SendInvitationLink = 402,
            SEOName = 403,
            Sequence = 404,
            shortText = 405,
            showConfirm = 406,
            Signature = 407,
            signature = 408,
            Skeleton = 409,
            Sketcher = 410,
            Skip = 411,
            Slider = 412,
            SliderImage = 413,
            Spacer = 414,
            SqlStatement = 415,
            Static = 416,
            StaticSection = 417,
            Student_Number = 418,
            Summary = 419,
            SummaryGrid = 420,
            Supporting_Documents = 421,
            SURFACE_ATTACHMENT = 422,
            Surface_Child = 423,
            SURFACE_HEADING = 424,
            SURFACE_SIGNOFF_PROPERTIES = 425,
            SurfaceControl = 426,
            surfaceControl = 427,
            SurfaceDataLink = 428,
            SurfaceGrids = 429,
            SurfaceItemHeaderControl = 430,
            surfaceItemsGrid = 431,
            SurfaceLink = 432,
            surveyGroup = 433,
            tab = 434,
            TabControl = 435,
            TabGrouping = 436,
            Table = 437,
            TABLEGrid = 438,
            Tabs = 439,
            Tags = 440,
            TelerikCalendar = 441,
            TelerikMultilabelCheckbox = 442,
            Template = 443,
            TemplateFields = 444,
            TEXT_CURRENT_USER = 445,
            TextArea = 446,
            Textarea = 447,
            /// <summary>
            /// TextBox here is 448, apart from Textbox, textBox, textbox and TEXTBOX, which are 3.
            /// A stored 3 never equals FieldType.TextBox.
            /// </summary>
            TextBox = 448,
            TEXTBOX_DATETIME = 449,
            TEXTBOX_INVISIBLE = 450,
            TextBoxCurrency = 451,
            TextboxPassword = 452,
            textLong = 453,
            theLabel = 454,
            Time = 455,
            TimeField = 456,
            TimePicker = 457,
            Token = 458,
            TopTen = 459,
            TreeList = 460,
            TreeSelect = 461,
            unlockLink = 462,
            Upload = 463,
            upload = 464,
            uploadImage = 465,
            UploadLink = 466,
            URL = 467,
            Url = 468,
            User_List = 469,
            USER_LOOKUP = 470,
            UseValue = 471,
            VARCHAR = 472,
            VARCHAR_15 = 473,
            VARCHAR_40 = 474,
            VARCHAR_5 = 475,
            VersionedSurfaceLink = 476,
            View = 477,
            viewLink = 478,
            Website = 479,
            WebsiteContent = 480,
            WildCard = 481,
            Workflow = 482,
            WYSIWYG = 483,
            WYSIWYGEditor = 484,
            XMedia = 485,
            XXXYY = 486,
            XXXYYY = 487,
            yearPicker = 488,
            YesNo = 489,
            YESNOUNKNOWN = 490,
            /// <summary>
            /// 491 is the highest FieldType value. The field-type numbers from 1001 upward used by
            /// ElementHeaderType, SurfaceFieldType, SurfaceFieldTypes and the holder enums
            /// therefore never coincide with a FieldType member.
            /// </summary>
            YESNOWITHTRANSFERREDTO = 491
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum ActionField
        {
            /// <summary>
            /// The members are not listed in value order: Setup is 1, Computed is 6 and
            /// Surface_Manual_Code is 5. Only the assigned numbers matter when values are compared
            /// or stored.
            /// </summary>
            Setup = 1,
            Computed = 6,
            Surface_Manual_Code = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum ActionSourceType
        {
            Math = 1,
            /// <summary>
            /// 5 is the item-code action type, equal to ActionType.Item_Code and
            /// ActionType.GenerateCode. SurfaceGridData (8) equals ActionType.Child.
            /// </summary>
            NextAutonumberByUserId = 5,
            SurfaceGridData = 8
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum ActionType
        {
            /// <summary>
            /// Calculation (1) backs constants.SurfaceActionType.Numerical and
            /// oSurfaceActionType.To_Value. Validation and Math are also 1 here, so these names
            /// cannot be told apart once stored.
            /// </summary>
            Calculation = 1,
            Custom = 1,
            Lookup_Action = 1,
            MathmaticalSymbol = 1,
            Math = 1,
            Validation = 1,
            tab_or_section_in_surface = 1,
            Simple = 1,
            /// <summary>
            /// ToggleView and fieldUpdate are both 2. None of the action-type enums here has a
            /// member for 3 or 7.
            /// </summary>
            ToggleView = 2,
            fieldUpdate = 2,
            /// <summary>
            /// Lookup is 4 in ActionType, while SurfaceActionType.Lookup is 5. The same member name
            /// gives a different number depending on which enum it is read from.
            /// </summary>
            Lookup = 4,
            Field = 4,
            REGEXP = 4,
            DatasourceActions = 4,
            PrepopulateField = 4,
            GenerateCode = 5,
            /// <summary>
            /// Item_Code (5) backs sysUserActions.srtAddLinkAutoNo and
            /// CustomSurfaceFieldAction.DoctorIssueNumber. Color_Management also has this value, so
            /// it compares equal to them.
            /// </summary>
            Item_Code = 5,
            Color_Management = 5,
            /// <summary>
            /// Aggregation (6) backs constants.SurfaceActionType.Aggregate and
            /// oSurfaceActionType.Aggregate. The enum holds eight names for 6, so ToString() on a
            /// stored 6 may return any one of them.
            /// </summary>
            Aggregation = 6,
            aggregation = 6,
            Aggregate = 6,
            DataAggregation = 6,
            function = 6,
            UserSessionAssign = 6,
            calc_section = 6,
            Action_Agregation = 6,
            /// <summary>
            /// Child (8) backs constants.SurfaceActionType.SurfaceFieldAggregate and
            /// oSurfaceActionType.To_Field. WizardActionType.Calculation also stores 8, not 1.
            /// </summary>
            Child = 8
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum ButtonActionType
        {
            /// <summary>
            /// The only member, 5, is the item-code action type. It equals ActionType.Item_Code
            /// once both are cast to int.
            /// </summary>
            CloneSurfaceBox = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum CustomAction
        {
            GeneratePatientNumber = 5
        }

        /// <summary>Date type of a date field (surfaceDateTypeId): 1 full date, 2 month and year, 3 year only.</summary>
        public enum DateSelectionType
        {
            /// <summary>
            /// Year is 3, the year-only date type, and matches DateType.Year and
            /// SurfaceDateType.Year.
            /// </summary>
            Year = 3
        }

        /// <summary>Date type of a date field (surfaceDateTypeId): 1 full date, 2 month and year, 3 year only.</summary>
        public enum DateType
        {
            /// <summary>
            /// CUSTOMDATE is 1, the full-date type, the same value as FieldDateType.Date. DateType
            /// has no member for 0.
            /// </summary>
            CUSTOMDATE = 1,
            Month = 2,
            Month_Year = 2,
            Year = 3,
            Year_Only = 3,
            YearOnly = 3,
            Years = 3
        }

        /// <summary>Element header field type (surfaceFieldTypeId).</summary>
        public enum ElementHeaderType
        {
            /// <summary>
            /// 1001 lies outside the FieldType range, which ends at 491, so a field of this type
            /// matches no FieldType name.
            /// </summary>
            StandardParkIndicator = 1001
        }

        /// <summary>Date type of a date field (surfaceDateTypeId): 1 full date, 2 month and year, 3 year only.</summary>
        public enum FieldDateType
        {
            /// <summary>
            /// Date is 1, the full-date type, while FieldType.Date is 7. The two are separate
            /// codes.
            /// </summary>
            Date = 1
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum FormActionType
        {
            /// <summary>
            /// Validation is 5 here, while ActionType.Validation and SurfaceActionType.Validation
            /// are 1. A value saved under FormActionType.Validation does not equal the others.
            /// </summary>
            SaveAction = 1,
            PostSaveAction = 6,
            Validation = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum GenerateField
        {
            /// <summary>
            /// ExamNumber is 5, the item-code action type, the same number as ActionType.Item_Code.
            /// </summary>
            ExamNumber = 5
        }

        /// <summary>Yes / no.</summary>
        public enum Generic
        {
            /// <summary>
            /// No is 0, so default(Generic) and an unset field of this type read as No. Yes is 1.
            /// </summary>
            No = 0,
            Yes = 1
        }

        /// <summary>Grid edit type (oSurfaceGridOptions.surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum GridEditType
        {
            /// <summary>
            /// All three names are 3, the whole-grid edit type. SurfaceGridEditType.INLINE is 1
            /// while InlineForm here is 3.
            /// </summary>
            InlineForm = 3,
            SurfaceGrid = 3,
            Wizard = 3
        }

        /// <summary>Module (oModule.recId, oNote.moduleId): 1 surfaces.</summary>
        public enum Module
        {
            /// <summary>
            /// Every member is 1, so any of these names compares equal to the module value 1.
            /// </summary>
            Administrator = 1,
            AuthoringandModeration = 1,
            Capture = 1,
            Content = 1,
            Entity = 1,
            EntityNoteLink = 1,
            ExaminationInspector = 1,
            Medsurfaces = 1,
            SURFACE = 1,
            Surface = 1,
            surface = 1,
            Surface_Form = 1,
            SurfaceModule = 1,
            Surfaces = 1
        }

        /// <summary>Note type (oNote.typeId): 1 note written by a user, 2 system log.</summary>
        public enum ModuleType
        {
            /// <summary>
            /// Surface is 1, the note type for a note written by a user, the same number as
            /// NoteType.Note.
            /// </summary>
            Surface = 1
        }

        /// <summary>Module (oModule.recId, oNote.moduleId): 1 surfaces.</summary>
        public enum Modules
        {
            Utils = 1
        }

        /// <summary>Note type (oNote.typeId): 1 note written by a user, 2 system log.</summary>
        public enum NoteType
        {
            /// <summary>
            /// 1 is a note written by a user and 2 a system log. NoteModule.NoteType.Group_Note
            /// takes Note, so it is 1.
            /// </summary>
            Note = 1,
            UserGenerated = 1,
            Collaboration = 1,
            Internal = 1,
            AuditTrail = 1,
            Administrator = 1,
            /// <summary>
            /// Every member from Actions on is 2. SurfaceItemEdit, SurfaceItemEdited and
            /// SurfaceItemSaved all store the same number.
            /// </summary>
            Actions = 2,
            ALERT = 2,
            saved = 2,
            updated = 2,
            SurfaceCreated = 2,
            SurfaceEdited = 2,
            SurfaceItemCreated = 2,
            SurfaceItemEdit = 2,
            SurfaceItemEdited = 2,
            SurfaceItemSaved = 2,
            SurfaceLog = 2,
            System = 2
        }

        /// <summary>Patient type (Session["PatientType"]).</summary>
        public enum PatientType
        {
            /// <summary>
            /// PatientType has four values. ADULT_PATIENT and BABY_PATIENT have the same numbers as
            /// PatientTypes.Adult and PatientTypes.Child. Com (3) and Peds (4) have no counterpart
            /// there.
            /// </summary>
            ADULT_PATIENT = 1,
            BABY_PATIENT = 2,
            Com = 3,
            Peds = 4
        }

        /// <summary>Patient type (Session["PatientType"]).</summary>
        public enum PatientTypes
        {
            /// <summary>
            /// Adult is 1 and Child is 2, the same numbers as ADULT_PATIENT and BABY_PATIENT.
            /// PatientTypes.Child is unrelated to ActionType.Child, which is 8.
            /// </summary>
            Adult = 1,
            Child = 2
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum QueryAction
        {
            /// <summary>
            /// PopulateNextExamDocNo is 5, the item-code action type.
            /// </summary>
            PopulateNextExamDocNo = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceAction
        {
            /// <summary>
            /// ToggleViewAction is 2, the same value as ActionType.ToggleView and
            /// actionType.ToggleView.
            /// </summary>
            ToggleViewAction = 2
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceActionOption
        {
            /// <summary>
            /// Calculations is 1 and AggregateOn is 6, the calculation and sum-aggregation action
            /// types.
            /// </summary>
            Calculations = 1,
            AggregateOn = 6
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceActionType
        {
            /// <summary>
            /// Formula through Validation are all 1. Overkill is one of the names for 1 and is used
            /// as it stands.
            /// </summary>
            Formula = 1,
            Overkill = 1,
            Calculate = 1,
            CALCULATION = 1,
            Sql = 1,
            Validation = 1,
            /// <summary>
            /// Lookup is 5 in this enum, the item-code type, while ActionType.Lookup is 4.
            /// </summary>
            SearchDisplay = 5,
            SYSTEMFIELD = 5,
            Lookup = 5,
            SystemGenerated = 5,
            ItemCap = 5,
            Aggregation = 6,
            Aggregate = 6,
            SUM = 6,
            SqlAgg = 6,
            FieldValueAssignment = 6,
            /// <summary>
            /// Other is 8, the field-aggregates action type, the same number as ActionType.Child.
            /// </summary>
            Other = 8
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceActionTypes
        {
            /// <summary>
            /// Toggle is 2, DataSync is 5 and both aggregation names are 6. Both Calculations and
            /// CalculatedField are 1.
            /// </summary>
            Calculations = 1,
            CalculatedField = 1,
            Toggle = 2,
            DataSync = 5,
            Aggregation = 6,
            AggregationField = 6
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceFieldAction
        {
            /// <summary>
            /// Filter is 2, the toggle-view action type. The name does not make it a separate
            /// action.
            /// </summary>
            Filter = 2
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum SurfaceFieldActionType
        {
            /// <summary>
            /// MathsFunction is 1 and AggregateFunction is 6.
            /// </summary>
            MathsFunction = 1,
            AggregateFunction = 6
        }

        /// <summary>Field types (surfaceFieldTypeId), the values of FieldType.</summary>
        public enum SurfaceFieldType
        {
            /// <summary>
            /// Date, Attachment and ChildSurface cast FieldType members, giving 7, 12 and 11. Data
            /// and Module are given as bare numbers above the FieldType range.
            /// </summary>
            Date = (int)FieldType.Date,
            Attachment = (int)FieldType.Attachment,
            ChildSurface = (int)FieldType.Grid,
            /// <summary>
            /// Data (1002) and Module (1003) do not occur in FieldType. Casting them to FieldType
            /// gives a value with no name.
            /// </summary>
            Data = 1002,
            Module = 1003
        }

        /// <summary>Field types (surfaceFieldTypeId), the values of FieldType.</summary>
        public enum SurfaceFieldTypes
        {
            /// <summary>
            /// Content is FieldType.Label (29). InformationIcon (1004) and YouTubeVideo (1005) are
            /// numbers of their own.
            /// </summary>
            Content = (int)FieldType.Label,
            InformationIcon = 1004,
            YouTubeVideo = 1005
        }

        /// <summary>Grid edit type (oSurfaceGridOptions.surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum SurfaceGridEditState
        {
            /// <summary>
            /// Edit is 3, the whole-grid edit type, matching SurfaceGridEditType.Edit.
            /// </summary>
            Edit = 3
        }

        /// <summary>Grid edit type (oSurfaceGridOptions.surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum SurfaceGridEditType
        {
            /// <summary>
            /// 1 is the form edit type. uiControlEnums.GridEditType.NormalPopUpGrid and
            /// oSurfaceGridEditType.Edit.Modal are cast from Form, so both are 1.
            /// </summary>
            Form = 1,
            Full = 1,
            ScreenForm = 1,
            OpenForm = 1,
            FormSingle = 1,
            edittable = 1,
            PopUp = 1,
            ShowOnFormCustom = 1,
            NAVIGATE = 1,
            editFormPanel = 1,
            /// <summary>
            /// INLINE in capitals is 1, the form type, while Inline and InlineEdit are 3. Casing
            /// decides which edit type a name means.
            /// </summary>
            INLINE = 1,
            POPUP = 1,
            Modal = 1,
            NameModal = 1,
            Child = 1,
            EditForm = 1,
            /// <summary>
            /// Surface is 1 here, a grid edit type. FieldType.Surface is 11, a field type.
            /// </summary>
            Surface = 1,
            ElementEdit = 1,
            /// <summary>
            /// Row (2) is the row edit type. TOGGLE_ONLY and editLine also store 2.
            /// </summary>
            Row = 2,
            OnRowControlForm = 2,
            InlineRows = 2,
            rowEdit = 2,
            GridRow = 2,
            GridRowEdit = 2,
            TOGGLE_ONLY = 2,
            editLine = 2,
            ROW = 2,
            /// <summary>
            /// Grid (3) backs TypeSurfaceGridEditType.EditableGrid,
            /// eSurfaceGridEditDisplayType.Expand, gridEdittypes.BatchEdit,
            /// surfaceGridEditTypes.BatchEdit, oSurfaceGridEditType.Inline,
            /// oSurfaceApp.GridEditType.allRows, AdminSurfaceGridEditType.SavePerPage,
            /// SurfaceGridEditEnum.OnLoad and oSurfaceGridEditTypeEnum.Batch.
            /// enums.SurfaceAppGridEditType.None is 0, which has no name here.
            /// </summary>
            Grid = 3,
            GridCellForm = 3,
            InlineGrid = 3,
            gridEdit = 3,
            AllInGrid = 3,
            GridRowPopup = 3,
            GRID_ONLY = 3,
            editGrid = 3,
            GRID = 3,
            Inline = 3,
            InlineEdit = 3,
            DataBind = 3,
            Detail = 3,
            EditDetailsInPlace = 3,
            bulk = 3,
            BatchEdit = 3,
            Edit = 3,
            editType = 3
        }

        /// <summary>Grid edit type (oSurfaceGridOptions.surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum SurfaceGridType
        {
            /// <summary>
            /// popup is 3, the whole-grid type, while SurfaceGridEditType.PopUp is 1. The two names
            /// differ in case and in value.
            /// </summary>
            popup = 3
        }

        /// <summary>Grid edit type (oSurfaceGridOptions.surfaceGridEditTypeId): 1 form (pop-up), 2 row, 3 whole grid.</summary>
        public enum SurfaceGridUserOptions
        {
            /// <summary>
            /// AnyUser is 3, a grid edit type value, not a user type.
            /// </summary>
            AnyUser = 3
        }

        /// <summary>Note type (oNote.typeId): 1 note written by a user, 2 system log.</summary>
        public enum SurfaceType
        {
            /// <summary>
            /// ManicPanic is 2, the system-log note type, the same number as NoteType.System.
            /// </summary>
            ManicPanic = 2
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum SystemUserType
        {
            /// <summary>
            /// SystemAdmin is 1, which UserType names User. SuperUser is 5, the same number as
            /// UserType.Mimic.
            /// </summary>
            SystemAdmin = 1,
            User = 2,
            SuperUser = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum TaskAutoLookup
        {
            /// <summary>
            /// NextAvailableCode is 5, the item-code action type.
            /// </summary>
            NextAvailableCode = 5
        }

        /// <summary>Template type (oTemplate.templateTypeId).</summary>
        public enum TemplateType
        {
            /// <summary>
            /// EmailTemplate is 1 and is the only template type named.
            /// </summary>
            EmailTemplate = 1
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum UserAccessLevel
        {
            /// <summary>
            /// Restricted is 1, the end-user level.
            /// </summary>
            Restricted = 1
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum UserGroupType
        {
            /// <summary>
            /// Administrator is 1 here, while UserType.Administrator is 4.
            /// </summary>
            Administrator = 1
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum UserType
        {
            /// <summary>
            /// 1 is the end user. uiControlEnums.Accesslevel.Self takes User, so it is 1.
            /// </summary>
            Patient = 1,
            User = 1,
            Student = 1,
            Teacher = 1,
            IxrotorAdmin = 1,
            SystemUser = 1,
            Owner = 1,
            /// <summary>
            /// Staff (2) backs SurfaceAccessType.Admin, so the wizard user type called Admin stores
            /// 2, not 4.
            /// </summary>
            Staff = 2,
            Nurse = 2,
            OrgUser = 2,
            Scheme = 2,
            Web = 2,
            /// <summary>
            /// Proxy is the only name for 3 in UserType. userType.accountLevel is 3 as well.
            /// </summary>
            Proxy = 3,
            Admin = 4,
            /// <summary>
            /// Administrator is 4 and backs oUser.MivelinUserType.sheriff,
            /// TypeUserType.Administrator and xEnumerations.UserType.External. The library's
            /// _enum.UserType.Administrator is 1, so the two administrators never match.
            /// </summary>
            Administrator = 4,
            /// <summary>
            /// Mimic (5) backs MivelinUserType.palAdmin, TypeUserType.Anonymous,
            /// uiControlEnums.Accesslevel.Mimic, enumUserSecurityLevel.CANDIDATE and
            /// xEnumerations.UserType.Mimic. A user of this type acts with the access of
            /// mimicUserType.
            /// </summary>
            Mimic = 5,
            Client = 5,
            Applicant = 5,
            ExternalStudent = 5
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum UserTypes
        {
            /// <summary>
            /// Management is 5, the mimic user type.
            /// </summary>
            Management = 5
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum WizardActionType
        {
            /// <summary>
            /// Calculation is 8 in this enum, the field-aggregates type, while Formula (1) matches
            /// ActionType.Calculation.
            /// </summary>
            Formula = 1,
            AutoNumber = 5,
            Aggregation = 6,
            Calculation = 8
        }

        /// <summary>Field types of a wizard (surfaceFieldTypeId), the values of FieldType.</summary>
        public enum WizardFieldType
        {
            /// <summary>
            /// Each member copies a FieldType value through a cast: 1, 2, 4, 5, 11, 13, 14, 16, 28
            /// and 29.
            /// </summary>
            TabGroup = (int)FieldType.Tab,
            Group = (int)FieldType.Group,
            Number = (int)FieldType.Number,
            Decimal = (int)FieldType.Decimal,
            SurfaceGrid = (int)FieldType.Grid,
            RelationalField = (int)FieldType.relationalDropdown,
            CalculatedField = (int)FieldType.Calculation,
            GroupHeader = (int)FieldType.GroupHeading,
            ControlField = (int)FieldType.Control,
            Label = (int)FieldType.Label
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum actionType
        {
            /// <summary>
            /// ToggleView is 2. The name differs from ActionType only by the first letter's case.
            /// </summary>
            ToggleView = 2
        }

        /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
        public enum eSurfaceActionType
        {
            /// <summary>
            /// arithmetic is 1 and aggregation is 6.
            /// </summary>
            arithmetic = 1,
            aggregation = 6
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum eUser
        {
            /// <summary>
            /// patient is 1 here, while userType.patient is 5. The same name gives different user
            /// types in the two enums.
            /// </summary>
            patient = 1
        }

        /// <summary>Module (oModule.recId, oNote.moduleId): 1 surfaces.</summary>
        public enum oModule
        {
            /// <summary>
            /// SurfaceApp is 1, the only module value used.
            /// </summary>
            SurfaceApp = 1
        }

        /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
        public enum userType
        {
            /// <summary>
            /// client is 1 and accountLevel is 3. patient and MimicUser are 5, the mimic type,
            /// unlike eUser.patient and UserType.Patient, which are 1.
            /// </summary>
            client = 1,
            accountLevel = 3,
            patient = 5,
            MimicUser = 5
        }

        /// <summary>Date type of a date field (surfaceDateTypeId): 1 full date, 2 month and year, 3 year only. Constants rather than an enum, because the code also reads
        /// the nested dateType from it.</summary>
        public static class SurfaceDateType
        {
            /// <summary>
            /// Constants of type int compare with surfaceDateTypeId and initialize enum members
            /// without a cast. oDataTypeDate.year is set straight from Year. 2 is month and year.
            /// </summary>
            public const int MonthYear = 2;
            public const int MonthAndYear = 2;
            public const int mmyyOnly = 2;
            public const int month = 2;
            public const int _Month = 2;
            public const int _EpiDateMONTH = 2;
            /// <summary>
            /// Year and the constants after it are 3, year only.
            /// </summary>
            public const int Year = 3;
            public const int year = 3;
            public const int _Year = 3;
            public const int yyyyOnly = 3;
            public const int EpiDateYEAR = 3;

            /// <summary>Date type of a date field (surfaceDateTypeId): 1 full date, 2 month and year, 3 year only.</summary>
            public enum dateType
            {
                /// <summary>
                /// monthYear is 2 and yearOnly is 3, the same numbers as the constants above.
                /// </summary>
                monthYear = 2,
                yearOnly = 3
            }
        }

        /// <summary>Surface field settings.</summary>
        public static class SurfaceField
        {
            /// <summary>Action type of a surface field or action (actionType): 1 calculation, 2 toggle view, 4 procedure lookup, 5 item code, 6 sum aggregation, 8 field aggregates.</summary>
            public enum fieldActionType
            {
                /// <summary>
                /// Calculation is 1 and Aggregation is 6.
                /// </summary>
                Calculation = 1,
                Aggregation = 6
            }

            /// <summary>Field types (surfaceFieldTypeId), the values of FieldType.</summary>
            public enum fieldType
            {
                /// <summary>
                /// Each member copies a FieldType value through a cast. DropDownList is 13 and
                /// DropDownConstant is 28, not the 6 and 9 of the same names in FieldType.
                /// </summary>
                Tab = (int)FieldType.Tab,
                GroupingStart = (int)FieldType.Group,
                DigitsOnly = (int)FieldType.Number,
                Decimal = (int)FieldType.Decimal,
                SurfaceGrid = (int)FieldType.Grid,
                DropDownList = (int)FieldType.relationalDropdown,
                TextHidden = (int)FieldType.Calculation,
                GroupingHeadingStart = (int)FieldType.GroupHeading,
                DropDownConstant = (int)FieldType.Control,
                Label = (int)FieldType.Label
            }
        }

        /// <summary>User permission levels.</summary>
        public static class UserPermissionLevel
        {
            /// <summary>User type (oUser.userType, mimicUserType, access levels): 1 end user, 2 staff, 3 senior staff, 4 administrator, 5 mimic.</summary>
            public enum levelType
            {
                /// <summary>
                /// user is 2, which UserType names Staff. It is not the end-user value 1.
                /// </summary>
                user = 2
            }
        }
    }
}
