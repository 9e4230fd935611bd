/*
 * Registers the open generic definition of a generic target type in batch, rather than only the
 * closed type.
 */
using System;
using System.Collections;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public class GenericTypeRegistration : TypeRegistration
    {
        public GenericTypeRegistration(Type from, Type to) : base(from, to)
        {
        }

        public override void Register(IInjectionContainer container)
        {
            SimpleInjectorWrapper c = container as SimpleInjectorWrapper;

            // For target types that are sequences, implementations are searched in the assembly of
            // the first type argument, not in the type's own assembly.
            if (typeof(IEnumerable).IsAssignableFrom(To))
            {
                c?.Container.Register(To.GetGenericTypeDefinition(), To.GenericTypeArguments[0].Assembly, Lifestyle);
            }
            else
            {
                var t = To.GetGenericTypeDefinition();

                // Any exception from the one-to-one batch registration triggers a retry as a
                // collection registration over the same assembly.
                try
                {
                    c?.Container.Register(t, t.Assembly, Lifestyle);
                }
                catch
                {
                    c?.Container.Collection.Register(t, new[] {t.Assembly});
                }
            }
        }
    }
}
