/*
 * Rules for cleaning entry names: a length cap, plus sets of characters and character ranges, each
 * with its own replacement. Lists missing from configuration fall back to built-in defaults after
 * binding.
 */
namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("SanitizeName")]
    internal class SanitizeNameConfiguration : ConfigurationBase
    {
        /// <summary>
        /// Path separators and angle brackets become hyphens. The second group, which includes tab
        /// and typographic quotes and ellipsis, becomes spaces.
        /// </summary>
        private static readonly ReplaceCharacters[] defaultProhibitedCharacters =
        {
            new ReplaceCharacters
            {
                Characters = new[] { '\\', '/', '<', '>' },
                Replacement = '-'
            },
            new ReplaceCharacters
            {
                Characters = new[]
                {
                    ':', '*', '?', '"', '|', '\t', '\x85', '\x93', '\x94', '\xA0', '…', '“', '”'
                },
                Replacement = ' '
            }
        };

        /// <summary>
        /// Every control character from code 0 through 31 becomes a space.
        /// </summary>
        private static readonly ReplaceRange[] defaultProhibitedCharactersRanges =
        {
            new ReplaceRange
            {
                Start = '\x0',
                End = '\x1F',
                Replacement = ' '
            }
        };

        public int MaxNameLength { get; set; } = 1000;

        public ReplaceCharacters[] ProhibitedCharacters { get; set; }

        public ReplaceRange[] ProhibitedCharactersRanges { get; set; }

        public override void SetDefaultValuesIfNeeded()
        {
            // As with the limits list, these defaults are shared static arrays, so every instance
            // that falls back holds the same objects.
            if (ProhibitedCharacters == null)
            {
                ProhibitedCharacters = defaultProhibitedCharacters;
            }

            // Each list is checked on its own, so configuring one still leaves the other with its
            // default.
            if (ProhibitedCharactersRanges == null)
            {
                ProhibitedCharactersRanges = defaultProhibitedCharactersRanges;
            }
        }

        public class ReplaceCharacters
        {
            public char[] Characters { get; set; }
            /// <summary>
            /// Defaults to a space when a rule leaves the replacement out.
            /// </summary>
            public char? Replacement { get; set; } = ' ';
        }

        public class ReplaceRange
        {
            public char Start { get; set; }
            public char End { get; set; }
            public char? Replacement { get; set; } = ' ';
        }
    }
}
