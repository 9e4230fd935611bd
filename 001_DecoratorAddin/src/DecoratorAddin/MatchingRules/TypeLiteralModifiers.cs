/*
 * Inherits the string prefixes and adds two assignability prefixes for type literals.
 */
namespace DecoratorAddin.MatchingRules
{
    public class TypeLiteralModifiers : StringLiteralModifiers
    {
        public const string AssignableTo = "assignableTo:";

        public const string AssignableToRegex = "assignableToRegex:";
    }   
}
