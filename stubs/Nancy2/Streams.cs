// Stand-in for Nancy 2.x: RequestStream (a request body that can be read again from the start), StreamResponse with
// AsAttachment, MimeTypes (handed on to System.Web's MIME map) and the OWIN delegate extension UseNancy, which puts the
// engine into an ASP.NET Core app.UseOwin(...) pipeline with the request body buffered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Nancy.IO
{
    public class RequestStream : MemoryStream
    {
        private RequestStream(byte[] content)
            : base(content, false)
        {
        }

        public static RequestStream FromStream(Stream stream)
        {
            var position = stream.CanSeek ? stream.Position : 0;
            if (stream.CanSeek)
                stream.Position = 0;
            // The whole body is copied into memory here, whereas Nancy's RequestStream can move a
            // large body to a temporary file.
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            if (stream.CanSeek)
                stream.Position = position;
            return new RequestStream(copy.ToArray()) { Position = position };
        }
    }
}

namespace Nancy.Responses
{
    public class StreamResponse : Response
    {
        public StreamResponse(Func<Stream> source, string contentType)
        {
            ContentType = contentType;
            Contents = stream =>
            {
                using (var content = source())
                    content.CopyTo(stream);
            };
        }
    }
}

namespace Nancy
{
    public static class MimeTypes
    {
        public static string GetMimeType(string fileName) => System.Web.MimeMapping.GetMimeMapping(fileName);
    }

    public static class AttachmentExtensions
    {
        public static Response AsAttachment(this Response response, string fileName = null, string contentType = null)
        {
            // A null fileName is written as it comes here, whereas Nancy takes a file response's
            // own name or throws.
            response.Headers["Content-Disposition"] = "attachment; filename=" + fileName;
            if (contentType != null)
                response.ContentType = contentType;
            return response;
        }
    }
}

namespace Nancy.Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class DelegateExtensions
    {
        public static Action<Func<AppFunc, AppFunc>> UseNancy(this Action<Func<AppFunc, AppFunc>> builder, NancyOptions options = null)
        {
            var nancy = NancyMiddleware.UseNancy(options);
            builder(next =>
            {
                var app = nancy(next);
                return environment =>
                {
                    environment["owin.RequestBody"] = IO.RequestStream.FromStream((Stream)environment["owin.RequestBody"]);
                    return app(environment);
                };
            });
            return builder;
        }
    }
}
