using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Moq;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Tests.ClientHost;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B10 (and the start of B1, B6-B9): each add-in's ribbon builds the add-in's container with its container builder, and
    // CreateRibbonExtensibilityObject builds up the add-in and the services its ThisAddIn and ribbon hold from it. The container
    // holds them down to the last constructor parameter (and what their view models ask it for); as for the host (A1), the
    // registrations are followed and nothing is created, in a domain of its own, since Mono cannot load the WPF classes.
    public class AddInStartTests
    {
        /// <summary>
        /// Builder type name to ThisAddIn type name. Both are resolved with throwOnError true, so a
        /// renamed type fails the test instead of dropping out.
        /// </summary>
        private static readonly Dictionary<string, string> AddIns = new Dictionary<string, string>
        {
            { "ZentaNor.Client.WordAddIn.WordAddInContainerBuilder", "ZentaNor.Client.WordAddIn.ThisAddIn" },
            { "ZentaNor.Client.ExcelAddIn.ExcelAddInContainerBuilder", "ZentaNor.Client.ExcelAddIn.ThisAddIn" },
            { "ZentaNor.Client.VisioAddIn.VisioAddInContainerBuilder", "ZentaNor.Client.VisioAddIn.ThisAddIn" },
            { "ZentaNor.Client.PowerPointAddIn.PowerPointAddInContainerBuilder", "ZentaNor.Client.PowerPointAddIn.ThisAddIn" },
            { "ZentaNor.Client.OutlookAddIn.OutlookAddInContainerBuilder", "ZentaNor.Client.OutlookAddIn.ThisAddIn" },
        };

        [Fact]
        public void Each_add_ins_container_holds_what_its_start_builds_up()
        {
            // The new domain gets this domain's setup, so it finds the same test and client
            // assemblies; whatever it loads goes away with it.
            var domain = AppDomain.CreateDomain("B10", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(FollowTheStarts);
                // The other domain passes back only a string. It is empty when no add-in lacks a
                // registration, and otherwise it becomes the failure message.
                Assert.True((string)domain.GetData("unregistered") == "", (string)domain.GetData("unregistered"));
            }
            finally
            {
                // The domain is unloaded even when the callback throws, so the types it loaded
                // never stay in the test domain.
                AppDomain.Unload(domain);
            }
        }

        private static void FollowTheStarts()
        {
            var library = typeof(OfficeAddInBase).Assembly;
            // The Select is lazy and runs inside string.Join below, one add-in after another.
            var unregistered = AddIns.Select(addIn =>
            {
                var container = new ClientStartTests.MonoContainer();
                ((InjectionContainerBuilderBase)Activator.CreateInstance(library.GetType(addIn.Key, true), container, new RegistrationsComparer(),
                    new SimpleInjectorRegistrationFactory(), Mock.Of<IOfficeApplication>(), null, null)).InitializeContainer();
                // The line ends in ": " when Unregistered returns nothing for that add-in.
                return addIn.Key + ": " + ClientStartTests.Unregistered(container, BuiltUp(library.GetType(addIn.Value, true)));
            });
            // Lines that end in ": " are dropped, so a pass leaves an empty string.
            AppDomain.CurrentDomain.SetData("unregistered", string.Join("; ", unregistered.Where(line => !line.EndsWith(": "))));
        }

        // The types whose typeof the build-up lists name: in CreateRibbonExtensibilityObject and CreateRibbon of the ThisAddIn and its bases.
        private static IEnumerable<Type> BuiltUp(Type thisAddIn)
        {
            // Walks up from ThisAddIn while the type is in the same assembly, so the add-in's own
            // bases are read and the library's are not.
            for (var declaring = thisAddIn; declaring.Assembly == thisAddIn.Assembly; declaring = declaring.BaseType)
            foreach (var method in declaring.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(method => !method.IsAbstract && (method.Name == "CreateRibbonExtensibilityObject" || method.Name == "CreateRibbon")))
            {
                // The abstract overloads were filtered out above because they have no body to
                // read.
                var code = method.GetMethodBody().GetILAsByteArray();
                // The scan reads every byte, not only opcode boundaries, and stops while four
                // bytes are still left for a token.
                for (var offset = 0; offset + 4 < code.Length; offset++)
                {
                    var token = BitConverter.ToInt32(code, offset + 1);
                    // The top byte of a metadata token names its table. Only the type tables pass,
                    // so an ldtoken of a field or a method is not read.
                    if (code[offset] == 0xD0 /* ldtoken */ && (token >> 24 == 0x01 || token >> 24 == 0x02 || token >> 24 == 0x1B))
                    {
                        Type type = null;
                        try
                        {
                            // A byte that only looks like ldtoken, such as one inside an operand,
                            // can give a token that does not resolve. That throws, and the token
                            // is skipped.
                            type = method.Module.ResolveType(token);
                        }
                        catch (Exception e) when (e is ArgumentException || e is TypeLoadException)
                        {
                        }

                        if (type != null)
                        {
                            yield return type;
                        }
                    }
                }
            }
        }
    }
}
