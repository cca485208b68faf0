/*
 * Fills a recipe summary from an XML element's named children, or leaves properties to be set
 * directly through the parameterless constructor.
 */
using System.Xml.Linq;
using PelteDex.Shared;

namespace PelteDex.Services.FatSecret {
    public class FatSecretRecipeSummary : IRecipeSummary {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string URL { get; set; }

        public FatSecretRecipeSummary() { }

        public FatSecretRecipeSummary(XContainer serialized) : this() {
            // These children must be present: Element returns null for a missing one, and reading
            // Value then throws.
            ID = serialized.Element("recipe_id").Value;
            Name = serialized.Element("recipe_name").Value;
            Description = serialized.Element("recipe_description").Value;

            // Recipe_image is optional; when it is absent, Image stays null.
            XElement image = serialized.Element("recipe_image");
            if (image != null) {
                Image = image.Value;
            }

            URL = serialized.Element("recipe_url").Value;
        }
    }
}
