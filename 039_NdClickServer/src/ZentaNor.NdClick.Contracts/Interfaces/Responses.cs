namespace ZentaNor.NdClick.Contracts.Interfaces
{
    /// <summary>
    /// A value that a route answers with.
    /// </summary>
    public class ValueResponse<T>
    {
        public ValueResponse(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// The result of a setting changed by a route.
    /// </summary>
    public class ValueResponse2<T>
    {
        public ValueResponse2(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }

    /// <summary>
    /// Whether an operation asked by a route succeeded.
    /// </summary>
    public class OperationResult2<T>
    {
        public OperationResult2(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }

    /// <summary>
    /// The answer to a checked user: the result and the data that goes with it.
    /// </summary>
    public class AuthenticatedResult<TResult, TData>
    {
        public AuthenticatedResult(TResult result, TData data)
        {
            Result = result;
            Data = data;
        }

        public TResult Result { get; }

        public TData Data { get; }
    }
}
