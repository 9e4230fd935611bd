/*
 * Extension helpers over the container abstraction and over the raw SimpleInjector container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public static class SimpleInjectorExtension
    {
        /// <summary>
        /// Resolves each key type and passes the instance to that key's action. The keys are copied
        /// with ToList first, so the loop does not enumerate the dictionary's live key collection
        /// while the actions run.
        /// </summary>
        public static void BuildUp(this IInjectionContainer          container,
                                   Dictionary<Type, Action<object>> targets)
        {
            foreach (var type in targets.Keys.ToList())
            {
                targets[type](container.Resolve(type));
            }
        }

        /// <summary>
        /// True when the container returns a producer for T rather than null.
        /// </summary>
        public static bool IsRegistered<T>(this Container container) where T : class
        {
            return container.GetRegistration(typeof(T)) != null;
        }
    }
}
