using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZentaNor.LorsaZa.Common.Helpers
{
    public static class ReleaseManager
    {
        /// <summary>
        /// Releases the Outlook COM objects that were taken during an operation.
        /// </summary>
        public static void DischargeComObjects(IEnumerable<object> comObjects)
        {
            foreach (var comObject in comObjects)
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }
        }
    }
}
