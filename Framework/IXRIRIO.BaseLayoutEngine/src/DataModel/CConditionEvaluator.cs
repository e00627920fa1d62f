using System;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.TermResolver;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The truth of an entry's condition: a text with terms in braces (e.g.
    /// "{&amp;Travel &gt; 0 &amp;&amp; CHOICE_Mode == 1}"), resolved by the value resolver. It holds
    /// when the resolved text is "True" (any case) or a number other than 0; an empty condition
    /// always holds, a term that fails never. currentValue keeps the result of the last
    /// updateResult (or setCurrentValue).
    /// </summary>
    public class CConditionEvaluator : INotifyPropertyChanged
    {
        private readonly string m_strCondition;
        private readonly IValueResolver m_valueResolver;
        private bool m_bCurrentValue;

        public CConditionEvaluator(string a_strCondition, IValueResolver a_valueResolver)
        {
            m_strCondition = a_strCondition ?? "";
            m_valueResolver = a_valueResolver;
            m_bCurrentValue = m_strCondition.Trim() == "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool currentValue
        {
            get { return m_bCurrentValue; }
        }

        public void updateResult()
        {
            setCurrentValue(evaluate());
        }

        public void setCurrentValue(bool a_bValue)
        {
            if (m_bCurrentValue != a_bValue)
            {
                m_bCurrentValue = a_bValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("currentValue"));
            }
        }

        private bool evaluate()
        {
            if (m_strCondition.Trim() == "")
            {
                return true;
            }
            string strResult = m_valueResolver.parseText(m_strCondition).Trim();
            bool bResult;
            double dResult;
            if (Boolean.TryParse(strResult, out bResult))
            {
                return bResult;
            }
            return Double.TryParse(strResult, NumberStyles.Float, CultureInfo.InvariantCulture, out dResult) && dResult != 0;
        }
    }
}
