/*
 * Unity interception behavior that writes an audit journal entry before each call to a method
 * marked with JournalMethod. Invoke builds a string dictionary holding a UTC timestamp and the
 * method name. When the target derives from AutorizationContextBase, it also adds the instance id
 * and a hashed client id. It then adds every argument whose parameter carries JournalParameter,
 * serializes the dictionary as indented JSON and traces it to the ExtensibilityJournal source. The
 * call then always continues down the pipeline.
 */
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace ZentaNor.Client.Extensibility.Helpers
{
    /// <summary>
    /// Class that is scanning public wrapper call parameters for presense of any parameters that are marked with JournalParameter attribute
    /// It is creating a dictionary of matching arguments with key is JournalParameterattribute name or arguments parameter name and value is value of argument
    /// This dictionary is serialized in json and saved to log using trace source for channel ExtensibilityJournal
    /// </summary>
    public class ExtensibilityJournaInterceptionBehavior : IInterceptionBehavior
    {
        public const string JOURNAL_SOURCE_NAME = "ExtensibilityJournal";
        private const string JOURNAL_DATE_FORMAT = "M/dd/yyyy HH:mm:ss,fff";
        private const string JOURNAL_DATE_ITEM_NAME = "date";
        private const string JOURNAL_METHOD_ITEM_NAME = "method";
        private const string JOURNAL_INSTANCE_ITEM_NAME = "instance";

        /// <summary>
        /// One static trace source is shared by all behavior instances and is created on the first
        /// journal write; its listeners come from configuration under JOURNAL_SOURCE_NAME.
        /// </summary>
        private static readonly Lazy<TraceSource> journalSource = new Lazy<TraceSource>(() => new TraceSource(JOURNAL_SOURCE_NAME));

        private void WriteJournal(Dictionary<string, string> journalData)
        {
            var serializedData = JsonConvert.SerializeObject(journalData, Formatting.Indented);
            journalSource.Value.TraceInformation(serializedData);
        }

        /// <summary>
        /// Returns an empty string when there are no arguments at all, "null" when no parameter has
        /// the name or its value is null, and otherwise the value's ToString(); for example, an int
        /// argument 5 gives "5".
        /// </summary>
        private static string GetArgumentValue(IParameterCollection arguments, string name)
        {
            if ((arguments == null) || (arguments.Count == 0))
            {
                return string.Empty;
            }

            var value = "null";
            for (int i = 0; i < arguments.Count; i++)
            {
                if (arguments.ParameterName(i) == name)
                {
                    var item = arguments[i];
                    if (item == null)
                    {
                        break;
                    }
                    value = item.ToString();
                    break;
                }
            }
            return value;
        }

        private static void PopulateArguments(IMethodInvocation input, Dictionary<string, string> journalData, MethodInfo methodInfo)
        {
            // Only the first JournalParameter on each parameter is used, and parameters without
            // the attribute are skipped.
            var journalAttributes = methodInfo.GetParameters()
                .Select(x => new
                {
                    ArgumentName = x.Name,
                    JournalAttribute = x.GetCustomAttributes<JournalParameter>().FirstOrDefault()
                }).Where(x => x.JournalAttribute != null).ToList();

            foreach (var journalAttribute in journalAttributes)
            {
                // Keys go through the indexer, so a JournalParameter name equal to "date",
                // "method" or "instance" overwrites that built-in entry.
                var key = journalAttribute.JournalAttribute.Name ?? journalAttribute.ArgumentName;
                var value = GetArgumentValue(input.Arguments, journalAttribute.ArgumentName);
                // Hashing runs on the string form, so the markers "null" and empty string are
                // hashed too.
                if (journalAttribute.JournalAttribute.HashParameterValue)
                    value = ExtensibilityTraceLogCallHandler.HashString(value);

                journalData[key] = value;
            }
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var methodInfo = input.MethodBase as MethodInfo;
            if (methodInfo != null)
            {
                var methodAttribute = methodInfo.GetCustomAttributes<JournalMethod>().FirstOrDefault();
                if (methodAttribute != null)
                {
                    var journalData = new Dictionary<string, string>();
                    // Month has no leading zero, and milliseconds follow a comma.
                    journalData[JOURNAL_DATE_ITEM_NAME] = DateTime.UtcNow.ToString(JOURNAL_DATE_FORMAT);
                    journalData[JOURNAL_METHOD_ITEM_NAME] = methodAttribute.Name ?? methodInfo.Name;

                    var authorizationContext = input.Target as AutorizationContextBase;
                    if (authorizationContext != null)
                    {
                        var clientId = authorizationContext.SessionClientId;
                        var instanceId = authorizationContext.ExtensibilityInstanceId;
                        journalData[JOURNAL_INSTANCE_ITEM_NAME] = instanceId;
                        // Only a hash of the client id is logged; a null or empty id is stored as
                        // a null value.
                        journalData["client id hash"] = !string.IsNullOrEmpty(clientId)
                            ? ExtensibilityTraceLogCallHandler.HashString(clientId)
                            : null;
                    }

                    PopulateArguments(input, journalData, methodInfo);
                    WriteJournal(journalData);
                }
            }

            // Runs whether or not an entry was written. Because the entry is written first, it
            // records the call attempt, not its outcome or any exception.
            return getNext()(input, getNext);
        }

        public IEnumerable<Type> GetRequiredInterfaces()
        {
            return Type.EmptyTypes;
        }

        /// <summary>
        /// Always true, so the per-method filtering happens only through the JournalMethod check in
        /// Invoke.
        /// </summary>
        public bool WillExecute => true;
    }
}
