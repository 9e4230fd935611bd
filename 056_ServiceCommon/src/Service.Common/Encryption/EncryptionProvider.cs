namespace ZentaNor.LDService.Common.Encryption
{
    public static class EncryptionProvider
    {
        /// <summary>
        /// Encrypts with the account the service runs under (the installer encrypts for that account too).
        /// </summary>
        public static IEncryptor Default { get; } = new Encryptor();
    }
}
