/*
 * Plain data for one listed package; every field is a string, so versions, compatibility and URLs
 * stay as text for the code that reads them to parse or compare.
 */
namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// A package as the online package service lists it.
    /// </summary>
    public class ServiceUpdatePackage
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Label { get; set; }

        public string Owner { get; set; }

        public string Version { get; set; }

        public string VersionLabel { get; set; }

        public string Copyright { get; set; }

        public string Description { get; set; }

        public string Compatibility { get; set; }

        public string DownloadUrl { get; set; }

        public string Icon { get; set; }

        public string MoreInfoUrl { get; set; }

        public string ToolMinVersionRequired { get; set; }
    }
}
