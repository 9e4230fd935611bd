/*
 * Recognises e-mail message extensions (eml, msg) without regard to case; the value is compared as
 * given, so one with a leading dot does not match.
 */
using System;
using System.Linq;

namespace ZentaNor.Client.Presentation.Helpers
{
    public static class FileExtensionHelper
    {
        #region Static And Constant Fields

        private static readonly string[] emailExtensions = new[] { "eml", "msg" };

        #endregion

        #region Public Methods

        public static bool IsMessageExtension(string extension)
        {
            return emailExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        #endregion
    }
}
