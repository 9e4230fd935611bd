/*
 * Wraps Marshal and GC calls for COM interop behind IMarshalWrapper. It can release single objects
 * or lists of them, force garbage collection, and find running or registered COM classes by
 * ProgID. Null and non-COM objects are skipped instead of being passed to Marshal.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class MarshalWrapper : IMarshalWrapper
    {
        private const int MsOfficeApplicationIsNotStartedErrorCode = -2147221021;

        /// <summary>
        /// Decrements each item's wrapper count once and then clears the list. Garbage collection
        /// runs only for a non-empty list, and a null or empty list does nothing at all.
        /// </summary>
        public void ReleaseComObjects(IList<object> items, bool forcePerformGarbageCollection = true)
        {
            if (items!=null && items.Any())
            {
                foreach (var item in items)
                {
                    ReleaseComObject(item);
                }
            
                items.Clear();
                
                if (forcePerformGarbageCollection)
                {
                    ForcePerformGarbageCollection();
                }
            }
        }

        public void ReleaseComObject(object obj)
        {
            // Marshal.ReleaseComObject rejects non-COM objects, which is why IsComObject is
            // checked first.
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }

        public void Release(IntPtr pUnk)
        {
            Marshal.Release(pUnk);
        }

        /// <summary>
        /// FinalReleaseComObject drops the wrapper count to zero, so any other code holding the
        /// same wrapper loses it as well.
        /// </summary>
        public void FinalReleaseComObject(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.FinalReleaseComObject(o);
            }
        }

        /// <summary>
        /// Unlike ReleaseComObjects, this method never forces a garbage collection afterwards.
        /// </summary>
        public void FinalReleaseComObjects(IList<object> objects)
        {
            if (objects != null && objects.Any())
            {
                foreach (var o in objects)
                {
                    FinalReleaseComObject(o);
                }
                objects.Clear();
            }
        }

        public void ForcePerformGarbageCollection()
        {
            // Collect and wait twice, because objects kept alive until their finalizers ran in the
            // first pass can only be reclaimed in the second.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public object GetActiveObject(string progId)
        {
            return Marshal.GetActiveObject(progId);
        }

        /// <summary>
        /// Returns null only for the COMException whose code matches the constant. Other COM errors
        /// are rethrown, and non-COM exceptions pass through.
        /// </summary>
        public object GetActiveObjectSafe(string progId)
        {
            try
            {
                return Marshal.GetActiveObject(progId);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == MsOfficeApplicationIsNotStartedErrorCode)
                {
                    return null;   
                }

                throw;
            }
        }

        /// <summary>
        /// Checks that class with given class name is registered on the system.
        /// </summary>
        /// <param name="progId">Name of the class. For example "Excel.Application", "Word.Application"
        /// but not "Excel.Application.11". This parameter is a progID as it seen in an IDE with properties
        /// and methods hints.</param>
        /// <returns>True if the COM class is registered.</returns>
        public bool CheckComTypeIsRegistered(string progId)
        {
            return Type.GetTypeFromProgID(progId) != null;
        }
    }
}
