/*
 * Event data for a login browser navigation, with a matching handler delegate. It carries the URL,
 * HTTP response code, EO resource handler and network error.
 */
using System;
using EO.WebBrowser;
using EO.WebEngine;

namespace ZentaNor.Client.Presentation.Infrastructure
{
    [Serializable]
    public delegate void LoginBeforeNavigateHandler(object sender, BeforeNavigateEventArgsWrapper e);

    public partial class BeforeNavigateEventArgsWrapper : EventArgs
    {
        public string Url { get; set; }
        public int HttpResponseCode { get; set; }
        public ResourceHandler ResourceHandler { get; set; }
        public NetErrorEvent NetError { get; set; }
    }
}
