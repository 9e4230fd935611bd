using System;

using DecoratorAddin.Decorators;
using DecoratorAddin.MatchingRules;

namespace DecoratorAddin.Attributes
{
    /// <summary>
    /// AllowMultiple lets several aspects sit on one target, each with its own decorators and
    /// predicates. The Assembly target lets a single attribute apply rules across a whole assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public class AspectAttribute : Attribute, IMatchingRule
    {
        /// <summary>
        /// The aspect which will be added. These can be the built in decorators or custom ones. At least one 
        /// decorator needs to be added else the aspect weaver will not process it
        /// </summary>
        public Type[] Decorators { get; set; }

        /// <summary>
        /// By default the aspect weaver will use the DefaultDecoratorFactory to instantiate 
        /// decorator classes. Pass a custom type which implements IDecoratorFactory to control
        /// how decorator classes are instantiated
        /// </summary>
        public Type CustomDecoratorFactory { get; set; }

        /// <summary>
        /// Only required if working with multiple aspects which can be applied to a method at the same time. In this case,
        /// the aggregate aspect will be sorted based on the prioirty. Please note that this will not be effective if applying 
        /// the same aspect type multiple times with different parameters
        /// </summary>
        public int AspectPriority { get; set; }

        #region Method Selection Predicates

        /// <summary>
        /// Each selection area pairs a Type array with an expression string, mirroring
        /// IMatchingRule. Rename or retype these only together with the interface, which this class
        /// implements.
        /// </summary>
        public Type[] ReturnTypes { get; set; }

        public string ReturnTypesExpression { get; set; }

        public Type[] ClassTypes { get; set; }

        public string ClassTypesExpression { get; set; }

        public string MethodNameExpression { get; set; }

        #endregion

        #region Post PostSharp Loading Predicates

        /// <summary>
        /// Applied over collection. A boolean and/or statement based on the method selection predicates. If no expression is provided
        /// it will default to AND for all predicates which are set
        /// </summary>
        public string MatchingExpression { get; set; }

        #endregion

        public Type[] MethodCustomAttributesTypes { get; set; }

        public string MethodCustomAttributesExpression { get; set; }

        public Type[] ClassCustomAttributesTypes { get; set; }

        public string ClassCustomAttributesExpression { get; set; }

        public Type[] InterfacesCustomAttributesTypes { get; set; }

        public string InterfacesCustomAttributesExpression { get; set; }
    }
}
