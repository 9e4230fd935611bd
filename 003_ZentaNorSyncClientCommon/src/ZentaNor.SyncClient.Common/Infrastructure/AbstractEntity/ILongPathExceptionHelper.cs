/*
 * Declares detection of long-path failures from an exception and an item path, with an isItemFile
 * flag that defaults to false. It also declares a throwing helper whose inner exception is
 * optional.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ILongPathExceptionHelper
    {
        bool CheckIfLongPathException(Exception exception, string itemFullPath, bool isItemFile = false);

        void ThrowPathTooLongException(Exception innerException = null);
    }
}
