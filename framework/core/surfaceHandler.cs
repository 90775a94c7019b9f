using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace framework_business
{
    /// <summary>
    /// Builds the control files of surfaces.
    /// </summary>
    public static class surfaceHandler
    {
        /// <summary>
        /// Writes a surface's control file, surfacePath + surface.name + ".ascx" (e.g.
        /// ~/controls/surface/Notes.ascx), from its module's template control (templatePath, e.g.
        /// ~/controls/ + module.control), so that LoadControl finds it. Each "{surfaceName}" and
        /// "{surfaceId}" in the template becomes the surface's name and recId. An existing control
        /// file is left as it is unless overwrite is true.
        /// </summary>
        public static void BuildSurfaceAppTemplate(oSurface surface, string templatePath, string surfacePath, bool overwrite = false)
        {
            string target = MapPath(surfacePath + surface.name + ".ascx");
            if (File.Exists(target) && !overwrite) return;
            string template = File.ReadAllText(MapPath(templatePath));
            template = template.Replace("{surfaceName}", surface.name).Replace("{surfaceId}", surface.recId.ToString());
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllText(target, template);
        }

        /// <summary>
        /// The physical path of a virtual (~/...) path in the running site; other paths as they are.
        /// </summary>
        private static string MapPath(string path)
        {
            if (path.StartsWith("~") || path.StartsWith("/"))
            {
                if (HttpContext.Current != null) return HttpContext.Current.Server.MapPath(path);
                if (HostingEnvironment.IsHosted) return HostingEnvironment.MapPath(path);
            }
            return path;
        }
    }
}
