using System;

namespace framework_business
{
    /// <summary>
    /// A patient complaint linked to a surface item: stored in pal_medicalPatientComplaints.
    /// </summary>
    [Serializable]
    public class oMedicalPatientComplaints
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    /// <summary>
    /// A patient diagnosis linked to a surface item: stored in pal_medicalPatientDiagnosis.
    /// </summary>
    [Serializable]
    public class oMedicalPatientDiagnosis
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    /// <summary>
    /// A procedure booking linked to a surface item: stored in pal_medicalPatientProcedureBooking.
    /// </summary>
    [Serializable]
    public class oMedicalPatientProcedureBooking
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    /// <summary>
    /// A visit (sign in / sign out) of a surface item: stored in pal_medicalPatientVisitLog.
    /// A signOutDate whose year is not above 1900 means still signed in.
    /// </summary>
    [Serializable]
    public class oMedicalPatientVisitLog
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
        public DateTime signInDate { get; set; }
        public DateTime signOutDate { get; set; }
    }
}
