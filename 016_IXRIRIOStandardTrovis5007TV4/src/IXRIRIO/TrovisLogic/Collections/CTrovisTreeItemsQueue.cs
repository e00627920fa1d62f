using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisLogic.Collections
{
    /// <summary>
    /// Walks the tree items a hook or screen module got, front to back: each dequeue reads the next
    /// item, each apply writes it, skipParams passes over items. A value is scaled by the factor
    /// the caller gives; an apply of no value (null) leaves its item as it is.
    /// </summary>
    public class CTrovisTreeItemsQueue
    {
        private readonly IList<ITreeItem> m_items;
        private int m_nPosition;

        public CTrovisTreeItemsQueue(IList<ITreeItem> a_items)
        {
            m_items = a_items;
        }

        /// <summary>
        /// The items not yet read, written or skipped.
        /// </summary>
        public int count
        {
            get { return m_items.Count - m_nPosition; }
        }

        /// <summary>
        /// How many of the items read held no valid value (marked invalid, or empty).
        /// </summary>
        public int invalidDeqeuedItemsCount { get; private set; }

        public void skipParams(int a_nCount)
        {
            m_nPosition += a_nCount;
        }

        public int dequeueIntValue()
        {
            return dequeue().intValue;
        }

        public double dequeueDoubleValue()
        {
            return dequeue().doubleValue;
        }

        public string dequeueStringValue()
        {
            return dequeue().Value;
        }

        public ITreeItem applyIntValue(int a_nValue)
        {
            return applyIntValue(a_nValue, 1);
        }

        public ITreeItem applyIntValue(int? a_nValue, int a_nFactor)
        {
            return apply(a_nValue.HasValue, item => item.intValue = a_nValue.Value * a_nFactor);
        }

        public ITreeItem applyDoubleValue(double a_dValue)
        {
            return applyDoubleValue(a_dValue, 1);
        }

        public ITreeItem applyDoubleValue(double? a_dValue, double a_dFactor)
        {
            return apply(a_dValue.HasValue, item => item.doubleValue = a_dValue.Value * a_dFactor);
        }

        public ITreeItem applyStringValue(string a_strValue)
        {
            return apply(a_strValue != null, item => item.Value = a_strValue);
        }

        private ITreeItem apply(bool a_bHasValue, Action<ITreeItem> a_set)
        {
            ITreeItem item = m_items[m_nPosition++];
            if (a_bHasValue)
            {
                a_set(item);
            }
            return item;
        }

        private ITreeItem dequeue()
        {
            ITreeItem item = m_items[m_nPosition++];
            if (string.IsNullOrEmpty(item.Value) || (item is IBaseParameter parameter && parameter.invalidFlag))
            {
                invalidDeqeuedItemsCount++;
            }
            return item;
        }
    }
}
