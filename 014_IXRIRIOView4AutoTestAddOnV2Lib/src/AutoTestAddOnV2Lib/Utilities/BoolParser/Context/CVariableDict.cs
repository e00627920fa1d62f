/*
 * Stores named variables for one scope and links scopes into a chain through ParentVariables.
 * Reads through the indexer and the scope-aware lookups fall back to parent dictionaries when the
 * local one lacks a key, while every write changes only the local dictionary. Add checks the name
 * against a format pattern and a reserved-word list, raises OnDictionaryChanged and then stores
 * the value. Each dictionary subscribes to its parent's change event and re-raises it, so an Add
 * or key Remove anywhere up the chain reaches every linked descendant. Scope-aware methods take a
 * depth: -1 means all ancestors, 0 only this dictionary, and n this dictionary plus n ancestors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context
{
    /// <summary>
    /// Dic to store variables per scope (if possible, reserved names)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CVariableDict<T> : IDictionary<string, T>, IReadOnlyDictionary<string, T>
    {
        /// <summary>
        /// https://www.npmjs.com/package/python-tokenizers
        /// </summary>
        private readonly string[] reservedValues = { "in", "and", "or", "not", "None", "null", "True", "true", "False", "false", };

        public event DictionaryChanged OnDictionaryChanged;

        /// <summary>
        /// Only the local keys; entries inherited from parents are not included.
        /// </summary>
        public ICollection<string> Keys
        {
            get
            {
                return m_Dict.Keys;
            }
        }

        /// <summary>
        /// Returns the same local keys as Keys, without parent entries.
        /// </summary>
        public ICollection<string> AllKeys
        {
            get
            {
                return m_Dict.Keys;
            }
        }

        public ICollection<T> Values
        {
            get
            {
                return m_Dict.Values;
            }
        }

        public int Count
        {
            get
            {
                return m_Dict.Count;
            }
        }

        public bool IsReadOnly => false;

        IEnumerable<string> IReadOnlyDictionary<string, T>.Keys => m_Dict.Keys;
        IEnumerable<T> IReadOnlyDictionary<string, T>.Values => m_Dict.Values;

        /// <summary>
        /// Reading searches this dictionary and then every ancestor. A key found nowhere falls
        /// through to the local dictionary, which throws KeyNotFoundException. Writing goes through
        /// Add, so it validates the name, raises the change event and overwrites any local value.
        /// </summary>
        public T this[string key]
        {
            get
            {
                if (ContainsKeyOrParents(key) && TryGetValueOrParents(key, out T? val))
                {
                    return val;
                }
                return m_Dict[key];
            }
            set { this.Add(key, value); }
        }

        public CVariableDict<T> ParentVariables
        {
            get => m_ParentVariables;
            // The old parent's handler is removed before the new one is attached, so this
            // dictionary relays events only from its current parent.
            set
            {
                if (m_ParentVariables != null)
                {
                    m_ParentVariables.OnDictionaryChanged -= OnParentDictionaryChanged;
                }
                if (value != null)
                {
                    m_ParentVariables = value;
                    m_ParentVariables.OnDictionaryChanged += OnParentDictionaryChanged;
                }
                else
                {
                    m_ParentVariables = null;
                }
            }
        }

        private void OnParentDictionaryChanged(object sender, DictChangedEventArgs e)
        {
            // Re-raises the parent's event with this dictionary as sender but the arguments
            // unchanged. Scope therefore still names the dictionary where the change happened.
            OnDictionaryChanged?.Invoke(this, e);
        }

        protected CVariableDict<T> m_ParentVariables;

        private Dictionary<string, T> m_Dict;

        public object Scope { get; }

        public CVariableDict(object a_Scope, CVariableDict<T> a_ParentVariables = null)
        {
            Scope = a_Scope;
            m_Dict = new Dictionary<string, T>();
            ParentVariables = a_ParentVariables;
        }

        /// <summary>
        /// Uses the passed dictionary instance itself as storage after checking its keys. Later
        /// changes made directly to that instance bypass validation and raise no events.
        /// </summary>
        public CVariableDict(object a_Scope, Dictionary<string, T> a_Variables, CVariableDict<T> a_ParentVariables = null)
        {
            checkDictForReservedKeywords(a_Variables);
            foreach (string key in a_Variables.Keys)
            {
                validateVariableName(key);
            }
            Scope = a_Scope;
            m_Dict = a_Variables;
            ParentVariables = a_ParentVariables;
        }

        private void checkDictForReservedKeywords(Dictionary<string, T> a_Dict)
        {
            string value = reservedValues.FirstOrDefault(a_Dict.Keys.Contains);
            if (value != null)
            {
                throw new InvalidVariableNameException("The variable " + value + " is a reserved keyword");
            }
        }

        private void validateVariableName(string key)
        {
            // The name must start with a letter or underscore, followed by letters, underscores,
            // digits or '+'; \z also rejects a trailing newline. E.g. 'Var_1' passes and '1var'
            // fails.
            string pattern = @"^[a-zA-Z_][a-zA-Z_\d+]*\z";

            if (!Regex.IsMatch(key, pattern))
            {
                throw new InvalidVariableNameException("The variable name " + key + @" is invalid. Variables have to match the format '[a-zA-Z_][a-zA-Z_\d+]*' (e.g. Var_123_456");
            }
            if (reservedValues.Contains(key))
            {
                throw new InvalidVariableNameException("The variable " + key + " is a reserved keyword");
            }
        }

        public bool ContainsKey(string key)
        {
            return m_Dict.ContainsKey(key);
        }

        /// <summary>
        /// If scope is -1 search in all parents / else how many times should be searched in parents 0 just in current node
        /// </summary>
        /// <param name="key"></param>
        /// <param name="scope"></param>
        /// <returns></returns>
        public bool ContainsKey(string key, int scope)
        {
            // Scope -1 checks here and then every ancestor. Scope n > 0 checks here and then the
            // parent with n - 1, so scope 1 covers this dictionary and its parent. Scope 0 checks
            // only here, and any other negative value returns false.
            if ((scope == -1 || scope > 0) && m_Dict.ContainsKey(key))
            {
                return true;
            }
            if (scope == -1 && ParentVariables != null)
            {
                return ParentVariables.ContainsKey(key, -1);
            }
            else
            {
                return (scope > 0 && ParentVariables != null) ? ParentVariables.ContainsKey(key, --scope) : (scope == 0 && m_Dict.ContainsKey(key));
            }
        }

        public bool ContainsKeyOrParents(string key)
        {
            return ContainsKey(key, -1);
        }

        /// <summary>
        /// Writes the three fixed keys straight into the local dictionary, skipping name validation
        /// and the change event.
        /// </summary>
        public void SetParameterValue(T value, T valueRaw, T valueProcessed)
        {
            m_Dict["value"] = value;
            m_Dict["valueRaw"] = valueRaw;
            m_Dict["valueProcessed"] = valueProcessed;
        }

        /// <summary>
        /// Unlike Dictionary.Add, an existing local key is overwritten rather than rejected. A
        /// reserved word throws DuplicateNameException here, while a malformed name throws
        /// InvalidVariableNameException.
        /// </summary>
        public void Add(string key, T value)
        {
            if (reservedValues.Contains(key))
            {
                throw new DuplicateNameException("The variable " + key + " is a reserved keyword");
            }
            validateVariableName(key);
            // The event fires before the value is stored, so handlers still see the previous state
            // of this dictionary.
            OnDictionaryChanged?.Invoke(this, new DictChangedEventArgs { Type = DictChangedEventArgs.DictChangedEventType.AddItem, Key = key, Value = value, Scope = Scope });
            m_Dict[key] = value;
        }

        /// <summary>
        /// Only a key present locally is removed, and the event carries the old value because it is
        /// raised before removal.
        /// </summary>
        public bool Remove(string key)
        {
            if (m_Dict.ContainsKey(key))
            {
                bool found = m_Dict.TryGetValue(key, out T oldVal);
                if (!found)
                {
                    return false;
                }
                OnDictionaryChanged?.Invoke(this, new DictChangedEventArgs { Type = DictChangedEventArgs.DictChangedEventType.RemoveItem, Key = key, Value = oldVal, Scope = Scope });
                return m_Dict.Remove(key);
            }
            return false;
        }

        public bool TryGetValue(string key, [MaybeNullWhen(false)] out T value)
        {
            return m_Dict.TryGetValue(key, out value);
        }

        public bool TryGetValue(string key, [MaybeNullWhen(false)] out T value, int scope)
        {
            // A local hit wins regardless of scope. Otherwise the depth rule of the scope-aware
            // ContainsKey applies, and scope 0 or any negative other than -1 returns false with
            // value left at its default.
            bool hasValue = m_Dict.TryGetValue(key, out value);
            if (hasValue)
                return hasValue;
            if ((scope == -1 || scope > 0) && hasValue)
                return hasValue;
            if (scope == -1 && ParentVariables != null)
            {
                return ParentVariables.TryGetValue(key, out value, -1);
            }
            else
            {
                return (scope > 0 && ParentVariables != null) ? ParentVariables.TryGetValue(key, out value, --scope) : hasValue;
            }
        }

        public bool TryGetValueOrParents(string key, [MaybeNullWhen(false)] out T value)
        {
            return TryGetValue(key, out value, -1);
        }

        public void Add(KeyValuePair<string, T> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <summary>
        /// Clears only local entries and raises no change event.
        /// </summary>
        public void Clear()
        {
            m_Dict.Clear();
        }

        /// <summary>
        /// Matches both key and value, in the local dictionary only.
        /// </summary>
        public bool Contains(KeyValuePair<string, T> item)
        {
            return m_Dict.Contains(item);
        }

        /// <summary>
        /// If scope is -1 search in all parents / else how many times should be searched in parents 0 just in current node
        /// </summary>
        /// <param name="item"></param>
        /// <param name="scope"></param>
        /// <returns></returns>
        public bool Contains(KeyValuePair<string, T> item, int scope)
        {
            // Same depth rule as the scope-aware TryGetValue, but the full key and value pair must
            // match.
            bool contains = m_Dict.Contains(item);
            if (contains)
                return contains;
            if ((scope == -1 || scope > 0) && contains)
                return contains;
            if (scope == -1 && ParentVariables != null)
            {
                return ParentVariables.Contains(item, -1);
            }
            else
            {
                return (scope > 0 && ParentVariables != null) ? ParentVariables.Contains(item, --scope) : contains;
            }
        }

        public bool ContainsOrParents(KeyValuePair<string, T> item)
        {
            return Contains(item, -1);
        }

        public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the local entry only when its value equals item.Value, treating two nulls as
        /// equal. No change event is raised, unlike Remove(string).
        /// </summary>
        public bool Remove(KeyValuePair<string, T> item)
        {
            m_Dict.TryGetValue(item.Key, out T val);
            if ((val == null && item.Value == null) || (val != null && val.Equals(item.Value)))
            {
                m_Dict.Remove(item.Key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enumerates local entries only; EnumerateWithParents also includes ancestors.
        /// </summary>
        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        /// <summary>
        /// An entry tagged with the Scope of the dictionary it was read from, so entries from
        /// different levels of the chain can be told apart.
        /// </summary>
        [Serializable]
        public readonly struct KeyValuePairWithScope
        {
            readonly string key;
            readonly T value;
            readonly object scope;

            public KeyValuePairWithScope(string key, T value, object scope)
            {
                this.key = key;
                this.value = value;
                this.scope = scope;
            }

            public string Key { get => key; }
            public T Value { get => value; }
            public object Scope { get => scope; }

            /// <summary>
            /// Deconstructs into key and value only; Scope has to be read through its property.
            /// </summary>
            public void Deconstruct(out string key, out T value)
            {
                key = this.Key;
                value = this.Value;
            }
        }

        /// <summary>
        /// Enumerate Dictionary Items With Parents Using Yield
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePairWithScope> EnumerateWithParents(int scope = -1)
        {
            // Local entries come first, then each ancestor's, nearest first, so a key defined at
            // several levels is yielded once per level. E.g. scope 1 yields this dictionary's
            // entries and then its parent's, and stops there because the parent is called with 0.
            object currentScope = Scope;
            var enumerator = GetEnumerator();
            while (enumerator.MoveNext())
            {
                yield return new KeyValuePairWithScope(enumerator.Current.Key, enumerator.Current.Value, currentScope);
            }
            if (scope == 0)
                yield break;
            if (scope > 0)
                scope--;
            if (ParentVariables != null)
            {
                foreach (KeyValuePairWithScope val in ParentVariables.EnumerateWithParents(scope))
                {
                    yield return val;
                }
            }
        }

        public void CleanUp()
        {
            // Going through the setter unsubscribes from the parent's change event, so the
            // parent's event no longer references this dictionary.
            ParentVariables = null;
        }

        public class InvalidVariableNameException : Exception
        {
            public InvalidVariableNameException()
            {
            }

            public InvalidVariableNameException(string message)
                : base(message)
            {
            }

            public InvalidVariableNameException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }

        public delegate void DictionaryChanged(object sender, DictChangedEventArgs e);

        public class DictChangedEventArgs : EventArgs
        {
            public enum DictChangedEventType
            {
                AddItem,
                RemoveItem
            }
            public DictChangedEventType? Type { get; set; }
            public string Key { get; set; }
            public T Value { get; set; }
            public object Scope { get; set; }
        }
    }

}
