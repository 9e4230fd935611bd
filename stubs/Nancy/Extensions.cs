// Stand-in for Nancy: Nancy.Extensions, the helpers the views and modules call on a request.
using System.IO;
using System.Text;

namespace Nancy.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>The rest of the stream as text (UTF-8 unless said), leaving a seekable stream where it was.</summary>
        public static string AsString(this Stream stream, Encoding encoding = null)
        {
            var position = stream.CanSeek ? stream.Position : 0;
            var text = new StreamReader(stream, encoding ?? Encoding.UTF8, true, 4096, true).ReadToEnd();
            if (stream.CanSeek)
                stream.Position = position;
            return text;
        }
    }
}
