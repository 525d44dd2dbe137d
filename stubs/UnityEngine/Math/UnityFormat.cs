// Part of the stand-in for Unity's engine: number formatting for the math types' ToString, as Unity's Mono prints it.
using System;
using System.Globalization;

namespace UnityEngine
{
    internal static class UnityFormat
    {
        // Mono cuts a float to 7 significant digits, rounds halves away from zero and never prints "-0.0".
        public static string Float(float f, string format)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            string s;
            if (format != null && format.Length >= 2 && (format[0] == 'F' || format[0] == 'f')
                && int.TryParse(format.Substring(1), NumberStyles.None, inv, out int digits) && digits <= 20
                && Math.Abs(f) < 1e27f)
            {
                decimal d = decimal.Parse(f.ToString("G7", inv), NumberStyles.Float, inv);
                s = Math.Round(d, digits, MidpointRounding.AwayFromZero).ToString(format, inv);
            }
            else
                s = f.ToString(format, inv);
            return s.StartsWith("-") && s.Trim('-', '0', '.') == "" ? s.Substring(1) : s;
        }

        public static string Tuple(string format, params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++) parts[i] = Float(values[i], format);
            return "(" + string.Join(", ", parts) + ")";
        }
    }
}
