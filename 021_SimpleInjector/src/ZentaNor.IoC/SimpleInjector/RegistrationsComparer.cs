/*
 * Decides whether a new registration replaces an existing one by comparing the key that each kind
 * of registration is resolved under. WillOverride tests pairs in a fixed order and hands each pair
 * to a helper for that kind. Type and instance registrations are compared across the two kinds,
 * while other kinds only match their own kind. Any pair not handled returns false, so both
 * registrations are kept.
 */
using System.Linq;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public class RegistrationsComparer : IRegistrationsComparer
    {
        public bool WillOverride(IRegistration existing, IRegistration newRegistration)
        {
            // An existing ConditionalRegistration is never reported as replaced, whatever the new
            // registration is.
            if (existing == null || existing is ConditionalRegistration)
            {
                return false;
            }

            if (existing is TypeRegistration && newRegistration is TypeRegistration)
            {
                return CompareTypeRegistration((TypeRegistration) existing, (TypeRegistration) newRegistration);
            }

            // The arguments are swapped so that the instance registration is the helper's first
            // parameter; the type equality test it performs is symmetric.
            if (existing is TypeRegistration && newRegistration is InstanceRegistration)
            {
                return CompareInstanceRegistration((InstanceRegistration) newRegistration, existing);
            }

            if (existing is InstanceRegistration &&
                (newRegistration is InstanceRegistration || newRegistration is TypeRegistration))
            {
                return CompareInstanceRegistration((InstanceRegistration) existing, newRegistration);
            }

            // Reached by closed generic registration classes such as InitializerRegistration<T>.
            // Two of them match when their first type arguments are equal, so a new initializer
            // for a TService replaces an existing one for the same TService.
            if (existing.GetType().IsGenericType && newRegistration.GetType().IsGenericType)
            {
                return CompareRegistrationGenericArguments(existing, newRegistration);
            }

            // Only reached when neither side is a type, instance or generic registration class,
            // which holds for OpenGenericRegistration.
            if (existing is OpenGenericRegistration && newRegistration is OpenGenericRegistration)
            {
                return CompareOpenGenericRegistration((OpenGenericRegistration) existing, (OpenGenericRegistration) newRegistration);
            }

            if (existing is ArrayRegistration && newRegistration is ArrayRegistration)
            {
                return CompareArrayRegistration((ArrayRegistration) existing, (ArrayRegistration) newRegistration);
            }

            return false;
        }

        /// <summary>
        /// Both sides are keyed by From, falling back to To when From is null. Example:
        /// TypeRegistration(null, Foo) and TypeRegistration(IFoo, Foo) have the keys Foo and IFoo,
        /// so they do not match.
        /// </summary>
        private bool CompareTypeRegistration(TypeRegistration existingRegistration, TypeRegistration newRegistration)
        {
            var existingType = existingRegistration.From ?? existingRegistration.To;
            var newType      = newRegistration.From      ?? newRegistration.To;

            if (existingType == newType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches when the new instance registration's InstanceType, or the new type
        /// registration's From ?? To, equals the existing InstanceType; any other kind of new
        /// registration gives false.
        /// </summary>
        private bool CompareInstanceRegistration(InstanceRegistration existingRegistration,
                                                 IRegistration        newRegistration)
        {
            var existingType = existingRegistration.InstanceType;

            if (newRegistration is InstanceRegistration)
            {
                var newInstanceRegistration = newRegistration as InstanceRegistration;

                var newType = newInstanceRegistration.InstanceType;

                if (existingType == newType)
                {
                    return true;
                }
            }
            else if (newRegistration is TypeRegistration)
            {
                var newTypeRegistration = newRegistration as TypeRegistration;

                var newType = newTypeRegistration.From ?? newTypeRegistration.To;

                if (existingType == newType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first generic argument of each registration class is compared.
        /// </summary>
        private bool CompareRegistrationGenericArguments(IRegistration existingRegistration, IRegistration newRegistration)
        {
            var existingType = existingRegistration.GetType().GetGenericArguments()[0];
            var newType      = newRegistration.GetType().GetGenericArguments()[0];

            if (existingType == newType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only ServiceType is compared, so a new registration for the same open service replaces
        /// the old one, whether either side uses an assembly or an implementation type.
        /// </summary>
        private bool CompareOpenGenericRegistration(OpenGenericRegistration existingRegistration, OpenGenericRegistration newRegistration)
        {
            if (existingRegistration.ServiceType==newRegistration.ServiceType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both assembly sequences are enumerated and must match in the same order; the same
        /// assemblies in a different order do not count as a match.
        /// </summary>
        private bool CompareArrayRegistration(ArrayRegistration existingRegistration, ArrayRegistration newRegistration)
        {
            if (existingRegistration.Registrations.SequenceEqual(newRegistration.Registrations))
            {
                return true;
            }

            return false;
        }
    }
}
