namespace PelteDex.Shared
{
    /// <summary>
    /// The outcome of adding one recipe to a database or a share service.
    /// </summary>
    public class AddRecipeResult
    {
        public enum ResultStatus
        {
            Success,
            Failure
        }

        public string RecipeID { get; set; }

        public string Name { get; set; }

        public ResultStatus Status { get; set; }

        /// <summary>
        /// Where the recipe can be viewed, when the service gives one.
        /// </summary>
        public string Url { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The recipe's name, with its status when includeStatus is true, e.g. "Soup: Success".
        /// </summary>
        public string ToString(bool includeStatus)
        {
            return includeStatus ? string.Format("{0}: {1}", Name, Status) : Name;
        }

        public override string ToString()
        {
            return ToString(false);
        }
    }
}
