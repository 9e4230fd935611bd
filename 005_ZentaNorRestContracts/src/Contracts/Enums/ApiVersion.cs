namespace ZentaNor.Rest.Contracts.Enums
{
    public enum ApiVersion
    {
        V1 = 0,
        V2 = 1,
        NdThreadV2 = 2
    }
}
