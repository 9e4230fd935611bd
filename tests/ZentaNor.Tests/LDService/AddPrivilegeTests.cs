/*
 * Calls the tool's non-public static Main through reflection and checks that an empty argument
 * list returns quietly, while a wrong argument count or an unknown privilege name raises
 * ArgumentException with a fixed message.
 */
using System;
using System.Reflection;
using Xunit;

namespace ZentaNor.Tests.LDService
{
    // Job E1: the privilege tool's arguments (the LSA call itself needs Windows).
    public class AddPrivilegeTests
    {
        private static void Run(params string[] args)
        {
            var main = typeof(ZentaNor.valsaLia.AddPrivilege.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever Main throws in TargetInvocationException; rethrowing
                // the inner exception lets Assert.Throws see the ArgumentException itself.
                throw e.InnerException;
            }
        }

        [Fact]
        public void NoArgumentsDoNothing() => Run();

        [Fact]
        public void WrongArgumentsAreRefusedBeforeAnyPrivilegeIsGranted()
        {
            Assert.Equal("Wrong argument count.", Assert.Throws<ArgumentException>(() => Run("a", "b", "c", "d")).Message);
            Assert.Equal("Wrong argument count.", Assert.Throws<ArgumentException>(() => Run("DOMAIN\\svc")).Message);
            Assert.Equal("Wrong privilege name.", Assert.Throws<ArgumentException>(() => Run("DOMAIN\\svc", "SeFlyRight")).Message);
        }
    }
}
