/*
 * One process-wide System.Net.CookieContainer, created on the first read of Current through Lazy's
 * default thread-safe mode and then shared by every later read.
 */
using System;
using System.Net;

namespace ZentaNor.Client.Common.Infrastructure
{
    public static class CookieContainer
    {
        private static readonly Lazy<System.Net.CookieContainer> container = new Lazy<System.Net.CookieContainer>(() =>
        {
            return new System.Net.CookieContainer();
        });

        public static System.Net.CookieContainer Current
        {
            get { return container.Value; }
        }
    }
}
