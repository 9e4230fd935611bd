using System.Reflection;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    /// <summary>
    /// Determines when a type should be included in interception.
    /// </summary>
    /// <typeparam name="TReturnType">Returns type member interceptor.</typeparam>
    public class ReturnBaseTypeMatchingRule<TReturnType> : IMatchingRule
    {
        /// <summary>
        /// Matches methods returning TReturnType or a subclass of it. Constructors are not
        /// MethodInfo and never match, and for an interface TReturnType, implementing types do not
        /// match.
        /// </summary>
        public bool Matches(MethodBase member)
        {
            var method = member as MethodInfo;

            return null != method && (method.ReturnType.IsSubclassOf(typeof(TReturnType)) || method.ReturnType == typeof(TReturnType));
        }
    }
}
