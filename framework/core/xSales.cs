using System;

namespace framework_business
{
    /// <summary>
    /// Hands a surface item over to the sales page.
    /// </summary>
    public static class xSales
    {
        /// <summary>
        /// The sales contact for the sales page (/pages/sales reads it from Session["sales"]): the
        /// surface item (pal_surfaceItem) with the recId; an empty item when there is none.
        /// </summary>
        public static oSurfaceItem SetSalesContact(int surfaceItemId)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false))
                return item;
            return new oSurfaceItem();
        }
    }
}
