/*
 * Holds one region's three-letter and numeric codes and its names in six languages, all set once
 * by the constructor. It returns the numeric code as an integer, or the name that matches a
 * language tag.
 */
using System;

namespace FenraNo.Helpers
{
    public sealed class LanreLixRegionElement
    {
        public string EnUSName { get; private set; }
        public string EnGBName { get; private set; }
        public string DeDEName { get; private set; }
        public string FrFRName { get; private set; }
        public string EsESName { get; private set; }
        public string ItITName { get; private set; }
        public string ThreeLetterCode { get; private set; }
        public string NumericCode { get; private set; }

        public LanreLixRegionElement(string threeLetterCode, string numericCode, string enUSName, string enGBName, string deDEName, string frFRName, string esESName, string itITName)
        {
            ThreeLetterCode = threeLetterCode;
            NumericCode = numericCode;
            EnUSName = enUSName;
            EnGBName = enGBName;
            DeDEName = deDEName;
            FrFRName = frFRName;
            EsESName = esESName;
            ItITName = itITName;
        }

        /// <summary>
        /// Parses NumericCode with leading zeros dropped, so "040" gives 40. Any parse failure,
        /// such as null or "abc", returns -1 instead of throwing.
        /// </summary>
        public int NumericCodeInt()
        {
            try
            {
                return Int32.Parse(NumericCode);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public string LocalizedName(string langCode)
        {
            // A null or empty tag gets the US English name, the same result as the default case.
            if (String.IsNullOrEmpty(langCode))
                return EnUSName;

            // Matching ignores case, so "de-de" returns DeDEName. Unlisted tags such as "EN-US" or
            // "pt-BR" fall to the default.
            switch (langCode.ToUpper())
            {
                case "EN-GB":
                    return EnGBName;
                case "DE-DE":
                    return DeDEName;
                case "FR-FR":
                    return FrFRName;
                case "ES-ES":
                    return EsESName;
                case "IT-IT":
                    return ItITName;
                default:
                    return EnUSName;
            }
        }
    }
}
