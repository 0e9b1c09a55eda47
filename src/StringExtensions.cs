/// <summary>
/// Upper-cases a string's first character; null or empty comes back unchanged.
/// </summary>
public static class StringExtensions {
    public static string FirstCharacterToUpper(this string text) {
        return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
    }
}
