namespace ZentaNor.Rest.Contracts.Controllers.NdThread
{
    /// <summary>
    /// NdThread api services.
    /// </summary>
    public interface INdThreadFacade
    {
        /// <summary>
        /// Access to Document operations.
        /// </summary>
        IDocument Document { get; set; }
    }
}
