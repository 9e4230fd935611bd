/*
 * Resolves the executor for an after-save command. The command's runtime type is looked up in
 * CommandMapping to get an executor type, and the container builds that executor. The command and
 * the container's services are then pushed into it. CommandMapping must be assigned before any
 * lookup, and the same helper is handed to executors so they can resolve their follow-up commands.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.IoC.Interfaces;
// ReSharper disable TemplateIsNotCompilable

namespace ZentaNor.Client.Common.AfterSaveCommands
{
    /// <summary>
    /// This is the main dispatcher which takes in commands and dispatches them to their executors.
    /// </summary>
    public class CommandExecutorHelper
    {
        private Dictionary<Type,Type> commandMapping;

		public CommandExecutorHelper(IInjectionContainer container)
		{
            Container = container;
		}

        public Dictionary<Type, Type> CommandMapping
        {
            get
            {
                return commandMapping;
            }

            set
            {
                commandMapping = value;
            }
        }


        public ICommandExecutor GetExecutor(BaseAfterSaveCommand baseAfterSaveCommand)
        {
            // The lookup uses the exact runtime type, so a subclass of a mapped command is not
            // matched, and an unmapped type throws KeyNotFoundException.
            var commandType = CommandMapping[baseAfterSaveCommand.GetType()];
            // The mapped type must implement ICommandExecutor, or this cast throws
            // InvalidCastException.
            var commandExecutor = (ICommandExecutor)Container.Resolve(commandType);
		    // Initialize runs before BuildUp and replaces whatever command model the container
		    // passed to the constructor.
		    commandExecutor.Initialize(baseAfterSaveCommand);
            // BuildUp resolves the executor's services, including the ExceptionLogger that Execute
            // needs on its failure path.
            commandExecutor.BuildUp(Container);
            return commandExecutor;
        }

        public IInjectionContainer Container { get; set; }
    }
}
