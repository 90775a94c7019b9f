namespace Telerik.Web.UI { }
