namespace PelteDex.Shared
{
    /// <summary>
    /// An HTML export template, read from the manifest (template.xml) of a template package.
    /// </summary>
    public class HtmlTemplate
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// The name of the preview image inside the package.
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// The preview image's bytes.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The file name of the package in the templates folder.
        /// </summary>
        public string PackageName { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
