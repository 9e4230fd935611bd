#region Usings

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZentaNor.Client.Common.Contracts;

#endregion

namespace ZentaNor.Client.Common.Extensions
{
	/// <summary>
	///     Class to hold extensions to work with languages and display names,
	///     allowing conversion back and forth.
	/// </summary>
	public static class StringCultureExtensions
	{
		#region Constants

		/// <summary>
		///     Default Culture name that will be used by the application.
		/// </summary>
		private const string DefaultCultureName = "en-US";

		#endregion

		#region Static Fields

		/// <summary>
		///     Map that links ISO 639-1 codes to Culture names.
		///     Full lists that might be supported: https://msdn.microsoft.com/en-us/library/ee825488(v=cs.20).aspx
		///     Currently implemented: https://support.office.com/en-us/article/Language-support-by-product-671f78ff-86c7-4740-905a-c05c244f029b?ui=en-US&rs=en-US&ad=US
		/// </summary>
		private static readonly Dictionary<string, string> CultureMap = new Dictionary<string, string>
																		{
																			{"EN", "en-US"},
																			{"EN-US", "en-US"},
																			{"DE", "de-DE"},
																			{"DE-DE", "de-DE"},
																			{"ES", "es-ES"},
																			{"ES-ES", "es-ES"},
																			{"FR", "fr-FR"},
																			{"FR-FR", "fr-FR"},
																			{"FR-CA", "fr-CA"},
																			{"PT", "pt-PT"},
																			{"PT-PT", "pt-PT"},
																			{"PT-BR", "pt-BR"},
																			{"JA", "ja-JP"},
																			{"JA-JP", "ja-JP"}
																		};

		#endregion

		#region Public Methods and Operators

		/// <summary>
		///     Converts ISO 639-1 language code to a supported culture name.
		/// </summary>
		/// <param name="isoCode">ISO 639-1 language code.</param>
		/// <returns>Culture name supported.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string ToCultureName(this string isoCode)
		{
			// Codes that are not in the map fall back to en-US.
			var cultureName = DefaultCultureName;

			// Upper-casing makes the lookup case-insensitive, e.g. "pt-br" becomes "PT-BR", which
			// maps to "pt-BR". Only listed pairs match, so "DE-AT" gives en-US, not de-DE. A null
			// isoCode throws here.
			var keyCandidate = isoCode.ToUpperInvariant();

			if (CultureMap.ContainsKey(keyCandidate))
			{
				cultureName = CultureMap[keyCandidate];
			}

			return cultureName;
		}

		#endregion
	}
}
