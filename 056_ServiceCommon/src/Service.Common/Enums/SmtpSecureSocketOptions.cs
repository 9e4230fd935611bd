namespace ZentaNor.LDService.Common.Enums
{
    /// <summary>
    /// Specifies whether the client should attempt a secure SMTP connection to a mail server.
    /// </summary>
    public enum SmtpSecureSocketOptions
    {
        /// <summary>
        /// Values are implicit, 0 through 4, so inserting a member renumbers every member after it.
        /// </summary>
        None,
        Auto,
        SslOnConnect,
        StartTls,
        StartTlsWhenAvailable
    }
}
