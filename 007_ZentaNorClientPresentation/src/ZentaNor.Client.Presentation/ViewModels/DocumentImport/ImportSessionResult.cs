/*
 * A flags enum, so results combine bitwise; for example Successful | PartiallyFailed equals 3.
 */
using System;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    [Flags]
    public enum ImportSessionResult
    {
        None = 0,
        Successful = 1,
        PartiallyFailed = 2,
        Failed = 4,
    }
}
