namespace ZentaNor.LDService.Dashboard.Helpers
{
    public enum ResultMessageTypeEnum
    {
        Successful = 0,
        Failed = 1,
        Warning = 2
    }
}
