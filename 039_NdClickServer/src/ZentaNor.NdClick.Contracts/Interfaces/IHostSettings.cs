namespace ZentaNor.NdClick.Contracts.Interfaces
{
    /// <summary>
    /// The API host and the user that the local document list belongs to.
    /// </summary>
    public interface IHostSettings
    {
        string GetHost();

        string GetUser();
    }
}
