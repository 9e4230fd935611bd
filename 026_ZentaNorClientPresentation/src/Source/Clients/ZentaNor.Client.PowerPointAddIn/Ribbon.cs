/*
 * Connects PowerPoint's ribbon to the add-in. Its constructor builds the add-in's container, and
 * the ribbon markup comes from an embedded resource. The add-in arrives later through the AddIn
 * property, and command bars come from the instance that Globals holds.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.PowerPointAddIn
{
    /// <summary>
    /// The PowerPoint add-in's ribbon: builds the add-in's container and hands PowerPoint's open, save and send commands to the add-in.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : DocumentApplicationRibbonBase
    {
        public Ribbon(IOfficeApplication officeApplication,
            IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
            : base(officeApplication, container, registrationsComparer, simpleInjectorRegistrationsFactory)
        {
            // The ribbon is passed in two of the builder's parameters, and the container is built
            // here, during construction, before any method is called on this ribbon.
            new PowerPointAddInContainerBuilder(injectionContainerWrapper, registrationsComparer, simpleInjectorRegistrationsFactory, officeApplication, this, this)
                .InitializeContainer();
        }

        protected override AddInApplicationType AddInApplicationType => AddInApplicationType.MsPowerPoint;

        /// <summary>
        /// Null until the initialization action in ThisAddIn.CreateRibbon stores the
        /// PowerPointAddIn instance; GetAddIn returns the value as it stands.
        /// </summary>
        public PowerPointAddIn AddIn { get; set; }

        public override string GetCustomUI(string RibbonID)
            => ReplaceNativeTabsVisibilityLabels(GetCustomRibbonResourceText("ZentaNor.Client.PowerPointAddIn.Ribbon.{0}.xml"));

        protected override DocumentApplicationAddInBase GetAddIn()
            => AddIn;

        protected override CommandBars GetAddInCommandBars()
            => Globals.ThisAddIn.Application.CommandBars;
    }
}
