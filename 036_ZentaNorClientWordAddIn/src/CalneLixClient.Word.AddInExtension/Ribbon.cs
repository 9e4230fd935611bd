using DecoratorAddin.Decorators;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using C = ZentaNor.Client;
using ResDe = ZentaNor.Client.WordAddIn.Properties.Resources;

namespace ZentaNor.Client.WordAddIn
{

    public partial class Ribbon : DocumentApplicationRibbonBase
    {
        internal static class RibbonConstants
        {
            internal const string NdCompareButtonId = "NdCompareButton";
            internal const string NdCompareGroupId = "NdGroupCompare";
            internal const string LoadingLabelId = "LoadingLabel";
            internal const string NdSaveAsAttachmentButtonId = "NdSaveDocumentAsAttachment";
        }

        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        public WordAddIn AddIn { get; set; }
        public IEventStream GlobalEvents { get; set; }
    }
}
