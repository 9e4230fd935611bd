/*
 * Handler receiving an IValidateContainersForSavingResultEventArg with the result and the
 * locations.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void ValidateContainersForSavingEventHandler(object sender, IValidateContainersForSavingResultEventArg arg);
}
