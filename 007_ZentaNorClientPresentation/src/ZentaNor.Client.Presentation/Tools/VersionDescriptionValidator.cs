namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// Checks a version description before it is sent to the server.
    /// </summary>
    public static class VersionDescriptionValidator
    {
        /// <summary>The longest description the server keeps.</summary>
        public const int MaxDescriptionLength = 256;

        public static bool Validate(string description)
        {
            return description == null || description.Length <= MaxDescriptionLength;
        }
    }
}
