using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
    }
}
