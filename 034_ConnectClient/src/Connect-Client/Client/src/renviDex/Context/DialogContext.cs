/*
 * Keeps the WPF window a dialog currently uses, stored under the key "CurrentWindow" through the
 * base context's property methods.
 */
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;
using System.Windows;

namespace ZentaNor.Client
{
    public class DialogContext : Context
	{
		public DialogContext(IContextManager<DialogContext> contextManager) : base(contextManager)
		{
		}

		public Window CurrentWindow
		{
			get => GetProperty<Window>("CurrentWindow");
			set => SetProperty("CurrentWindow", value);
		}
	}
}
