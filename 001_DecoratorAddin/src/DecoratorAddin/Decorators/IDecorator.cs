namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Common base of the decorators which the aspect weaver calls around a method:
    /// entry, exit, exception handling, retry, skip and return value decorators
    /// </summary>
    public interface IDecorator
    {
    }
}
