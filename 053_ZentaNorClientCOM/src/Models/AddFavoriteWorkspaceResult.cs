/*
 * Reports the outcome of adding a workspace to favorites. The object starts empty with ResultReady
 * false. InitializeResult later stores the result code, the workspace id and the profile
 * attributes, and only then raises the ready flag inherited from BaseOperationResult.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("679FC6B1-2C46-4AAC-8379-5164AF19E231")]
    [ProgId("ZentaNor.AddFavoriteWorkspaceResult")]
    [ComDefaultInterface(typeof(Interfaces.IAddFavoriteWorkspaceResult))]
    public class AddFavoriteWorkspaceResult : BaseOperationResult, Interfaces.IAddFavoriteWorkspaceResult
    {
        public string WorkspaceId { get; private set; }
        public Interfaces.IProfileAttributesCollection Attributes { get; private set; }

        public void InitializeResult(ExtensibilityResult result, string workspaceId,
            Interfaces.IProfileAttributesCollection attributes)
        {
            // The enum is kept as an int, so COM clients read a plain number.
            Result = (int) result;
            WorkspaceId = workspaceId;
            Attributes = attributes;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Casting back to ExtensibilityResult prints the member name, or the bare number if it
            // matches no member.
            return $"ResultReady: {ResultReady}; Result: {(ExtensibilityResult) Result}, WorkspaceId: {WorkspaceId}, Attributes : {Attributes}";
        }
    }
}
