/*
 * Holds a language's name and its two-letter ISO code, alone and with region.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [Serializable]
    public class LanguageInfo
    {
        public string Name { get; set; }

        public string TwoLetterISOName { get; set; }
        public string TwoLetterISONameWithRegion { get; set; }
    }
}
