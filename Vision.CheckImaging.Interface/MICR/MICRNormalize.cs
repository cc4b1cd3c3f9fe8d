/*
 * Rewrites a MICR line so that its amount, dash, on-us and transit symbols become ';', '=', '<'
 * and ':', the characters MICRMap parses. The replacements run in a fixed order, so a character
 * produced by an earlier pass that matches a later pass's device symbol is rewritten again.
 */
namespace Vision.CheckImaging.Interface.MICR
{
    public static class MICRNormalize
    {
        private const string StandardizedDashDelimiter = "=";
        private const string StandardizedTransitDelimiter = ":";
        private const string StandardizedOnUsDelimiter = "<";
        private const string StandardizedAmountDelimiter = ";";

        public static string Normalize(string micr, string amountDelimiter, string dashDelimiter, string onUsDelimiter, string transitDelimiter)
        {
            micr = micr.Replace(amountDelimiter, StandardizedAmountDelimiter);
            micr = micr.Replace(dashDelimiter, StandardizedDashDelimiter);
            micr = micr.Replace(onUsDelimiter, StandardizedOnUsDelimiter);
            micr = micr.Replace(transitDelimiter, StandardizedTransitDelimiter);

            return micr;
        }
    }
}
