/*
 * Holds the result of checking containers before a save, as a result object created empty and
 * filled by InitializeResult. The location collection is stored as given, and Result and the ready
 * state come from BaseOperationResult.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.IValidateContainersForSavingResult))]
    [global::System.Runtime.InteropServices.Guid("66CD7C48-773A-4C12-BD7B-58E4E520BED8")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.ValidateContainersForSavingResult")]
    public class ValidateContainersForSavingResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.IValidateContainersForSavingResult
    {
        public global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection Locations { get; private set; }

        public void InitializeResult(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection locations)
        {
            Result = (int)result;
            Locations = locations;

            // Runs after both values are assigned, so the ready state is set only once Locations
            // is in place.
            SetResultReadyState();
        }
    
        public override string ToString()
        {
            // If Locations is a LocationInfoCollection, which has no ToString override, the output
            // shows its type name rather than its entries.
            return string.Format("ResultReady: {0}, Result: {1}, Locations: {2}", ResultReady, (ExtensibilityResult)Result, Locations);
        }
    }

}
