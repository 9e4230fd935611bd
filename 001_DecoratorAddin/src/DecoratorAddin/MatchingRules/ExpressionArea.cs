/*
 * Names six areas an expression can target; implicit values run from zero to five.
 */
namespace DecoratorAddin.MatchingRules
{
    public enum ExpressionArea
    {
        ClassType,

        ReturnType,

        MethodName,

        MethodCustomAttributeType,

        ClassCustomAttributeType,

        InterfacesCustomAttributeType,
    }
}
