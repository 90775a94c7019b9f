using System;
using System.Collections.Generic;

namespace framework_business
{
    /// <summary>
    /// The details of a collaboration log entry, handed to examHandler.ReturnCollaborationDetail:
    /// a message, the caption/value lines in the order added, and optional HTML blocks.
    /// </summary>
    [Serializable]
    public class oCollabDetailParcel
    {
        public string collabMsg { get; set; } = string.Empty;
        [NotMapped]
        public Dictionary<string, string> collabLines { get; set; } = new Dictionary<string, string>();
        public string collabMsgBlock { get; set; } = string.Empty;
        public string collabMsgExtra { get; set; } = string.Empty;
    }
}
