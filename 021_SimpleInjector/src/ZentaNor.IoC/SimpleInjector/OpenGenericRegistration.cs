/*
 * Registers an open generic service in one of two ways: as a collection of the implementations
 * found in one assembly, or as a one-to-one mapping to an implementation type.
 */
using System;
using System.Reflection;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class OpenGenericRegistration:IRegistration
    {
        public Type       ServiceType       { get; set; }
        public Type       ImplementationType { get; set; }
        public Lifestyle  Lifestyle{get;set;}
        public Assembly   Assembly{get;set;}

        public void Register(IInjectionContainer container)
        {
            var c = (container as SimpleInjectorWrapper)?.Container;

            // Assembly takes precedence, and when it is set, ImplementationType and Lifestyle are
            // not read. When neither Assembly nor both types are set, nothing is registered.
            if (Assembly!=null)
            {
                c?.Collection.Register(ServiceType, new[] {Assembly});
            }
            else if (ServiceType!=null && ImplementationType!=null)
            {
                c?.Register(ServiceType, ImplementationType, Lifestyle);
            }
           
        }
    }
}
