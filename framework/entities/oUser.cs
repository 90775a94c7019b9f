using System;

namespace framework_business
{
    /// <summary>
    /// A user of the program: stored in pal_user; the signed-in user is kept in Session["user"].
    /// userType and mimicUserType are pNums.UserType values; a user of the mimic type (5) acts with
    /// the access of mimicUserType.
    /// </summary>
    [Serializable]
    public class oUser
    {
        public int recId { get; set; }
        public string name { get; set; } = string.Empty;
        public string surname { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public string userDisplay { get; set; } = string.Empty;
        public int userType { get; set; }
        public int mimicUserType { get; set; }
        /// <summary>The setup (oSetup.code) the user belongs to.</summary>
        public string customerCode { get; set; } = string.Empty;
        public bool isActive { get; set; }

        /// <summary>User types (userType values) under the names the internal moderation grid uses.</summary>
        public enum MivelinUserType
        {
            /// <summary>The type whose rows are linked to users (the user-link column).</summary>
            sheriff = (int)pNums.UserType.Administrator,
            /// <summary>The mimic type: acts with the access of mimicUserType.</summary>
            palAdmin = (int)pNums.UserType.Mimic
        }
    }

    /// <summary>
    /// The shared, read-only view of a user: read from pal_vUserShared.
    /// </summary>
    [Serializable]
    public class ovUserShared
    {
        public int recId { get; set; }
        public string name { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public string userDisplay { get; set; } = string.Empty;
    }
}
