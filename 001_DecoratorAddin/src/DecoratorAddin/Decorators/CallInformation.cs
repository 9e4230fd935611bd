using System.Collections.Generic;
using System.Reflection;

namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Carries one invocation's details into every decorator hook. Instance and MethodArguments may
    /// change between hooks.
    /// </summary>
    public class CallInformation
    {
        public CallInformation()
        {
            // Created up front so decorators can add entries without a null check. The public
            // setter can still replace it, even with null.
            InvocationContext = new Dictionary<string, object>();
        }

        /// <summary>
        /// Object instance on which method was invoked.
        /// If a method is invoked statically, this property will be null
        /// </summary>
        public object Instance { get; set; }

        /// <summary>
        /// Information about the method invocation (arguments, name, generic arguments, etc.).
        /// Note that this is MethodBase and not MethodInfo. This is because for generic methods.
        /// MethodInfo represents a generic type definition. In this case, the parameter types would be generic
        /// placeholders rather than actual types.
        /// </summary>
        public MethodBase Method { get; set; }

        /// <summary>
        /// Method arguments
        /// </summary>
        public object[] MethodArguments { get; set; }

        /// <summary>
        /// Context shared between instances. Can be used by decorator instances to store 
        /// local information required across various join points
        /// </summary>
        public Dictionary<string, object> InvocationContext { get; set; }
    }
}
