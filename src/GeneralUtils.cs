using System.Text;

// Small string helpers.
public static class GeneralUtils
{
    // Keeps only the ASCII characters (code below 128); null gives an empty string.
    public static string StripNonASCII(string text)
    {
        StringBuilder builder = new StringBuilder();
        if (text != null)
        {
            foreach (char c in text)
            {
                if (c < 128)
                {
                    builder.Append(c);
                }
            }
        }
        return builder.ToString();
    }
}
