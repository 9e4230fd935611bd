/*
 * Builds target file paths and temporary files for synced documents, versions and attachments
 * under a storage root. The root comes from the cabinet's settings or, when blank, from the
 * service settings. GetPath expands %name% segments in it from creator, creation date, cabinet,
 * custom profile attributes and similar values, cleans each segment, and creates the directory
 * through the injected file system. GetFullFilePath then appends a name built from the document
 * id, version or attachment data and an optional index, shortening it when the whole path grows
 * too long. CreateTempFileStream places a randomly named file in the same resolved directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EnsureThat;

using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.DTO;

using NLog;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
	public class StorageLocation : IStorageLocation
	{
	    /// <summary>
	    /// Upper bound, in characters, on the whole combined path (directory plus file name) that
	    /// both GetFullFilePath overloads accept before falling back to a shorter name.
	    /// </summary>
	    private const int          MaxFileNameLength                 = 259;
		/// <summary>
		/// Built-in parameter names, matched case-insensitively against the text between a
		/// segment's percent signs; they are tested before custom profile attributes, so an
		/// attribute with one of these names is never reached.
		/// </summary>
		private const string       CreatorReplaceableParameter       = "creator";
		private const string       CremonthReplaceableParameter      = "cremonth";
		private const string       CreyearReplaceableParameter       = "creyear";
		private const string       CabReplaceableParameter           = "cab";
		private const string       AlphaReplaceableParameter         = "alpha";
		private const string       FlexStoreIdReplaceableParameter   = "flexstoreid";
		/// <summary>
		/// Used for any segment that resolves to null, to empty, or to only trailing spaces or
		/// dots, for an unknown parameter, and for a creation year of 1900 or earlier.
		/// </summary>
		private const string       NaReplaceableParameter            = "EMPTY";
		private const char         InvalidCharReplacementParameter   = '_';

		/// <summary>
		/// Union of invalid file-name and path characters; each occurrence in names and segments is
		/// replaced by the underscore.
		/// </summary>
		private static readonly string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

		private readonly IFileSystem           fileSystem;
		private readonly IServiceSettingsManager serviceSettingsManager;
		private readonly ILogger               logger;

		public StorageLocation(
			[NotNull] IServiceSettingsManager serviceSettingsManager,
			[NotNull] IFileSystem fileSystem,
			[NotNull] ILoggerProvider loggerProvider)
		{
			this.serviceSettingsManager = Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
			this.fileSystem = Ensure.Any.IsNotNull(fileSystem, nameof(fileSystem));

			Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));

			logger = loggerProvider.Jobs;
		}

		/// <summary>
		/// Builds a version's path as directory plus "&lt;name&gt;
		/// &lt;id&gt;v&lt;version&gt;&lt;index&gt;.&lt;ext&gt;". Example: DocumentId 42, empty
		/// VersionName, Name "Report", no VersionLabel, Number 3, Extension "pdf", index 2 gives
		/// "Report 42v3(2).pdf"; index 0 drops "(2)". If the combined path exceeds 259 characters,
		/// the name part is dropped, leaving "42v3(2).pdf".
		/// </summary>
		public string GetFullFilePath([NotNull] Document document, [NotNull] NdVersionInformation versionInfo, int index)
		{
			Ensure.Any.IsNotNull(document, nameof(document));
			Ensure.Any.IsNotNull(versionInfo, nameof(versionInfo));

			string path = GetPath(document, new ReplaceableParameters(versionInfo));

			string fileName = string.IsNullOrWhiteSpace(versionInfo.VersionName) ? document.Name : versionInfo.VersionName;
			fileName = NormalizeFilepath(fileName, InvalidCharReplacementParameter);
			// The extension only has invalid characters replaced; unlike the name, it is not
			// checked against reserved names.
			string fileExtension = ReplaceInvalidFileNameAndPathChars(versionInfo.Extension, InvalidCharReplacementParameter);
			string versionNumber = string.IsNullOrWhiteSpace(versionInfo.VersionLabel) ? versionInfo.Number.ToString() : versionInfo.VersionLabel;
			string indexPart = index > 0 ? $"({index})" : string.Empty;
			string fileId = $"{document.DocumentId}v{versionNumber}{indexPart}.{fileExtension}";

            string file = Path.Combine(path, $"{fileName} {fileId}");
		    if (file.Length <= MaxFileNameLength)
		        return file;

		    // The shortened path is returned without a second length check.
		    return Path.Combine(path, $"{fileId}");
		}

		/// <summary>
		/// The directory comes from the owning document's creator and creation date, so
		/// %flexstoreid% resolves to EMPTY here. The name is "&lt;name&gt; &lt;id&gt;
		/// &lt;type&gt;&lt;index&gt;.&lt;ext&gt;", e.g. "Invoice 42 Scan(1).pdf"; when the path is
		/// too long, the attachment name is dropped, giving "42 Scan(1).pdf".
		/// </summary>
		public string GetFullFilePath([NotNull] Document document, [NotNull] NdAttachment attachment, int index)
		{
			Ensure.Any.IsNotNull(document, nameof(document));
			Ensure.Any.IsNotNull(attachment, nameof(attachment));

			string path = GetPath(document, new ReplaceableParameters(document));

			string fileName = NormalizeFilepath(attachment.Name, InvalidCharReplacementParameter);
			string attachmentType = NormalizeFilepath(attachment.AttachmentType, InvalidCharReplacementParameter);
			string fileExtension = ReplaceInvalidFileNameAndPathChars(attachment.Extension, InvalidCharReplacementParameter);
			string indexPart = index > 0 ? $"({index})" : string.Empty;
			string fileId = $"{fileName} {document.DocumentId} {attachmentType}{indexPart}.{fileExtension}";

            string file = Path.Combine(path, $"{fileId}");
            if (file.Length <= MaxFileNameLength)
                return file;

            return Path.Combine(path, $"{document.DocumentId} {attachmentType}{indexPart}.{fileExtension}");
        }

		public FileStream CreateTempFileStream([NotNull] Document document, [NotNull] NdVersionInformation versionInfo)
		{
			Ensure.Any.IsNotNull(document, nameof(document));
			Ensure.Any.IsNotNull(versionInfo, nameof(versionInfo));

			return CreateTempFileStream(document, new ReplaceableParameters(versionInfo));
		}

		public FileStream CreateTempFileStream([NotNull] Document document)
		{
			Ensure.Any.IsNotNull(document, nameof(document));

			return CreateTempFileStream(document, new ReplaceableParameters(document));
		}

		/// <summary>
		/// Opens a file named by Path.GetRandomFileName inside the directory that GetPath resolves
		/// and creates for the same parameters.
		/// </summary>
		private FileStream CreateTempFileStream(Document document, ReplaceableParameters replaceableParameters)
		{
			string path = Path.Combine(GetPath(document, replaceableParameters), Path.GetRandomFileName());
			return fileSystem.CreateNew(path);
		}

        /// <summary>
        /// Carries the values that %creator%, %cremonth%, %creyear% and %flexstoreid% expand to;
        /// the Document constructor sets no FlexStoreId, leaving it null.
        /// </summary>
        private class ReplaceableParameters
		{
			public ReplaceableParameters(NdVersionInformation versionInformation)
			{
				CreatedBy = versionInformation.CreatedBy;
				CreatedUtc = versionInformation.Created;
				FlexStoreId = versionInformation.FlexStoreId;
			}

			public ReplaceableParameters(Document document)
			{
				CreatedBy = document.CreatedBy;
				CreatedUtc = document.CreatedUtc;
			}

			public string CreatedBy { get; }
			public DateTime CreatedUtc { get; }
			public string FlexStoreId { get; }
		}

		/// <summary>
		/// A root with a single segment that is not a parameter (e.g. "D:") is created and returned
		/// unchanged. Otherwise segments are rewritten right to left, so %alpha% can use the
		/// already resolved segment after it. Example: root "D:\Archive\%alpha%\%creator%" with
		/// CreatedBy "smith" becomes "D:\Archive\s\smith".
		/// </summary>
		private string GetPath(Document document, ReplaceableParameters replaceableParameters)
		{
			string storageLocationPath = document.Cabinet.Settings.StorageLocation;
			if (string.IsNullOrWhiteSpace(storageLocationPath))
			{
				storageLocationPath = serviceSettingsManager.GetStorageLocation();
			}

			string[] storageLocationPathSegments = storageLocationPath.Split(
				new[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar},
				StringSplitOptions.RemoveEmptyEntries);
			string driveNameSegment = storageLocationPathSegments.FirstOrDefault();

			if (storageLocationPathSegments.Length == 1
				&& !string.IsNullOrWhiteSpace(driveNameSegment)
				&& !IsReplaceableParameter(driveNameSegment))
			{
                fileSystem.CreateDirectory(storageLocationPath);
                return storageLocationPath;
			}

			var finalPathSegments = new List<string>(storageLocationPathSegments);
			// Split drops the empty entries of a UNC root, so a lone backslash segment is put
			// back: joining ["\", "server", "share"] with a backslash restores "\\server\share".
			if (storageLocationPath.StartsWith(@"\\"))
			{
				finalPathSegments.Insert(0, @"\");
			}

			string previousSegment = null;
			for (int segmentIndex = finalPathSegments.Count - 1; segmentIndex >= 0; segmentIndex--)
			{
				string segment = finalPathSegments[segmentIndex];

				if (IsReplaceableParameter(segment))
				{
					// Strips the enclosing percent signs: "%cab%" yields "cab".
					string replaceableParameterName = segment.Substring(1, segment.Length - 2);
					segment = GetReplaceableParameterValue(replaceableParameterName, document, replaceableParameters, previousSegment);

					logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, string.Format(Resource.ReplaceableParameterIsReplacedWith, replaceableParameterName, segment));
				}

                // Trailing spaces and dots are trimmed; a segment left null or empty, including a
                // parameter that resolved to null, becomes EMPTY.
                segment = segment?.TrimEnd(' ', '.');
                if (string.IsNullOrEmpty(segment))
				{
					segment = NaReplaceableParameter;
				}

				// Index 0 is left unnormalized so a drive colon such as "D:" or the UNC backslash
				// survives; every later segment has invalid characters replaced and reserved names
				// prefixed.
				if (segmentIndex > 0)
				{
					segment = NormalizeFilepath(segment, InvalidCharReplacementParameter);
				}

				finalPathSegments[segmentIndex] = segment;

				// Remembered for an %alpha% segment to its left, which is visited next.
				previousSegment = segment;
			}

			// Segments are joined with a backslash whichever separator the root used.
			string dirPath = string.Join(@"\", finalPathSegments);
			fileSystem.CreateDirectory(dirPath);

			return dirPath;
		}

		private static bool IsReplaceableParameter(string segment)
		{
			// A lone "%" is not a parameter; "%%" is, with an empty name that ends up as EMPTY.
			return segment.StartsWith("%") && segment.EndsWith("%") && segment.Length > 1;
		}

		/// <summary>
		/// Lookup order: built-in names, then a custom profile attribute whose definition name
		/// matches case-insensitively, then a numeric name matched by attribute id, else EMPTY with
		/// a debug log entry.
		/// </summary>
		private string GetReplaceableParameterValue(string parameterName, Document document, ReplaceableParameters replaceableParameters, string previousSegment)
		{
			if (string.Equals(CreatorReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				return replaceableParameters.CreatedBy;
			}

			if (string.Equals(CremonthReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				// Creation years of 1900 or earlier, including DateTime's default, count as
				// unknown and give EMPTY; otherwise the date is formatted as yyyy-MM.
				return replaceableParameters.CreatedUtc.Year > 1900 ? replaceableParameters.CreatedUtc.ToString("yyyy-MM") : NaReplaceableParameter;
			}

			if (string.Equals(CreyearReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				return replaceableParameters.CreatedUtc.Year > 1900 ? replaceableParameters.CreatedUtc.ToString("yyyy") : NaReplaceableParameter;
			}

			if (string.Equals(CabReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				return document.Cabinet.Name;
			}

			if (string.Equals(AlphaReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				// Takes the first character of the resolved segment to the right; with nothing
				// there, it gives EMPTY.
				return string.IsNullOrEmpty(previousSegment) ? NaReplaceableParameter : previousSegment.Substring(0, 1);
			}

			if (string.Equals(FlexStoreIdReplaceableParameter, parameterName, StringComparison.OrdinalIgnoreCase))
			{
				return replaceableParameters.FlexStoreId;
			}

			string customAttributeValue = document.CustomProfileAttributes.FirstOrDefault(attr => string.Equals(attr.Definition.Name, parameterName, StringComparison.OrdinalIgnoreCase))?.Value;
			if (customAttributeValue != null)
			{
				logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, string.Format(Resource.ReplaceableParameterFoundByName, parameterName, customAttributeValue));
				return customAttributeValue;
			}

			int attributeId;
			if (int.TryParse(parameterName, out attributeId))
			{
				// A numeric name matches an attribute whose id equals it or equals it minus 1000:
				// "%1005%" matches AttributeId 1005 or 5.
				int displayAttributeId = attributeId - 1000;
				customAttributeValue = document.CustomProfileAttributes.FirstOrDefault(attr => attr.Definition.AttributeId == attributeId || attr.Definition.AttributeId == displayAttributeId)?.Value;
			}

			if (customAttributeValue != null)
			{
				logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, string.Format(Resource.ReplaceableParameterFoundById, parameterName, customAttributeValue));
				return customAttributeValue;
			}

			logger.Log(document.CabinetId, document.DocumentId, LogLevel.Debug, string.Format(Resource.CannotFindReplaceableParameter, parameterName));
			return NaReplaceableParameter;
		}

		/// <summary>
		/// Replaces invalid characters, then prefixes the replacement character when
		/// PathHelper.IsMatchReservedFileNames reports a match, so a reserved name becomes "_"
		/// followed by the name.
		/// </summary>
		private static string NormalizeFilepath(string path, char replace)
		{
            string filename = ReplaceInvalidFileNameAndPathChars(path, replace);
            if (PathHelper.IsMatchReservedFileNames(filename))
                filename = String.Concat(replace.ToString(), filename);
            return filename;
        }

		/// <summary>
		/// Replacing character by character keeps the length unchanged; every character found in
		/// invalidChars becomes replace.
		/// </summary>
		private static string ReplaceInvalidFileNameAndPathChars(string value, char replace)
		{
			var builder = new StringBuilder(value);
			for (int i = 0; i < builder.Length; i++)
			{
				if (invalidChars.Contains(builder[i]))
				{
					builder[i] = replace;
				}
			}
			return builder.ToString();
		}
	}
}
