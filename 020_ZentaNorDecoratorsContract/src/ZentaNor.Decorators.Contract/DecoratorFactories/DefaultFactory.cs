namespace ZentaNor.Decorators.Contract.DecoratorFactories
{
    public static class DefaultFactory
    {
        public static T GetDecorator<T>() where T : class
        {
            var injectionContainer = DecoratorsInjectionContainer.Current;
            return injectionContainer.Resolve<T>();
        }
    }
}
