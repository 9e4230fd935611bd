/*
 * Passes the result of checking containers before a save to event handlers as a result code and
 * the collection of locations. Both are set once in the constructor and have private setters, so
 * handlers can read them but not replace them.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.IValidateContainersForSavingResultEventArg))]
    [global::System.Runtime.InteropServices.Guid("155B4096-0339-4D01-9B0C-6309527F16C1")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.ValidateContainersForSavingResultEventArg")]
    public class ValidateContainersForSavingResultEventArg : global::ZentaNor.Client.COM.Interfaces.IValidateContainersForSavingResultEventArg
    {
        public ValidateContainersForSavingResultEventArg(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection locations)
        {
            // The enum becomes an int for COM; ToString casts it back so the output shows the
            // member name.
            Result = (int)result;
            Locations = locations;
        }

        public int Result { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection Locations { get; private set; }
        
        public override string ToString()
        {
            // A LocationInfoCollection has no ToString override, so Locations of that type prints
            // as its type name, not its entries.
            return string.Format("Result: {0}, Locations: {1}", (ExtensibilityResult)Result, Locations);
        }
    }

}
