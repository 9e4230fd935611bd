/*
 * Carries one profile attribute as four public fields: a numeric id, a name, a repository id and
 * an untyped value. AutoDual exposes these fields directly to COM clients. The Obsolete attribute
 * makes references to the type raise compiler warnings.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [global::System.Runtime.InteropServices.Guid("497B8888-8BD5-3952-8967-FF0BB610FA4A")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.NdProfileAttribute")]
    [global::System.Obsolete("Use only in IRenviDexAddInUtilities and IEchoingDataService(Add-in extensibility).")]
    public class NdProfileAttribute
    {
        public int Id;
        public object Value;
        public string Name;
        public string RepositoryId;

        public override string ToString()
        {
            // Value is formatted through its own ToString, and a null Value or Name prints as
            // empty text.
            return string.Format("Id: {0}, Value: {1}, Name : {2}, RepositoryId: {3}", Id, Value, Name, RepositoryId);
        }

    }

}
