/*
 * Before each call to a method tagged with JournalMethod, OnEntry builds a string dictionary and
 * writes it as indented JSON through a TraceSource named ExtensibilityJournal. The dictionary
 * holds the date and the journal method name. It adds instance and client details when the target
 * is an AutorizationContextBase, and each argument whose parameter carries JournalParameter.
 * Methods without the attribute, or a Method that is not a MethodInfo, produce no entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DecoratorAddin.Decorators;
using Newtonsoft.Json;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Decorators
{
    public class ExtensibilityJournalDecorator : IExtensibilityJournalDecorator
    {
        private const string JournalSourceName = "ExtensibilityJournal";

        private const string JournalDateFormat = "M/dd/yyyy HH:mm:ss,fff (UTC zzz)";

        private const string JournalDateItemName = "date";

        private const string JournalMethodItemName = "method";

        private const string JournalInstanceItemName = "instance";

        /// <summary>
        /// The source is static and created on the first journal entry, so all decorator instances
        /// share it.
        /// </summary>
        private static readonly Lazy<TraceSource> journalSource = new Lazy<TraceSource>(() => new TraceSource(JournalSourceName));

        public void OnEntry(CallInformation callInfo)
        {
            var method = callInfo.Method as MethodInfo;
            if (method == null)
            {
                return;
            }

            var journalAttribute = method.GetCustomAttributes<JournalMethod>().FirstOrDefault();
            if (journalAttribute == null)
            {
                return;
            }

            // The attribute's Name replaces the method name only when it is not null; a method
            // Upload with no Name is journaled as "Upload".
            var journalData = new Dictionary<string, string> { [JournalDateItemName] = DateTime.Now.ToString(JournalDateFormat), [JournalMethodItemName] = journalAttribute.Name ?? method.Name };

            if (callInfo.Instance is AutorizationContextBase authContext)
            {
                var clientId = authContext.SessionClientId;
                var instanceId = authContext.ExtensibilityInstanceId;

                journalData[JournalInstanceItemName] = instanceId;
                // A null or empty client id is stored as null rather than hashed, and JsonConvert
                // writes it as a JSON null.
                journalData["client id hash"] = !string.IsNullOrEmpty(clientId) ? TraceLogCallDecorator.HashString(clientId) : null;
            }

            PopulateArguments(callInfo, journalData, method);

            WriteJournal(journalData);
        }

        private static void PopulateArguments(CallInformation callInformation, Dictionary<string, string> journalData, MethodInfo methodInfo)
        {
            var parameters = methodInfo.GetParameters()
                .Select(x => new { ArgumentName = x.Name, Index = x.Position, JournalAttribute = x.GetCustomAttributes<JournalParameter>().FirstOrDefault() })
                .Where(x => x.JournalAttribute != null)
                .ToList();

            foreach (var parameter in parameters)
            {
                var journalName = parameter.JournalAttribute.Name ?? parameter.ArgumentName;
                // A null argument is journaled as the text "null". When HashParameterValue is set,
                // that text is hashed as well.
                var value = callInformation.MethodArguments[parameter.Index]?.ToString() ?? "null";

                if (parameter.JournalAttribute.HashParameterValue)
                {
                    value = TraceLogCallDecorator.HashString(value);
                }

                // Journal names share keys with the fixed entries, so a name such as "date" or
                // "method" overwrites them. Two parameters with the same journal name keep only
                // the later value.
                journalData[journalName] = value;
            }
        }

        private void WriteJournal(Dictionary<string, string> journalData)
        {
            var message = JsonConvert.SerializeObject(journalData, Formatting.Indented);
            journalSource.Value.TraceInformation(message);
        }
    }
}
