using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib
{
    /// <summary>
    /// GetValueOrDefault on the tree's node dictionary (an IDictionary, which the framework's
    /// GetValueOrDefault does not take): the node with that id, or null.
    /// </summary>
    public static class CTreeNodeDictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> a_dictionary, TKey a_key)
            where TValue : class, IBaseTreeNode
        {
            return a_dictionary.TryGetValue(a_key, out TValue value) ? value : null;
        }
    }
}
