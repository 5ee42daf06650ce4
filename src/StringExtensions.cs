using System;
using System.Text;

public static class StringExtensions
{
    /// <summary>
    /// Breaks text into lines of at most maxLength characters, at the last space that fits or, in
    /// text without spaces, inside the word. With onlyForHieroglyphs, text without CJK characters
    /// is returned as is, since the UI wraps such text by itself.
    /// </summary>
    public static string WrapStringByLength(this string text, int maxLength, bool onlyForHieroglyphs = true)
    {
        if (string.IsNullOrEmpty(text) || maxLength <= 0 || (onlyForHieroglyphs && !HasHieroglyphs(text)))
        {
            return text;
        }
        StringBuilder result = new StringBuilder();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
            {
                result.Append('\n');
            }
            string line = lines[i];
            while (line.Length > maxLength)
            {
                int cut = line.LastIndexOf(' ', maxLength);
                if (cut <= 0)
                {
                    cut = maxLength;
                }
                result.Append(line, 0, cut).Append('\n');
                line = line.Substring(cut).TrimStart(' ');
            }
            result.Append(line);
        }
        return result.ToString();
    }

    private static bool HasHieroglyphs(string text)
    {
        foreach (char c in text)
        {
            if ((c >= '\u2E80' && c <= '\u9FFF') || (c >= '\uAC00' && c <= '\uD7AF') || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFF00' && c <= '\uFFEF'))
            {
                return true;
            }
        }
        return false;
    }

    public static string T(this string key)
    {
        return LC.T(key);
    }

    public static bool IsEmpty(this string text)
    {
        return string.IsNullOrEmpty(text);
    }

    public static string ToBase64String(this byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    public static byte[] ToBytesFromBase64(this string text)
    {
        return Convert.FromBase64String(text);
    }

    /// <summary>
    /// UTF-8 bytes of text, gzip-compressed.
    /// </summary>
    public static byte[] Zip(this string text)
    {
        return StringUtils.Zip(text);
    }

    public static string Unzip(this byte[] bytes)
    {
        return StringUtils.Unzip(bytes);
    }
}
