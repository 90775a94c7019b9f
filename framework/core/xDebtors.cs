using System;

namespace framework_business
{
    /// <summary>
    /// Hands a surface item over to the debtors' enquiry page.
    /// </summary>
    public static class xDebtors
    {
        /// <summary>
        /// The account for the enquiry page (/pages/enquiry reads it from Session["account"]): the
        /// item of the surface with the recId (pal_surfaceItem); an empty item when there is none.
        /// The user is the one it is opened for; reading the item does not depend on it.
        /// </summary>
        public static oSurfaceItem SetAccountItem(int surfaceItemId, int surfaceId, oUser user)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId,surfaceId", surfaceItemId + "," + surfaceId, "", "pal_", false))
                return item;
            return new oSurfaceItem();
        }
    }
}
