using System;

namespace framework_business
{
    /// <summary>
    /// The installation's setup: stored in pal_setup. code names the customer (e.g. "STUD-1").
    /// </summary>
    [Serializable]
    public class oSetup
    {
        public int recId { get; set; }
        public string code { get; set; } = string.Empty;
        public bool vatRegistered { get; set; }
        /// <summary>VAT rate in percent.</summary>
        public decimal vatRate { get; set; }
    }
}
