using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// MultipartUploadOptions
    /// </summary>
    [Flags]
    public enum MultipartUploadOptions
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// AllocateSubVersion
        /// </summary>
        AllocateSubVersion = (1 << 0),

        /// <summary>
        /// IgnoreCheckout
        /// </summary>
        IgnoreCheckout = (1 << 1),

        /// <summary>
        /// DoNotUpdateModInfo
        /// </summary>
        DoNotUpdateModInfo = (1 << 2),

        /// <summary>
        /// Official
        /// </summary>
        Official = (1 << 3),

        /// <summary>
        /// Force
        /// </summary>
        Force = (1 << 4),

        /// <summary>
        /// PreserveEmail
        /// </summary>
        PreserveEmail = (1 << 5),

        /// <summary>
        /// IsNewlyDropped
        /// </summary>
        IsNewlyDropped = (1 << 6),

        /// <summary>
        /// DoNotNotify
        /// </summary>
        DoNotNotify = (1 << 7),

        /// <summary>
        /// AddToRecent
        /// </summary>
        AddToRecent = (1 << 8),

        /// <summary>
        /// CheckoutRequired
        /// </summary>
        CheckoutRequired = (1 << 9)
    }
}
