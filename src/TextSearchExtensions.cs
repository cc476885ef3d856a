/*
 * Searches a StringBuilder with a character-by-character ordinal comparison and returns the first
 * index at or after startIndex where value occurs, or -1.
 */
using System.Text;

public static class TextSearchExtensions
{
    public static int FindSubstring(this StringBuilder sb, string value, int startIndex = 0)
    {
        var index = 0;
        var length = 0;
        var found = false;

        if (sb == null || value == null || startIndex < 0 || startIndex >= sb.Length)
            return -1;

        // Stops where value no longer fits: a length of 10 and a value of length 3 test indices 0
        // to 7. An empty value matches at startIndex.
        for (index = startIndex; index <= sb.Length - value.Length; index++)
        {
            found = true;
            for (length = 0; length < value.Length; length++)
            {
                if (sb[index + length] != value[length])
                {
                    found = false;
                    break;
                }
            }

            if (found)
                break;
        }

        if (found)
            return index;

        return -1;
    }
}
