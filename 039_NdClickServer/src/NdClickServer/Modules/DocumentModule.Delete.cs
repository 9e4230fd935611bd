/*
 * Deletes a document or attachment through the document service, filling in a default version and
 * number for attachments, and reads a seekable request body as text.
 */
extern alias Nancy2;
using System;
using System.IO;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;

namespace ZentaNor.NdClickServer.Modules
{
	public sealed partial class DocumentModule : NancyModule
	{
		#region Private Methods

		private object Delete(dynamic args)
		{
			Logger.Debug("Document Delete call was received");

			string id = ((string)args.doc).Trim();

			var attachmentId = args.attachmentId;

			// Only when an attachment id is given does a missing ver become 0 and a missing num
			// become 1.
			if (!string.IsNullOrWhiteSpace((string)attachmentId))
			{
				args.ver = args.ver ?? 0;

				args.num = args.num ?? 1;
			}

			return documentService.Delete(id, args.num, args.ver, args.attachmentId, args);
		}

		private string ReadRequestBodyAsString(Stream stream, System.Text.Encoding encoding = null)
		{
			if (stream.CanSeek)
			{
				using (StreamReader reader = new StreamReader(stream, encoding ?? System.Text.Encoding.UTF8, true, 4096, true))
				{
					var _position = stream.Position;
					// Rewind to read the whole body, then restore the old position; the reader
					// leaves the stream open.
					stream.Position = 0;
					var requestString = reader.ReadToEnd();

					stream.Position = _position;
					return requestString;
				}
			}

			// Non-seekable streams give an empty string.
			return string.Empty;
		}
		#endregion
	}
}
