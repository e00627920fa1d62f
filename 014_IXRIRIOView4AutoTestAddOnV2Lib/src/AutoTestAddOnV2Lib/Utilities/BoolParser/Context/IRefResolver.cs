using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;

/// <summary>
/// Turns reference names in expressions into values for the boolean parser.
/// </summary>
public interface IRefResolver
{

    /// <param name="args">Can be used to store special information in reference calls.</param>
    public object Resolve(string name, params object[] args);
    
    /// <summary>
    /// Resolves a reference name
    /// </summary>
    public string ResolveName(string name);

    /// <summary>
    /// Resolves an IEnumerable of names and returns their evaluation
    /// </summary>
    public IEnumerable<object> Resolve(IEnumerable<string> name);

    /// <summary>
    /// Locates references, such as REF and TREF, in a <paramref name="statement"/> and returns
    /// the found token names
    /// </summary>
    /// <param name="statement">Correctly written boolean statement</param>
    /// <returns>IEnumerable of found references in the statement</returns>
    public IEnumerable<string> ExtractReferences(string statement);

    /// <summary>
    /// Locates references in a statement and resolves them using <see cref="Resolve(string, object[])"/>
    /// and returns a map/dictionary of names : resolves pairs.
    /// </summary>
    public Dictionary<string, object> ExtractAndResolve(string statement);
}
