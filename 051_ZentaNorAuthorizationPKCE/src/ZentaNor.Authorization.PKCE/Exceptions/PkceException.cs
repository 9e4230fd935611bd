using System;
using System.Runtime.Serialization;

namespace ZentaNor.Authorization.PKCE.Exceptions
{
#if !NETSTANDARD1_4

    [Serializable]
#endif

    public class PkceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PkceException"/>.
        /// </summary>
        public PkceException() { }

        /// <summary>
        /// Initializes a new instance of <see cref="PkceException"/>.
        /// </summary>
        public PkceException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of <see cref="PkceException"/>.
        /// </summary>
        public PkceException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of <see cref="PkceException"/>.
        /// </summary>

#if !NETSTANDARD1_4

        protected PkceException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
#endif
    }
}
