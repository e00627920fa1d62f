/*
 * Finds '&'-prefixed references in a statement text with RxReference and resolves each to its
 * current value through the lookup methods inherited from CLinkResolver. Names given without the
 * leading '&' get it added before lookup. ResolveName maps a reference to a parameter name rather
 * than to a value.
 */
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context
{
    public class CRefResolver : CLinkResolver, IRefResolver
    {
        /// <summary>
        /// "&amp;", then letters or hex digits, then an optional ".name" suffix, e.g.
        /// "&amp;abc.value". A "!" before it stays a negation of its own.
        /// </summary>
        public static readonly string RxReference = @"\&(([a-zA-Z]+)|(0x)?[0-9a-fA-F])+([\.]?[a-zA-Z]+)?";

        public CRefResolver(IBaseDatabase a_database, CLinksTable a_linksTable, bool a_bOnlineReadParameters = true) : base(a_database, a_linksTable, a_bOnlineReadParameters)
        { }

        /// <summary>
        /// Each reference is resolved as it is found. A reference that appears more than once in
        /// the statement is resolved each time but stored under one key.
        /// </summary>
        public Dictionary<string, object> ExtractAndResolve(string statement)
        {
            IEnumerable<string> references = ExtractReferences(statement);
            Dictionary<string, object> resolvedRefs = new Dictionary<string, object>();
            foreach (string reference in references)
            {
                resolvedRefs[reference] = Resolve(reference);
            }
            return resolvedRefs;
        }

        /// <summary>
        /// Yields matches lazily in the order they occur in the statement, duplicates included.
        /// </summary>
        public IEnumerable<string> ExtractReferences(string statement)
        {
            MatchCollection reference = Regex.Matches(statement, RxReference);

            foreach (Match match in reference)
            {
                yield return match.Value;
            }
        }

        public object Resolve(string name, params object[] args)
        {
            if (!name.StartsWith("&"))
            {
                name = "&" + name;
            }
            // The first optional argument, if any, is passed on as the scope for the lookup;
            // otherwise the scope is null.
            object? scope = args?.Length > 0 ? args[0] : null;
            return getCurrentValueAsObject(name, scope);
        }

        public string ResolveName(string name)
        {
            if (!name.StartsWith("&"))
            {
                name = "&" + name;
            }
            // When the link resolves to a parameter, that parameter's own name is returned;
            // otherwise the name candidate produced by the lookup is returned.
            var parameter = getIBaseParameterFromLink(name, out string getPossibleParameterNameResult, out _);
            if (parameter != null)
            {
                return parameter.name;
            }
            return getPossibleParameterNameResult;
        }

        /// <summary>
        /// Resolves each name lazily as the result is enumerated, always without a scope.
        /// </summary>
        public IEnumerable<object?> Resolve(IEnumerable<string> name)
        {
            foreach (string x in name)
            {
                yield return Resolve(x);
            }
        }
    }
}
