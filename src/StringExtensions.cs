using System;

/// <summary>
/// Helpers for strings.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Drops the suffix once when the text ends with it; any other text is returned unchanged.
    /// </summary>
    public static string RemoveSuffix(this string text, string suffix)
    {
        if (text == null || string.IsNullOrEmpty(suffix) || !text.EndsWith(suffix, StringComparison.Ordinal))
        {
            return text;
        }

        return text.Substring(0, text.Length - suffix.Length);
    }
}
