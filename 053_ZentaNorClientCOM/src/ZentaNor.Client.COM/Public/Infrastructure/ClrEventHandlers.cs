using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure;

/// <summary>
/// Represents the method that will handle the event for document deleted shell dialog result.
/// </summary>
/// <param name="sender">
/// A common event argument. For COM visibility, it is forced to be type 'object'.
/// </param>
/// <param name="arg">
/// The result of the document deleted shell dialog event form transformed to exposable for COM type.
/// </param>
[ComVisible(false)]
public delegate void DocumentDeletedShellDialogResultEventHandler(object sender, IDocumentDeletedShellDialogResultEventArg arg);
