namespace SYLEMEX.Mobile.Helpers
{
    public static class StringExtensions
    {
        public static string FirstCharacterToLowerCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// The last length characters, or the whole string when it is shorter.
        /// </summary>
        public static string GetLast(this string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }
    }
}
