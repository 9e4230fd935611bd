namespace ZentaNor.Client.Common.Contracts.Enums
{
    #region Msai68672
    public enum RegionStates
    {
        Normal,
        Minimized,
        Persist
    }
    #endregion
}
