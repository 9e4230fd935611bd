/*
 * Exposes a profile validation outcome to COM. It reuses the Result value and ready state
 * inherited from BaseOperationResult and presents Result under the name ValidationResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("8DF71862-0A07-419B-B4A0-F9EE75F88F92")]
    [ProgId("ZentaNor.ValidateProfileResult")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IValidateProfileResult))]
    [ComVisible(true)]
    [Serializable]
    public class ValidateProfileResult : BaseOperationResult, IValidateProfileResult
    {
        public int ValidationResult => Result;

        public void InitializeResult(int result)
        {
            // The value is stored before SetResultReadyState runs, so it is in place by the time
            // the result is marked ready.
            Result = result;
            SetResultReadyState();
        }

        public override string ToString()
        {
            return $"ValidationResult: {ValidationResult}, " +
                $"ResultReady: {ResultReady}";
        }
    }
}
