/*
 * Holds one link string of the form "&<id>" or "&T<id>", where the id is decimal or "0x" hex, and
 * checks it whenever it is assigned. Its other properties tell whether it targets a tree node and
 * give its numeric id, and PropertyChanged fires for all three whenever the text changes.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CTroDBLink : System.ComponentModel.INotifyPropertyChanged
    {
        
        private string m_strLink;

        public string rawLink 
        {
            get
            {
                return m_strLink;
            }
            // checkIsValid runs before the value is stored, so an invalid link throws and the
            // previous link is kept; the derived properties are announced too, since they are
            // computed from this text.
            set
            {
                if(m_strLink != value)
                {
                    checkIsValid(value);
            
                    m_strLink = value;
                    onPropertyChanged(nameof(rawLink));
                    onPropertyChanged(nameof(isTreeLink));
                    onPropertyChanged(nameof(linkID));
                }
            }
        }
        /// <summary>
        /// "&amp;T0x1A" passes, while "&amp;T", "T12" or "&amp;abc" throw. The optional "T" is
        /// removed before the hex check, so "&amp;0x10" and "&amp;T0x10" are both accepted.
        /// </summary>
        private void checkIsValid(string a_strValue)
        {
            if(!a_strValue.StartsWith("&", StringComparison.Ordinal))
            {
                throw new Exception("Link must start with a &");
            }
            a_strValue = a_strValue.Substring(1);
            if(a_strValue.StartsWith("T", StringComparison.Ordinal))
            {
                a_strValue = a_strValue.Substring(1);
            }
            if(a_strValue.StartsWith("0x", StringComparison.Ordinal))
            {
                if(!int.TryParse(a_strValue.Substring(2),NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int lv_val))
                {
                    throw new Exception("Link is not a valid ID-Number.");
                }
            }
            else
            {

                if(!int.TryParse(a_strValue,out int lv_val))
                {
                    throw new Exception("Link is not a valid ID-Number.");
                }
                    
            }
        }
        public bool isTreeLink
        {
            get
            {
                // Before any link has been assigned, m_strLink is null and this call throws.
                return m_strLink.StartsWith("&T", StringComparison.Ordinal);
            }
        }
        /// <summary>
        /// Uses the same prefixes as checkIsValid: "&amp;T0x1A" skips four characters and reads hex
        /// "1A" as 26; "&amp;42" skips one and gives 42.
        /// </summary>
        public int linkID
        {
            get
            {
                if(isTreeLink)
                {
                    if(m_strLink.StartsWith("&T0x", StringComparison.Ordinal))
                    {
                        return Convert.ToInt32(m_strLink.Substring(4),16);
                    }
                    else
                    {
                        return int.Parse(m_strLink.Substring(2));
                    }
                }
                else
                {
                    if(m_strLink.StartsWith("&0x", StringComparison.Ordinal))
                    {
                        return Convert.ToInt32(m_strLink.Substring(3),16);
                    }
                    else
                    {
                        return int.Parse(m_strLink.Substring(1));
                    }
                }
            }
        }
        

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string a_strProperty)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(a_strProperty));
        }
    }
}
