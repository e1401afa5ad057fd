// Stand-in for the outside library TemplateObjet, its API part (text helpers): IsNumeric tells whether a text is a number.
using System.Globalization;

namespace TemplateObjet.API
{
    public static partial class FormatString
    {
        /// <summary>True when the text reads as a number, in the user's culture or with a point as decimal separator.</summary>
        public static bool IsNumeric(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out d)
                || decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }
    }
}
