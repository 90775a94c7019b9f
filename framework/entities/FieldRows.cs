using System;
using System.Data;

namespace framework_business
{
    /// <summary>
    /// Reads the int columns the row filters compare; a NULL (or missing) value reads as 0.
    /// </summary>
    internal static class RowValue
    {
        internal static int Int(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
                return 0;
            return Convert.ToInt32(row[column]);
        }
    }

    /// <summary>
    /// Matches the stored values (oSurfaceFieldData rows) of one field, _recId.
    /// The base of the per-field-type row filters of the form.
    /// </summary>
    public class FieldDataRowFilter
    {
        /// <summary>The recId of the field whose values are matched.</summary>
        public int _recId { get; set; }

        /// <summary>True for a value row of the field _recId.</summary>
        protected bool MatchesFieldRecord(DataRow row)
        {
            return RowValue.Int(row, "surfaceFieldID") == _recId;
        }
    }

    /// <summary>Matches the stored value of a label field.</summary>
    public class ComputedFieldRow : FieldDataRowFilter
    {
        /// <summary>The label's value of the item itself.</summary>
        public Func<DataRow, bool> MatchesLinkLabelRecord { get { return MatchesFieldRecord; } }
        /// <summary>The label's value of a linked surface.</summary>
        public Func<DataRow, bool> MatchesLabelRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a text box.</summary>
    public class TextFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesTextRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a number box.</summary>
    public class IntegerFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesNumberRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a decimal box.</summary>
    public class DecimalFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesDecimalRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a pick list.</summary>
    public class PicklistFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesPicklistRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored values of a multi-select list.</summary>
    public class MultiSelectFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesPicklistValue { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a date box.</summary>
    public class DateFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesPicklistItem { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a check box.</summary>
    public class CheckBoxFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesCheckboxRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a radio button list.</summary>
    public class RadioFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesRadioRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a captcha field.</summary>
    public class CaptionRecordFilter : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesCaptionRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of an address field.</summary>
    public class AddressFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesAddressRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of a check box list, in either of its views.</summary>
    public class CharValueFilter : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesCharValue { get { return MatchesFieldRecord; } }
        public Func<DataRow, bool> MatchesCharValueAlternate { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored value of an image field.</summary>
    public class ImageFieldRow : FieldDataRowFilter
    {
        public Func<DataRow, bool> MatchesImageValue { get { return MatchesFieldRecord; } }
    }

    /// <summary>
    /// A custom (action) field: _recId is the field, _actionSource the field its action reads.
    /// </summary>
    public class ActionFieldFilter : FieldDataRowFilter
    {
        /// <summary>The recId of the source field of the action (0 for none).</summary>
        public int _actionSource;

        /// <summary>True for the field row (oSurfaceField) of the action's source field.</summary>
        public Func<DataRow, bool> MatchesActionSourceRecord
        {
            get { return row => RowValue.Int(row, "recId") == _actionSource; }
        }

        /// <summary>True for a stored value row of the action field itself.</summary>
        public Func<DataRow, bool> MatchesActionFieldRecord { get { return MatchesFieldRecord; } }
    }

    /// <summary>Matches the stored values of an action's source field, _srcRecId.</summary>
    public class AggregateFieldRow
    {
        public int _srcRecId { get; set; }

        public Func<DataRow, bool> MatchesSourceFieldRecord
        {
            get { return row => RowValue.Int(row, "surfaceFieldID") == _srcRecId; }
        }
    }

    /// <summary>Matches the stored values of a lookup action's source field, _recIdL.</summary>
    public class LookupFieldRow
    {
        public int _recIdL { get; set; }

        public Func<DataRow, bool> MatchesSourceRecord
        {
            get { return row => RowValue.Int(row, "surfaceFieldID") == _recIdL; }
        }
    }

    /// <summary>
    /// Holds the field a relational label reads; matches the field rows of that field's action source.
    /// </summary>
    public class ActionSourceFilter
    {
        public oSurfaceField sourceField { get; set; }

        /// <summary>True for the field row (oSurfaceField) whose recId is sourceField.actionSource.</summary>
        public Func<DataRow, bool> MatchesActionSource
        {
            get { return row => sourceField != null && RowValue.Int(row, "recId") == sourceField.actionSource; }
        }
    }

    /// <summary>
    /// Holds a field while its stored value is looked up; matches its value row.
    /// </summary>
    public class FieldBinder
    {
        public oSurfaceField field { get; set; }

        /// <summary>True for a stored value row (oSurfaceFieldData) of field.</summary>
        public Func<DataRow, bool> MatchesValue
        {
            get { return row => this.field != null && RowValue.Int(row, "surfaceFieldID") == this.field.recId; }
        }
    }

    /// <summary>
    /// The item (surface item recId) a grid row is saved to; 0 until the row's item is known or saved.
    /// </summary>
    public class ItemClosure
    {
        public int itemId { get; set; }
    }

    /// <summary>
    /// The same holder under the name the internal moderation form uses.
    /// </summary>
    public class SurfaceItemHolder : ItemClosure
    {
    }

    /// <summary>
    /// One field (_recId) of a grid row saved to the item aou; _actionSource is the field its action reads.
    /// </summary>
    public class ItemFieldClosure
    {
        public ItemClosure aou { get; set; }
        public int _recId { get; set; }
        /// <summary>The recId of the source field of the action (0 for none).</summary>
        public int _actionSource;

        /// <summary>True for a stored value row (oSurfaceFieldData) of this field and this row's item.</summary>
        public Func<DataRow, bool> MatchesItemField
        {
            get
            {
                return row => RowValue.Int(row, "surfaceFieldID") == _recId
                    && RowValue.Int(row, "surfaceItemId") == (aou != null ? aou.itemId : 0);
            }
        }

        /// <summary>True for the field row (oSurfaceField) of the action's source field.</summary>
        public Func<DataRow, bool> MatchesItemSourceField
        {
            get { return row => RowValue.Int(row, "recId") == _actionSource; }
        }
    }

    /// <summary>
    /// The same field context under the names the internal moderation form uses: item is aou.
    /// </summary>
    public class FieldContext2 : ItemFieldClosure
    {
        public SurfaceItemHolder item
        {
            get { return aou as SurfaceItemHolder; }
            set { aou = value; }
        }

        /// <summary>True for the field row (oSurfaceField) of the action's source field.</summary>
        public Func<DataRow, bool> MatchesItemActionSource { get { return MatchesItemSourceField; } }
    }

    /// <summary>
    /// A two-source calculation (e.g. divide) of the field aox: its first source is aox._actionSource,
    /// its second src2FieldId.
    /// </summary>
    public class ActionCalculationBinding
    {
        public ItemFieldClosure aox { get; set; }
        /// <summary>The recId of the second source field (0 for none).</summary>
        public int src2FieldId;

        /// <summary>True for the field rows (oSurfaceField) of either source field.</summary>
        public Func<DataRow, bool> MatchesSecondSource
        {
            get
            {
                return row =>
                {
                    int recId = RowValue.Int(row, "recId");
                    return (aox != null && recId == aox._actionSource) || recId == src2FieldId;
                };
            }
        }
    }

    /// <summary>
    /// The same calculation under the names the internal moderation form uses: itemFilter is aox.
    /// </summary>
    public class LookupCalculationContext : ActionCalculationBinding
    {
        public FieldContext2 itemFilter
        {
            get { return aox as FieldContext2; }
            set { aox = value; }
        }

        public Func<DataRow, bool> MatchesSecondarySource { get { return MatchesSecondSource; } }
    }
}
