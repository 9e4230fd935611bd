/*
 * Order values for three call handlers: operation error first, token refresh second, and clearing
 * recent locations third.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public static class DradaZoCallHandlersOrderValues
    {
        public const int OperationErrorHandlerOrder = 1;
        public const int RefreshTokenHandlerOrder = 2;
        public const int ClearRecentLocationsHandlerOrder = 3;
    }
}
