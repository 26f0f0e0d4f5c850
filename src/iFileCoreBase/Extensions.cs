namespace iFileCoreBase
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the text, or an empty string for null.
        /// </summary>
        public static string ToNullString(this string value)
        {
            return value ?? string.Empty;
        }
    }
}
