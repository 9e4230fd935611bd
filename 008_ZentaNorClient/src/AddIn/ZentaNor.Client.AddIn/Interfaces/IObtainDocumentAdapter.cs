namespace ZentaNor.Client.AddIn.Interfaces
{
    /// <summary>
    /// Obtains (downloads and echoes) a document for a request of the download worker.
    /// </summary>
    public interface IObtainDocumentAdapter<TRequest, TResult>
    {
        /// <summary>
        /// One call handles one request and returns its result.
        /// </summary>
        TResult ProcessRequest(TRequest request);
    }
}
