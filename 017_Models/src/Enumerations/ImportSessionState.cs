namespace ZentaNor.DocumentImport.Contracts.Enumerations
{
    public enum ImportSessionState
    {
        ReadyToUpload,
        Uploading,
        Canceling,
        Finalizing,
        Completed 
    }
}
