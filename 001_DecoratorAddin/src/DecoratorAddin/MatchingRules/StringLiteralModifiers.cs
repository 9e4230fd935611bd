/*
 * Colon-terminated prefixes naming a literal's comparison mode: exact, case-insensitive exact, or
 * regular expression.
 */
namespace DecoratorAddin.MatchingRules
{
    public class StringLiteralModifiers
    {
        public const string ExactMatch = "exact:";

        public const string ExactIgnoreCaseMatch = "exactIgnoreCase:";

        public const string Regex = "regex:";
    }
}
