/*
 * String tokens for boolean operators and grouping parentheses, spelled as in C#: and, or, not,
 * exclusive-or.
 */
namespace DecoratorAddin.MatchingRules
{
    public static class MatchingOperations
    {
        public const string And = "&&";
        public const string Or = "||";
        public const string Not = "!";
        public const string Xor = "^";
        public const string OpenParentheses = "(";
        public const string CloseParentheses = ")";
    }
}
