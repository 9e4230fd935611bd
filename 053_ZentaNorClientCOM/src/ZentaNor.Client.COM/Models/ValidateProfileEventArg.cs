/*
 * Carries a single int result to COM event handlers. No class interface is generated, so
 * IValidateProfileEventArg is exposed as the default interface.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("FFF06CD4-8201-4EF9-9716-607B45DC9F6D")]
    [ProgId("ZentaNor.ValidateProfileEventArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IValidateProfileEventArg))]
    [ComVisible(true)]
    [Serializable]
    public class ValidateProfileEventArg : IValidateProfileEventArg
    {
        public ValidateProfileEventArg(int result)
        {
            Result = result;
        }

        /// <summary>
        /// Set only by the constructor. For example, new ValidateProfileEventArg(2).ToString()
        /// gives "Result: 2;".
        /// </summary>
        public int Result { get; private set; }

        public override string ToString()
        {
            return $"Result: {Result};";
        }
    }
}
