/*
 * Shows WPF dialogs and message boxes for extensibility callers. When called off the dispatcher's
 * thread, a method queues its work on the factory's dispatcher and blocks until that work
 * finishes. Open dialogs are tracked per extensibility instance in a stack keyed by an id from the
 * logical call context. The top dialog in that stack owns nested dialogs and parents message
 * boxes. Every method wraps its body in the trace-log decorator: OnEntry, then OnException decides
 * whether an exception is rethrown or swallowed, then OnExit with the result. When an exception is
 * swallowed, the method returns whatever the result variable held, normally its default.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using Window = System.Windows.Window;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Decorators.Contract;
namespace ZentaNor.Client.Extensibility
{
	internal class ExtensibilityDialogFactory : IExtensibilityDialogFactory
	{
		private readonly IMessageBoxHelper messageBoxHelper;
		private readonly IInjectionContainer container;
		/// <summary>
		/// Maps an extensibility instance id to the dialogs that instance has open, with the most
		/// recent on top. HasActiveDialog reads this map on the calling thread without going
		/// through the dispatcher.
		/// </summary>
		private readonly ConcurrentDictionary<string, Stack<Window>> extensibilityWindows;
		/// <summary>
		/// Created lazily on first use and shared by all factory instances.
		/// </summary>
		private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
		public ExtensibilityDialogFactory(Dispatcher dispatcher, IMessageBoxHelper messageBoxHelper, IInjectionContainer container)
		{
			Dispatcher = dispatcher;
			this.messageBoxHelper = messageBoxHelper;
			this.container = container;
			extensibilityWindows = new ConcurrentDictionary<string, Stack<Window>>();
		}
		public Dispatcher Dispatcher
		{
			get;
			set;
		}
		public bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window
		{
			bool? result = default(bool?);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[2]
				{
					viewModel,
					isSingleton
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				result = default(bool?);
				// Runs inline on the dispatcher thread. Otherwise Wait keeps the caller blocked
				// for the whole modal session, so result is set before it is returned.
				if (Dispatcher.CheckAccess())
				{
					result = ShowDialogInternal<T>(viewModel, isSingleton);
				}
				else
				{
					Dispatcher.BeginInvoke(new Action(delegate
					{
						result = ShowDialogInternal<T>(viewModel, isSingleton);
					})).Wait();
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		/// <summary>
		/// Reachable only through the interface. Parents the box to the caller's raw window handle
		/// instead of the tracked dialog stack.
		/// </summary>
		MessageBoxResult IExtensibilityDialogFactory.ShowMessageBox(IntPtr? parentWindowHandle, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, bool isTopMost)
		{
			MessageBoxResult result = MessageBoxResult.None;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[7]
				{
					parentWindowHandle,
					messageBoxText,
					caption,
					button,
					icon,
					defaultResult,
					isTopMost
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				result = MessageBoxResult.None;
				Action action = delegate
				{
					result = messageBoxHelper.Show(parentWindowHandle, messageBoxText, caption, button, icon, defaultResult, isTopMost);
				};
				if (Dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					Dispatcher.BeginInvoke(action).Wait();
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		public MessageBoxResult ShowMessageBoxWithOwner(System.Windows.Forms.IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
		{
			MessageBoxResult result = default(MessageBoxResult);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[6]
				{
					owner,
					message,
					caption,
					button,
					messageBoxImage,
					defautResult
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				// Unlike the other Show methods, this calls the helper directly on the calling
				// thread with no dispatcher marshalling.
				result = messageBoxHelper.Show(owner, message, caption, button, messageBoxImage, defautResult);
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
		{
			MessageBoxResult result = MessageBoxResult.None;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[6]
				{
					messageBoxText,
					caption,
					button,
					icon,
					defautResult,
					isTopMost
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				result = MessageBoxResult.None;
				Action action = delegate
				{
					// Parents the box to the newest open dialog of the current instance, or to
					// nothing when none is open. For example, with dialog A open and B opened from
					// it, the box is owned by B.
					Window parentWindowSafe = (GetExtensibilityActiveWindows().Any() ? GetExtensibilityActiveWindows().Peek() : null);
					result = messageBoxHelper.Show(parentWindowSafe, messageBoxText, caption, button, icon, defautResult, isTopMost);
				};
				if (Dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					Dispatcher.BeginInvoke(action).Wait();
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		public bool HasActiveDialog()
		{
			bool result = false;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[0]
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				// True only while a dialog pushed by ShowDialogInternal for the current instance
				// id is still on its stack.
				result = GetExtensibilityActiveWindows().Any();
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		public bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false) where T : Window
		{
			bool? result = default(bool?);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[3]
				{
					parentWindowHandle,
					viewModel,
					isSingleton
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				result = default(bool?);
				try
				{
					// Disables the native parent window so it can't take input while the dialog
					// runs. The finally below re-enables it even if showing the dialog throws.
					IfNotNullExtension.NullCheck(parentWindowHandle, (IntPtr? x) => NativeMethods.EnableWindow(x.Value, false));
					if (Dispatcher.CheckAccess())
					{
						result = ShowDialogInternal<T>(viewModel, isSingleton, parentWindowHandle);
					}
					else
					{
						// An exception thrown inside a BeginInvoke delegate is raised on the
						// dispatcher thread, and Wait does not rethrow it. A Win32Exception is
						// therefore captured here and rethrown on the caller's thread after Wait.
						// Other exception types are not carried back.
						Exception exception = null;
						Dispatcher.BeginInvoke(new Action(delegate
						{
							try
							{
								result = ShowDialogInternal<T>(viewModel, isSingleton, parentWindowHandle);
							}
							catch (Win32Exception exception2)
							{
								exception = exception2;
							}
						})).Wait();
						if (exception != null)
						{
							throw exception;
						}
					}
				}
				finally
				{
					IfNotNullExtension.NullCheck(parentWindowHandle, (IntPtr? x) => NativeMethods.EnableWindow(x.Value, true));
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		private Stack<Window> GetExtensibilityActiveWindows()
		{
			Stack<Window> result = default(Stack<Window>);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[0]
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				string extensibilityInstanceId = GetExtensibilityInstanceId();
				// The first call for an id creates that id's stack, and the entry then stays in
				// the map. A new Stack is allocated on every call, even when the key already
				// exists, and is discarded in that case.
				result = extensibilityWindows.GetOrAdd(extensibilityInstanceId, new Stack<Window>());
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		private string GetExtensibilityInstanceId()
		{
			string result = default(string);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[0]
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				// The value travels with the logical call context, so it follows the caller across
				// thread hops. Callers that never set it all share one key and one stack.
				result = (string)CallContext.LogicalGetData("3dPartyInstanceId") ?? string.Empty;
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		private bool? ShowDialogInternal<T>(object viewModel, bool isSingleton, IntPtr? parentWindowHandle = default(IntPtr?)) where T : Window
		{
			bool? result = default(bool?);
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[3]
				{
					viewModel,
					isSingleton,
					parentWindowHandle
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				Stack<Window> extensibilityActiveWindows = GetExtensibilityActiveWindows();
				// For a singleton, an already open window of type T is activated and null is
				// returned without showing a new one. SingleOrDefault throws if the stack holds
				// more than one T.
				T existingWindow = isSingleton ? extensibilityActiveWindows.OfType<T>().SingleOrDefault() : null;
				if (existingWindow != null)
				{
					existingWindow.Activate();
					result = default(bool?);
				}
				else
				{
					T window = container.Resolve<T>();
					// A live native handle wins as owner; IsWindow skips handles whose window is
					// gone. Only this branch hooks Closing. Otherwise the window is nested under
					// the current top dialog, or has no owner when the stack is empty.
					if (parentWindowHandle.HasValue && NativeMethods.IsWindow(parentWindowHandle.Value))
					{
						window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						window.Closing += OnDialogClosing;
						WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
						windowInteropHelper.Owner = parentWindowHandle.Value;
					}
					else if (extensibilityActiveWindows.Any())
					{
						window.Owner = extensibilityActiveWindows.Peek();
					}
					try
					{
						// Pushed before showing so that dialogs and message boxes opened during
						// the modal loop see this window as top.
						extensibilityActiveWindows.Push(window);
						using (DialogWrapper<T> dialogWrapper = new DialogWrapper<T>(window, container))
						{
							result = dialogWrapper.ShowDialog(viewModel);
						}
					}
					finally
					{
						// Pops until the window is gone, which also drops any dialogs still left
						// above it. With A, B, C on the stack and C on top, finishing B pops C and
						// then B, leaving A.
						while (extensibilityActiveWindows.Contains(window))
						{
							extensibilityActiveWindows.Pop();
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		/// <summary>
		/// Hooked only for windows owned by a native handle. Returns focus to the WPF owner if one
		/// is set, otherwise brings the native owner handle to the foreground.
		/// </summary>
		private void OnDialogClosing(object sender, CancelEventArgs e)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[2]
				{
					sender,
					e
				}
			};
			try
			{
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				Window window = sender as Window;
				if (window.Owner != null)
				{
					window.Owner.Activate();
				}
				else
				{
					WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
					NativeMethods.SetForegroundWindow(windowInteropHelper.Owner);
				}
			}
			catch (Exception ex)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, ex))
				{
					throw;
				}
			}
			// The method returns nothing, so null is logged as the result.
			ITraceLogCallDecorator.Value.OnExit(callInformation, null);
		}
	}
}
