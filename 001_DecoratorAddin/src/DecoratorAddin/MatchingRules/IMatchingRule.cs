using System;

namespace DecoratorAddin.MatchingRules
{
    /// <summary>
    /// Implemented by AspectAttribute, so an attribute's own properties are the rule. Every Type
    /// array here has an expression string beside it, and both must stay in step with
    /// AspectAttribute.
    /// </summary>
    public interface IMatchingRule
    {

        /// <summary>
        /// Only required if working with multiple aspects which can be applied to a method at the same time. In this case,
        /// the aggregate aspect will be sorted based on the prioirty. Please note that this will not be effective if applying 
        /// the same aspect type multiple times with different parameters
        /// </summary>
        int AspectPriority { get; set; }

        /// <summary>
        /// The aspect which will be added. These can be the built in decorators or custom ones. At least one 
        /// decorator needs to be added else the aspect weaver will not process it
        /// </summary>
        Type[] Decorators { get; set; }

        #region Method Selection Predicates

        Type[] ReturnTypes { get; set; }

        string ReturnTypesExpression { get; set; }
        
        Type[] ClassTypes { get; set; }

        string ClassTypesExpression { get; set; }

        /// <summary>
        /// Method names have no Type array counterpart, so this is the only predicate here given as
        /// an expression alone.
        /// </summary>
        string MethodNameExpression { get; set; }

        #endregion

        #region Post PostSharp Loading Predicates

        /// <summary>
        /// Applied over collection. A boolean and/or statement based on the method selection predicates. If no expression is provided
        /// it will default to AND for all predicates which are set
        /// </summary>
        string MatchingExpression { get; set; }

        #endregion
        
        /// <summary>
        /// Custom attribute predicates come in three scopes: method, declaring class and
        /// implemented interfaces, each with types plus an expression.
        /// </summary>
        Type[] MethodCustomAttributesTypes { get; set; }

        string MethodCustomAttributesExpression { get; set; }

        Type[] ClassCustomAttributesTypes { get; set; }

        string ClassCustomAttributesExpression { get; set; }

        Type[] InterfacesCustomAttributesTypes { get; set; }

        string InterfacesCustomAttributesExpression { get; set; }
    }
}
