/*
 * Builds a new decorator on each call through Activator.CreateInstance, needing a parameterless
 * constructor.
 */
using System;

namespace DecoratorAddin
{
    public static class DefaultDecoratorFactory
    {
        public static TDecorator GetDecorator<TDecorator>() where TDecorator : class
        {
            return Activator.CreateInstance<TDecorator>();
        }
    }
}
