using System;

namespace framework_business
{
    /// <summary>
    /// A canvas (a page of surfaces): stored in pal_canvas.
    /// </summary>
    [Serializable]
    public class oCanvas
    {
        public int recId { get; set; }
        public string name { get; set; } = string.Empty;
        public string display { get; set; } = string.Empty;
    }

    /// <summary>
    /// A block of HTML content shown by a content field: stored in pal_content.
    /// </summary>
    [Serializable]
    public class oContent
    {
        public int recId { get; set; }
        public string contentHTML { get; set; } = string.Empty;
    }

    /// <summary>
    /// A template (e.g. an e-mail template, pNums.TemplateType): stored in pal_template.
    /// </summary>
    [Serializable]
    public class oTemplate
    {
        public int recId { get; set; }
        public int templateTypeId { get; set; }
        public string templateName { get; set; } = string.Empty;
        public string templateContent { get; set; } = string.Empty;
    }

    /// <summary>
    /// An image map drawn on a surface item: stored in pal_imageMap.
    /// </summary>
    [Serializable]
    public class oImageMap
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
        public bool isActive { get; set; }
    }

    /// <summary>
    /// An e-mail to send.
    /// </summary>
    [Serializable]
    public class oEmail
    {
        public string fromAddress { get; set; } = string.Empty;
        public string toAddress { get; set; } = string.Empty;
        public string bccAddress { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
    }
}
