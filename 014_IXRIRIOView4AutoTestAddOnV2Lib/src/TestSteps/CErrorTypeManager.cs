/*
 * Keeps one static registry of error types, keyed by unique name. Definitions become CErrorType
 * objects that are linked to their parents by name. Registering a batch first creates or reuses an
 * entry for every definition, then resolves parents against the whole registry. A parent must
 * therefore already be registered or be part of the same batch. Lookup returns null for an unknown
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps
{
    public static class CErrorTypeManager
    {
        private static Dictionary<string, CErrorTypeDefinition> m_RegisteredErrorTypeDefinitions = [];
        private static readonly Dictionary<string, CErrorType> m_RegisteredErrorTypesDict = [];

        public static CErrorType? GetErrorType(string UniqueName)
        {
            return m_RegisteredErrorTypesDict
                .GetValueOrDefault(UniqueName);
        }

        /// <summary>
        /// Wraps the single definition in a one-item batch and returns that batch's only result.
        /// </summary>
        public static CErrorType RegisterErrorTypeDefinitions(CErrorTypeDefinition a_ErrorTypeDefinition)
        {
            return RegisterErrorTypeDefinitions([a_ErrorTypeDefinition]).First();
        }

        public static List<CErrorType> RegisterErrorTypeDefinitions(
             IEnumerable<CErrorTypeDefinition> a_ErrorTypeDefinitions)
        {
            var ErrorTypes = new List<CErrorType>();

            foreach (CErrorTypeDefinition ErrorTypeDefinition in a_ErrorTypeDefinitions)
            {
                // A name that is already registered returns the existing instance and ignores the
                // new definition. If the same name appears twice in one batch, the returned list
                // holds that instance twice.
                if (!m_RegisteredErrorTypesDict.TryGetValue(ErrorTypeDefinition.UniqueName, out CErrorType? ErrorType))
                {
                    ErrorType = new CErrorType(ErrorTypeDefinition, null);
                    m_RegisteredErrorTypesDict.Add(ErrorType.UniqueName, ErrorType);
                }
                ErrorTypes.Add(ErrorType);
            }

            // Parents are linked only after every entry in the batch has been added, so a
            // definition may name a parent that comes later in the same batch. If a parent name is
            // unknown, an ArgumentException is thrown, but the entries added above stay
            // registered.
            connectErrorTypeParents(ErrorTypes);

            return ErrorTypes;
        }

        private static List<CErrorType> connectErrorTypeParents(List<CErrorType> a_ErrorTypes)
        {
            foreach (var errorType in a_ErrorTypes)
            {
                if (errorType.ParentUniqueName != null)

                    if (m_RegisteredErrorTypesDict.ContainsKey(errorType.ParentUniqueName))
                    {
                        var parentErrorType = m_RegisteredErrorTypesDict[errorType.ParentUniqueName];

                        errorType.Parent = parentErrorType;
                    }
                    else
                        throw new ArgumentException("Parent Error type " + errorType.ParentUniqueName + " not found");
            }
            return a_ErrorTypes;
        }
    }
}
