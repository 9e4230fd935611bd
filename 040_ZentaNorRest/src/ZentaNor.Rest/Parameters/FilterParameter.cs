/*
 * Builds "$filter" text by filling expression templates and joining them with " and " or " or ".
 * No parentheses are added, so mixed chains come out flat. Example:
 * AppendAndExpression(CabinetExpression, "X") then AppendOrExpression(ExtensionExpression, "doc")
 * gives "cabinet eq X or extension eq doc". Parameters are inserted without quoting or escaping.
 * Value reads only the builder, so the base value is never used.
 */
using System.Collections.Generic;
using System.Text;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class FilterParameter : RequestParameter<string>
    {
        /// <summary>
        /// The connectives carry their own surrounding spaces, so the templates themselves need
        /// none.
        /// </summary>
        private const string EqualsSign = " eq ";
        private const string AndSign = " and ";
        private const string OrSign = " or ";

        private readonly StringBuilder valueBuilder
            = new StringBuilder();

        public FilterParameter() : base("$filter", default, false)
        {
        }

        /// <summary>
        /// Templates for AppendFormat. StartsWith and SubstringOf take two arguments, Recent takes
        /// none, and RawFilter inserts its single argument as given.
        /// </summary>
        public static string ExtensionExpression
        {
            get { return "extension eq {0}"; }
        }

        public static string CabinetExpression
        {
            get { return "cabinet eq {0}"; }
        }

        public static string IncludeUnlistedExpression
        {
            get { return "includeunlisted eq {0}"; }
        }

        public static string StartsWithExpression
        {
            get { return "startswith({0},{1})"; }
        }


        public static string SubstringOfExpression
        {
            get { return "substringof({0},{1})"; }
        }

        public static string RecentExpression
        {
            get { return "recent"; }
        }

        public static string ClosedExpression
        {
            get { return "closed eq {0}"; }
        }

        public static string RawFilter
        {
            get { return "{0}"; }
        }

        /// <summary>
        /// Both lists are exposed as IEnumerable views of shared static lists, used to pass
        /// container extensions to ParameterHelper.GetExtensionsFilter.
        /// </summary>
        public static IEnumerable<string> ContainerExtensions
        {
            get { return containerExtensions; }
        }
        public static IEnumerable<string> SavedSearchContainerExtensions
        {
            get { return savedSearchContainerExtensions; }
        }

        private static readonly List<string> containerExtensions = new List<string>
        {
            "ndfld",
            "ndws",
            "ndsq",
            "ndflt",
            "ndcs"
        };
        
        private static readonly List<string> savedSearchContainerExtensions = new List<string>
        {
            "ndfld",
            "ndsq"
        };
        
        public override string Value
        {
            get { return valueBuilder.ToString(); }
        }

        /// <summary>
        /// The connective is added only when text already exists. If the template has more
        /// placeholders than arguments, AppendFormat throws a FormatException.
        /// </summary>
        public FilterParameter AppendAndExpression(string expression, params string[] parameters)
        {
            if (!string.IsNullOrEmpty(Value))
            {
                valueBuilder.Append(AndSign);
            }

            valueBuilder.AppendFormat(expression, parameters);
            
            return this;
        }

        /// <summary>
        /// Works the same way as AppendAndExpression but joins with " or ".
        /// </summary>
        public FilterParameter AppendOrExpression(string expression, params string[] parameters)
        {
            if (!string.IsNullOrEmpty(Value))
            {
                valueBuilder.Append(OrSign);
            }

            valueBuilder.AppendFormat(expression, parameters);
            
            return this;
        }
    }
}
