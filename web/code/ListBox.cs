using System.Web.UI.WebControls;

namespace site
{
    /// <summary>
    /// a list box for the surfaces' column filters: Mono's ListBox.GetSelectedIndices throws
    /// (NullReferenceException) while the list has no items, where .NET's returns an empty array;
    /// the grids ask an empty filter list for its selection (before its first bind, or when no row
    /// has a value), so this one answers as .NET does
    /// </summary>
    public class ListBox : System.Web.UI.WebControls.ListBox
    {
        public override int[] GetSelectedIndices()
        {
            return Items.Count == 0 ? new int[0] : base.GetSelectedIndices();
        }
    }
}
