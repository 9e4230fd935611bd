// Stand-in for Unity 4's VirtualMethodInvocation/VirtualMethodReturn (Microsoft.Practices.Unity.InterceptionExtension):
// the call and outcome objects that the proxies hand to the behaviours and handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    internal class MethodInvocation : IMethodInvocation
    {
        private readonly ParameterCollection arguments;

        public MethodInvocation(object target, MethodBase methodBase, object[] arguments)
        {
            Target = target;
            MethodBase = methodBase;
            this.arguments = new ParameterCollection(arguments, methodBase.GetParameters());
        }

        public IParameterCollection Arguments => arguments;

        public IDictionary<string, object> InvocationContext { get; } = new Dictionary<string, object>();

        public object Target { get; }

        public MethodBase MethodBase { get; }

        internal object[] ArgumentValues => arguments.Values;

        /// <summary>
        /// The outputs argument is ignored in this stub, so the return carries no output values,
        /// unlike Unity's VirtualMethodReturn, which keeps them as its Outputs.
        /// </summary>
        public IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs) => new MethodReturn { ReturnValue = returnValue };

        public IMethodReturn CreateExceptionMethodReturn(Exception ex) => new MethodReturn { Exception = ex };

        /// <summary>Calls the method on the target and wraps the outcome.</summary>
        internal IMethodReturn InvokeTarget()
        {
            try
            {
                return CreateMethodReturn(MethodBase.Invoke(Target, ArgumentValues));
            }
            catch (TargetInvocationException ex)
            {
                return CreateExceptionMethodReturn(ex.InnerException);
            }
        }
    }

    internal class MethodReturn : IMethodReturn
    {
        public object ReturnValue { get; set; }

        public Exception Exception { get; set; }
    }

    internal class ParameterCollection : IParameterCollection
    {
        private readonly ParameterInfo[] parameters;

        public ParameterCollection(object[] values, ParameterInfo[] parameters)
        {
            Values = values;
            this.parameters = parameters;
        }

        internal object[] Values { get; }

        public string ParameterName(int index) => parameters[index].Name;

        public object this[int index]
        {
            get => Values[index];
            set => Values[index] = value;
        }

        public int Count => Values.Length;

        public bool IsReadOnly => false;

        public bool IsFixedSize => true;

        public object SyncRoot => Values;

        public bool IsSynchronized => false;

        public int Add(object value) => throw new NotSupportedException();

        public void Clear() => throw new NotSupportedException();

        public bool Contains(object value) => Values.Contains(value);

        public int IndexOf(object value) => Array.IndexOf(Values, value);

        public void Insert(int index, object value) => throw new NotSupportedException();

        public void Remove(object value) => throw new NotSupportedException();

        public void RemoveAt(int index) => throw new NotSupportedException();

        public void CopyTo(Array array, int index) => Values.CopyTo(array, index);

        public IEnumerator GetEnumerator() => Values.GetEnumerator();
    }
}
