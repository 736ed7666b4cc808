using System;
using System.Globalization;
using System.Text;

public static class StringUtils
{
    // 0 for anything that is not a whole number.
    public static int parseInt(string text)
    {
        int value;
        return int.TryParse((text ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    // Reads a market price such as "1,23€", "$1.23" or "1.234,56 pуб." as a number, whatever the decimal mark.
    public static float priceToFloat(string price)
    {
        StringBuilder digits = new StringBuilder();
        foreach (char c in price ?? string.Empty)
        {
            if (char.IsDigit(c) || c == ',' || c == '.')
            {
                digits.Append(c);
            }
        }
        string number = digits.ToString().Trim(',', '.');
        int mark = number.LastIndexOfAny(new[] { ',', '.' });
        string whole = (mark >= 0 ? number.Substring(0, mark) : number).Replace(",", string.Empty).Replace(".", string.Empty);
        // A mark followed by one or two digits is the decimal mark; any other mark separates thousands.
        number = mark >= 0 && number.Length - mark - 1 <= 2 ? whole + "." + number.Substring(mark + 1) : number.Replace(",", string.Empty).Replace(".", string.Empty);
        float value;
        return float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    public static string firstUpper(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return char.ToUpper(text[0]) + text.Substring(1);
    }

    // A decimal timestamp as the hex of its 8 big-endian bytes.
    public static string ToBigEndian(string timestamp)
    {
        byte[] bytes = BitConverter.GetBytes(long.Parse(timestamp));
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }
}
