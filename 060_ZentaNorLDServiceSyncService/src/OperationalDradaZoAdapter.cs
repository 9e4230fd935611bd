/*
 * Extends the base REST client with authorization bookkeeping and extra document, user and
 * repository endpoints. The three-argument SetAuthorization stores the credentials and cabinet
 * identifiers, then routes the token through the one-argument override so AccessToken always
 * matches what the base client was given. Each endpoint builds its URL from path segments on
 * BaseUri or V2BaseUri. It then hands the URL to private CallService or PostToService, which find
 * the base class's non-public generic method of the same name by reflection and invoke it closed
 * over the requested result type.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.Rest.Client;
using EnsureThat;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Helpers;
using System.Reflection;
using System.Threading;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    internal class OperationalDradaZoAdapter : OperationalDradaZo, IOperationalDradaZoAdapter
    {
        public int CredentialsId { get; private set; }
        public string CabinetId { get; private set; }
        public string AccessToken { get; private set; }

        /// <summary>
        /// Both checks run before any property is assigned, so a blank token or a credentialsId of
        /// zero or less leaves the adapter's state unchanged; cabinetId may be null.
        /// </summary>
        public void SetAuthorization(
            [NotNullOrWhiteSpace] string accessToken,
            int credentialsId,
            [CanBeNull] string cabinetId)
        {
            Ensure.String.IsNotNullOrWhiteSpace(accessToken, nameof(accessToken));
            Ensure.Comparable.IsGt(credentialsId, 0, nameof(credentialsId));

            CredentialsId = credentialsId;
            CabinetId = cabinetId;
            SetAuthorization(accessToken);
        }

        /// <summary>
        /// Declared with new, so a call made through a reference typed as the base class reaches
        /// the base method and does not update AccessToken.
        /// </summary>
        public new void SetAuthorization(string accessToken)
        {
            base.SetAuthorization(accessToken);
            AccessToken = accessToken;
        }

        public OperationResult<NdUserMembership> GetUserMembership()
        {
            // Produces the V2 path User/membership.
            var url = UrlHelper.AddUrlSegment(UrlHelper.AddUrlSegment(V2BaseUri.AbsoluteUri, "User"), "membership");
            return CallService<NdUserMembership>(url);
        }

        public OperationResult<NdRepositoryUserInfo[]> GetRepositoryUsers([NotNullOrWhiteSpace] string repositoryId)
        {
            // Uses BaseUri rather than V2BaseUri, giving Repository/{repositoryId}/users.
            var url = UrlHelper.AddUrlSegment(UrlHelper.AddUrlSegment(UrlHelper.AddUrlSegment(BaseUri.AbsoluteUri, "Repository"), repositoryId), "users");
            return CallService<NdRepositoryUserInfo[]>(url);
        }

        public OperationResult<NdDocumentModel> GetDocumentInfo(
            [NotNullOrWhiteSpace] string id,
            OptionalAttributes optionalAttributes = OptionalAttributes.None, CancellationToken? token = null)
        {
            var url = UrlHelper.AddUrlSegment(
                UrlHelper.AddUrlSegment(
                    UrlHelper.AddUrlSegment(V2BaseUri.AbsoluteUri, "Document"),
                    id),
                "info");

            // Unlike GetDocumentsInfo, the select parameter is added here even when
            // optionalAttributes is None.
            var queryParameters = UrlHelper.AddEncodedQueryParameter(
                "select",
                string.Join(",", OptionNames.ToNames(optionalAttributes)));

            var finalUrl = UrlHelper.BuildUrl(url, queryParameters);

            return CallService<NdDocumentModel>(finalUrl);
        }

        public OperationResult<IList<NdDocumentModel>> GetDocumentsInfo(
            [NotNull]IList<string> ids,
            OptionalAttributes optionalAttributes = OptionalAttributes.None, CancellationToken? token = null)
        {
            Ensure.Any.IsNotNull(ids, nameof(ids));
            Ensure.Comparable.IsGte(ids.Count, 0, nameof(ids));

            var url = UrlHelper.AddUrlSegment(UrlHelper.AddUrlSegment(V2BaseUri.AbsoluteUri, "Document"), "list");
            var queryParameters = UrlHelper.GetHttpValueCollection();

            // The select parameter is sent only when at least one optional attribute is requested;
            // otherwise the query collection stays empty.
            if (optionalAttributes != OptionalAttributes.None)
            {
                UrlHelper.AddEncodedQueryParameter(
                    queryParameters,
                    "select",
                    string.Join(",", OptionNames.ToNames(optionalAttributes)));
            }

            var finalUrl = UrlHelper.BuildUrl(url, queryParameters);

            // All ids travel in a single comma-joined form field, so ["a","b"] becomes "a,b" and
            // an empty list sends an empty string.
            var postParameters = new Dictionary<string, string>
            {
                {"id", string.Join(",", ids)},
            };

            return PostToService<IList<NdDocumentModel>>(finalUrl, postParameters, token);
        }

        /// <summary>
        /// Picks, from the base class's non-public instance methods, the one named CallService that
        /// has a generic return type and exactly a string and a CancellationToken? parameter, in
        /// that order. Single throws if no method or more than one method matches. The match is
        /// closed over T and invoked with a null token; exceptions it raises arrive wrapped in
        /// TargetInvocationException, and the as cast yields null if the result is not an
        /// OperationResult&lt;T&gt;.
        /// </summary>
        private OperationResult<T> CallService<T>(string method)
        {
            return typeof(OperationalDradaZo).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(m =>
                    {
                        if (m.Name != "CallService") return false;

                        if (!m.ReturnType.IsGenericType) return false;

                        var parameters = m.GetParameters();

                        if (parameters.Length != 2) return false;

                        // Parameter types must match exactly; a plain CancellationToken would not
                        // satisfy this test.
                        return parameters[0].ParameterType == typeof(string)
                               && parameters[1].ParameterType == typeof(CancellationToken?);
                    }).Single()
                    .MakeGenericMethod(typeof(T))
                    .Invoke(this, new object[] {method, null}) as OperationResult<T>;
        }

        /// <summary>
        /// Follows the same reflection pattern as CallService but matches the overload taking
        /// (string, Dictionary&lt;string, string&gt;, CancellationToken?). It forwards the caller's
        /// token and form values unchanged.
        /// </summary>
        private OperationResult<T> PostToService<T>(string method, Dictionary<string, string> postParameters, CancellationToken? token = null)
        {
            return typeof(OperationalDradaZo).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(m =>
                    {
                        if (m.Name != "PostToService") return false;

                        if (!m.ReturnType.IsGenericType) return false;

                        var parameters = m.GetParameters();

                        return parameters.Length == 3
                               && parameters[0].ParameterType == typeof(string)
                               && parameters[1].ParameterType == typeof(Dictionary<string, string>)
                               && parameters[2].ParameterType == typeof(CancellationToken?);
                    }).Single()
                    .MakeGenericMethod(typeof(T))
                    .Invoke(this, new object[] { method, postParameters, token }) as OperationResult<T>;
        }
    }
}
