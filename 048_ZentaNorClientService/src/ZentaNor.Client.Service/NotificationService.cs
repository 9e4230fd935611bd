/*
 * Relays application-wide events to a connected add-in over a WCF duplex callback channel, with
 * one instance per client session. Subscribing captures the caller's callback channel, attaches
 * filtered observers to the shared event stream and starts echoing document info updates. Each
 * observer forwards its message through CallMethod. Closing the channel or any failing callback
 * runs UnSubscribe, which disposes every observer and drops the callback.
 */
using System;
using System.Reactive.Linq;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.WCF;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.Service
{
	[ServiceBehavior( UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.PerSession )]
	[ExceptionShielding( "WCF Exception Shielding" )]
	public class NotificationService : INotificationService
	{
		public NotificationService()
		{
			// Fills the three dependency properties from the container; each setter action casts
			// the resolved instance to its interface.
			InjectionContainer.Current.BuildUp(
				new System.Collections.Generic.Dictionary<Type, Action<object>>
				{
					{ typeof( IEventStream ), instance => GlobalEvents = (IEventStream)instance },
					{ typeof( IExceptionLogger ), instance => ExceptionLogger = (IExceptionLogger)instance },
					{ typeof( IEchoingProcess ), instance => Echoing = (IEchoingProcess)instance },
				} );
		}

		public IEventStream GlobalEvents { get; set; }

		public IExceptionLogger ExceptionLogger { get; set; }
		public IEchoingProcess Echoing { get; set; }

		private IAddInCallback addInCallback;
		private IDisposable moveToHandler;
		private IDisposable logOutHandler;
		private IDisposable loginHandler;
		private IDisposable documentUploadedHandler;
		private IDisposable offlineModeChangedHandler;
		private IDisposable internetConnectionStateChangedHandler;

		private void OnChannelOnClosed( object sender, EventArgs args )
		{
			UnSubscribe();
		}

		private void UnSubscribe()
		{
			// Stops the echoing started at the end of SubscribeDocumentInfoUpdate before the
			// observers are detached.
			Echoing.UnsubscribeDocumentInfoUpdate();

			DisposeHandler( ref moveToHandler );
			DisposeHandler( ref logOutHandler );
			DisposeHandler( ref loginHandler );
			DisposeHandler( ref documentUploadedHandler );
			DisposeHandler( ref offlineModeChangedHandler );
			DisposeHandler( ref internetConnectionStateChangedHandler );

			// Clearing the callback lets a later SubscribeDocumentInfoUpdate from the same client
			// pass the equality check and subscribe again.
			addInCallback = null;
		}

		/// <summary>
		/// Takes the field by reference so that the disposed subscription is also cleared in the
		/// field itself.
		/// </summary>
		private void DisposeHandler( ref IDisposable handler )
		{
			handler.NullCheck( x => x.Dispose() );
			handler = null;
		}

		private void OnLoginStatusChanged( bool loginState )
		{
			CallMethod( () => addInCallback.LoginStatusChanged( loginState ) );
		}

		private void OnDocumentUploaded( DocumentUploadedMessage message )
		{
			CallMethod( () => addInCallback.DocumentUploaded( message ) );
		}

		private void OnMoveTo( MoveDocumentMessage message )
		{
			// Handled records the add-in's answer, so the filter in SubscribeDocumentInfoUpdate
			// skips moves that are already handled.
			CallMethod( () => message.Handled = addInCallback.MoveTo( message.LocalFileName, message.NewFileName ) );
		}

		private void OnOfflineModeChanged( OfflineModeChangedMessage message )
		{
			CallMethod( () => addInCallback.OfflineModeChanged( message ) );
		}

		private void OnInternetConnectionStateChanged( SystemInternetConnectionStateChangedMessage message )
		{
			CallMethod( () => addInCallback.InternetConnectionStateChanged( message ) );
		}

		/// <summary>
		/// Any exception from the add-in ends forwarding for this session: an aborted channel
		/// unsubscribes quietly, and other errors are logged first.
		/// </summary>
		private void CallMethod( Action method )
		{
			try
			{
				method();
			}
			catch( CommunicationObjectAbortedException )
			{
				UnSubscribe();
			}
			catch( Exception ex )
			{
				ExceptionLogger.Log( ex, true, false );
				UnSubscribe();
			}
		}

		#region MoveTo Callback

		public void SubscribeDocumentInfoUpdate()
		{
			var callback = OperationContext.Current.GetCallbackChannel<IAddInCallback>();

			// A repeat call from the client that is already registered returns early, so observers
			// are not attached twice.
			if( addInCallback == callback )
			{
				return;
			}

			moveToHandler = GlobalEvents.Of<MoveDocumentMessage>()
				.Where( message => !message.Handled )
				.Subscribe( OnMoveTo );

			logOutHandler = GlobalEvents.Of<LogoutMessage>()
				.Where( x => x.IsRenviDexMessage() )
				.Subscribe( _ => OnLoginStatusChanged( false ) );

			loginHandler = GlobalEvents.Of<LoginMessage>()
				.Where( i => i.IsRenviDexMessage() )
				.Subscribe( _ => OnLoginStatusChanged( true ) );

			documentUploadedHandler = GlobalEvents.Of<DocumentUploadedMessage>().Subscribe( OnDocumentUploaded );
			offlineModeChangedHandler = GlobalEvents.Of<OfflineModeChangedMessage>().Subscribe( OnOfflineModeChanged );
			internetConnectionStateChangedHandler = GlobalEvents.Of<SystemInternetConnectionStateChangedMessage>().Subscribe( OnInternetConnectionStateChanged );

			addInCallback = callback;
			Echoing.SubscribeDocumentInfoUpdate();
			// Closed runs UnSubscribe when the client disconnects, which releases the event stream
			// subscriptions.
			OperationContext.Current.Channel.Closed += OnChannelOnClosed;
		}
		#endregion
	}
}
