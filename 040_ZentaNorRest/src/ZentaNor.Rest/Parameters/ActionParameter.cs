/*
 * Represents the "action" query parameter. The constructor accepts any string, and the static
 * properties list the action names used with it, such as "file" in ParameterHelper.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class ActionParameter : RequestParameter<string>
    {
        /// <summary>
        /// The value is passed to the base unchanged, and nothing checks it against the names
        /// below.
        /// </summary>
        public ActionParameter(string value) : base("action", value, false) {}

        public static string FileAction
        {
            get { return "file"; }
        }

        public static string AddToFavorite
        {
            get { return "addToFavorites"; }
        }

        public static string AddToRecent
        {
            get { return "addToRecent"; }
        }

        public static string Checkout
        {
            get { return "checkout"; }
        }

        public static string Checkin
        {
            get { return "checkin"; }
        }

        public static string Create
        {
            get { return "create"; }
        }

        public static string LogActivity
        {
            get { return "logactivity"; }
        }

        public static string Upload
        {
            get { return "upload"; }
        }

        /// <summary>
        /// The casing of these values varies ("officialversion", "logactivity" against
        /// "addToFavorites"), so each must be copied exactly as written.
        /// </summary>
        public static string SetOfficialVersion
        {
            get { return "officialversion"; }
        }

        public static string Copy
        {
            get { return "copy"; }
        }

        public static string CreateReplica
        {
            get { return "createReplica"; }
        }

        public static string Register
        {
            get { return "register"; }
        }

        public static string Update
        {
            get { return "update"; }
        }

        public static string ListContainers
        {
            get { return "listContainers"; }
        }

        public static string RepositoryStatus
        {
            get { return "repositoryStatus"; }
        }

        public static string AddContainer
        {
            get { return "addContainer"; }
        }

        public static string RemoveContainer
        {
            get { return "removeContainer"; }
        }

        /// <summary>
        /// The property name differs from the value it returns, "createSecuredLink".
        /// </summary>
        public static string SecuredLink
        {
            get { return "createSecuredLink"; }
        }
    }
}
