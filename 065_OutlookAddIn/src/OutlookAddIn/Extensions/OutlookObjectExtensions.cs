using System;

namespace ZentaNor.LorsaZa.OutlookAddIn.Extensions
{
    public static class OutlookObjectExtensions
    {
        /// <summary>
        /// Reads a value of an Outlook object; the default value when the object is gone or Outlook refuses the call.
        /// </summary>
        public static TResult GetSafe<TSource, TResult>(this TSource source, Func<TSource, TResult> getValue, TResult defaultValue = default(TResult))
        {
            if (source == null)
            {
                return defaultValue;
            }

            try
            {
                return getValue(source);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
