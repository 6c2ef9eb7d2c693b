/*
 * Turns amount strings whose last two digits are the cents into comma-formatted text and into
 * floats.
 */
using System;
using InteropTools;

namespace OnlinePayment.Pbm
{
    public static class PbmUtil
    {
        public static float ConvertToFloat(string data)
        {
            try
            {
                float number;

                // Text that does not parse yields 0; parsing uses the current culture, so the
                // comma reads as a decimal separator only where that culture uses it.
                return (float.TryParse(FormatToFloat(data.NumbersOnly()), out number)) ? number : 0;
            }
            catch (Exception ex)
            {
                throw new InvalidCastException("Erro ao converter o valor (" + data + ") para o tipo float.", ex);
            }
        }

        public static string FormatToFloat(string data)
        {
            try
            {
                string text = data.NumbersOnly();
                // The comma goes before the last two digits: "12345" becomes "123,45", and fewer
                // than two digits gives "0".
                text = (text.Length >= 2) ? text.Insert(text.Length - 2, ",") : "0";
                return text;
            }
            catch (Exception ex)
            {
                throw new InvalidCastException("Erro ao formatar o valor (" + data + ") para o tipo float.", ex);
            }
        }
    }
}
