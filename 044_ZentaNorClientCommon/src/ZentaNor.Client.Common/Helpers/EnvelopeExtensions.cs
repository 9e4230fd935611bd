/*
 * Extension methods that parse and rebuild envelope IDs of the form "<name>.nev", optionally
 * followed by "|docnum" and a further "|digits" suffix. All of them share one regex anchored at
 * both ends, so any ID matches whole or not at all. An ID that does not match comes back
 * unchanged. The methods insert, replace or strip the document number, set the document number and
 * version together, and compare IDs ignoring case.
 */
using System;
using System.Text.RegularExpressions;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Helpers
{
    public static class EnvelopeExtensions
    {
        /// <summary>
        /// Group 1 is the base ID ending in ".nev". Group 2 is "|digits", with the bar included in
        /// its value. Group 3 is a trailing "|" plus optional digits.
        /// </summary>
        private static Regex envelopeIdRegex = new Regex(
            @"(^:?\w+:\w:\w:\w:\w:[\w_\- '\+!@#$%\^&()=~`\[\]\{\};,.]+\.nev)(\|\d+)?(\|\d*)?$");

        /// <summary>
        /// Insert DocNum 1 into doc envelope ID for MS Email when it has none.
        /// </summary>
        /// <param name="envelope">Envelope ID from <see cref="DocumentModel.EnvId"/>.</param>
        /// <param name="extension">Extension from <see cref="DocumentModel.Attributes"/>.</param>
        /// <returns>Envelope ID.</returns>
        public static string GetFormattedEnvelope(this string envelope, string extension=null)
        {
            var itemType =
                StorageItemInfo.TranslateItemTypeFromExtension(extension);
            return envelopeIdRegex.Replace(
                envelope,
                match =>
                {
                    // Only email items without a document number get "|1". For example,
                    // "a:b:c:d:e:Doc.nev" becomes "a:b:c:d:e:Doc.nev|1". Because the match covers
                    // the whole string, returning envelope leaves it unchanged.
                    if (match.Groups[1].Success && itemType==StorageItemType.Email && !match.Groups[2].Success)
                    {
                        return match.Groups[1].Value + "|1" + match.Groups[3].Value;
                    }
                    return envelope;
                }
            );
        }

        public static string GetFormattedEnvelopeId(this string envelopeId, int docNum)
        {
            return envelopeIdRegex.Replace(
                envelopeId,
                match =>
                {
                    // Whenever the base matches, the result is base + "|" + docNum + group 3. For
                    // example, "a:b:c:d:e:Doc.nev|2" with docNum 3 gives "…Doc.nev|3".
                    if (match.Groups[1].Success)
                    {
                        if (!match.Groups[2].Success || !match.Groups[2].Value.Equals(docNum.ToString()))
                        {
                            return $"{match.Groups[1].Value}|{docNum}{match.Groups[3].Value}";
                        }
                    }

                    return envelopeId;
                }
            );
        }

        public static string TrimEnvelopeId(this string envelopeId)
        {
            // Drops both suffixes. For example, "…Doc.nev|3|2" gives "…Doc.nev".
            var match = envelopeIdRegex.Match(envelopeId);
            if (!match.Groups[1].Success)
            {
                return envelopeId;
            }

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Insert DocNum or replace 1 into doc envelope ID for MS Email
        /// </summary>
        /// <param name="documentModel">DocumentModel.</param>
        /// <returns>Envelope ID.</returns>
        public static string GetFormattedEnvelope(this DocumentModel documentModel)
        {
            var itemType =
                StorageItemInfo.TranslateItemTypeFromExtension(documentModel.Attributes?.Ext);
            // Non-email items get no document number, so an existing one is removed while group 3
            // is kept. For example, "X.nev|1|4" becomes "X.nev|4".
            var docNumString = itemType == StorageItemType.Email ? $"|{documentModel.DocNum}" : string.Empty;

            return envelopeIdRegex.Replace(
                documentModel.EnvId,
                match =>
                {
                    if (!match.Groups[1].Success)
                    {
                        return documentModel.EnvId;
                    }

                    // Group 2 is empty when absent, so a mismatch is traced whenever the stored
                    // suffix differs from the model's. This includes a non-email ID that carries a
                    // number.
                    if (!docNumString.Equals(match.Groups[2].Value))
                    {
                        TracingHelper.WriteIfEnabled(
                            $"DocNum in DocumentModel does not match envelope id. eveleope id: {documentModel.EnvId}; DocuNum: {documentModel.DocNum}");
                    }

                    return match.Groups[1].Value + docNumString + match.Groups[3].Value;
                }
            );
        }

        public static string SetDocNumAndVersion(this string envelopeId, int version, int docNum)
        {
            return envelopeIdRegex.Replace(
                envelopeId,
                match =>
                {
                    if (!match.Groups[1].Success)
                    {
                        return envelopeId;
                    }

                    // Both existing suffixes are discarded and replaced.
                    return $"{match.Groups[1].Value}|{docNum}|{version}";
                }
            );
        }

        public static bool AreIdsEqual(this string firstId, string secondId)
        {
            // Ordinal, case-insensitive comparison. Two nulls are equal, and null is not equal to
            // any string.
            return firstId?.Equals(secondId, StringComparison.OrdinalIgnoreCase) ?? secondId == null;
        }
    }
}
