/*
 * Two Nancy handlers that ask the document service to forget something and return its result
 * unchanged. Forget builds its arguments from form fields. ForgetPaths passes the raw request body
 * through.
 */
extern alias Nancy2;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using Nancy2::Nancy;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed partial class DocumentModule : NancyModule
    {

        private dynamic Forget(dynamic args)
        {
            Logger.Debug("Document Forget call was received");
            var doc = ((string)Request.Form.doc).Trim();
            doc = doc.Trim();
            string attachmentId = (string)Request.Form.attachmentId;
            int num;
            int consolidationNumber;
            // Without an attachment id, the num and ver fields must both parse as integers, or
            // int.Parse throws.
            if (string.IsNullOrWhiteSpace(attachmentId))
            {
                num = int.Parse(Request.Form.num);
                consolidationNumber = int.Parse(Request.Form.ver);
            }
            else
            {
                attachmentId = attachmentId.Trim();
                // With an attachment id, a missing ver field gives consolidation number 0, so
                // num=3 with no ver forwards (doc, 3, 0, id).
                consolidationNumber = Request.Form.ver == null ? 0 : int.Parse(Request.Form.ver);
                num = int.Parse(Request.Form.num);
            }
            return this.documentService.Forget(doc, num, consolidationNumber, attachmentId);
        }

        private dynamic ForgetPaths(dynamic args)
        {
            Logger.Debug("ForgetPaths call was received");
            // The whole body is read as text and forwarded unparsed, leaving its format to the
            // service.
            string requestBody = ReadRequestBodyAsString(Nancy2::Nancy.IO.RequestStream.FromStream(Request.Body), null);
            return this.documentService.ForgetPaths(requestBody);
        }
    }
}
