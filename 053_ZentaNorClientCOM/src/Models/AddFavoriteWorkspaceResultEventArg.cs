/*
 * Event payload with the same three values as AddFavoriteWorkspaceResult. The constructor fixes
 * them once and they are read-only afterwards, so it has no ready flag to check.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8A711A85-C572-42A0-9ECB-8F109E684612")]
    [ProgId("ZentaNor.AddFavoriteWorkspaceResultEventArg")]
    [ComDefaultInterface(typeof(Interfaces.IAddFavoriteWorkspaceResultEventArg))]
    public class AddFavoriteWorkspaceResultEventArg : Interfaces.IAddFavoriteWorkspaceResultEventArg
    {
        public AddFavoriteWorkspaceResultEventArg(ExtensibilityResult result, string workspaceId,
            Interfaces.IProfileAttributesCollection attributes)
        {
            // The enum is stored as an int for COM, and ToString casts it back to print the member
            // name.
            Result = (int) result;
            WorkspaceId = workspaceId;
            Attributes = attributes;
        }

        public int Result { get; private set; }
        public string WorkspaceId { get; private set; }
        public Interfaces.IProfileAttributesCollection Attributes { get; private set; }

        public override string ToString()
        {
            // A null Attributes collection appears as empty text after 'Attributes :' rather than
            // throwing.
            return $"Result: {(ExtensibilityResult) Result}, WorkspaceId: {WorkspaceId}, Attributes : {Attributes}";
        }
    }
}
