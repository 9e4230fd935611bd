// Stand-in for the mshtml interop (Microsoft.mshtml): the HTML document of the Internet Explorer control that the
// embedded-browser login view reads its address from. Internet Explorer is not here.
namespace mshtml
{
    public interface HTMLDocument
    {
        string url { get; set; }
    }
}
