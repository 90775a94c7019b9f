using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using framework_library;

namespace framework_business
{
    /// <summary>
    /// Extension methods the surfaces call on web controls, list items, tables and strings.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Adds the class name to the control's CssClass unless it is there already.
        /// </summary>
        public static void AddCssClass(this WebControl control, string className)
        {
            List<string> classes = CssClasses(control);
            if (!classes.Contains(className)) classes.Add(className);
            control.CssClass = string.Join(" ", classes);
        }

        /// <summary>
        /// Removes the class name from the control's CssClass.
        /// </summary>
        public static void RemoveCssClass(this WebControl control, string className)
        {
            control.CssClass = string.Join(" ", CssClasses(control).Where(c => c != className));
        }

        private static List<string> CssClasses(WebControl control)
        {
            return (control.CssClass ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The selected items of a list.
        /// </summary>
        public static IEnumerable<ListItem> GetSelectedItems(this ListItemCollection items)
        {
            return items.Cast<ListItem>().Where(i => i.Selected);
        }

        /// <summary>
        /// The rows of the table as objects of the type (utils.ConvertDataTableToList).
        /// </summary>
        public static ArrayList ConvertDataTableToList(this DataTable table, Type type)
        {
            return utils.ConvertDataTableToList(table, type);
        }

        /// <summary>
        /// The date the text holds (utils.formatStringToDate).
        /// </summary>
        public static DateTime formatStringToDate(this string value)
        {
            return utils.formatStringToDate(value);
        }
    }

    /// <summary>
    /// The CSS-class helpers under the name two surfaces call them by
    /// (webControlsExtensions.AddCssClass(button, "btn-success")): they are Extensions' methods.
    /// Plain static methods, so that control.AddCssClass(...) stays unambiguous.
    /// </summary>
    public static class webControlsExtensions
    {
        /// <summary>
        /// Extensions.AddCssClass.
        /// </summary>
        public static void AddCssClass(WebControl control, string className)
        {
            Extensions.AddCssClass(control, className);
        }

        /// <summary>
        /// Extensions.RemoveCssClass.
        /// </summary>
        public static void RemoveCssClass(WebControl control, string className)
        {
            Extensions.RemoveCssClass(control, className);
        }
    }
}
