using System;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseResourceManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CEditStringDlg.xaml
    /// </summary>
    public partial class CEditStringDlg : Window
    {
        /// <summary>
        /// Set once in the constructor and read by every handler; the parameter's stringType
        /// decides whether character filtering applies at all.
        /// </summary>
        private CStringParameter m_parameter = null;
        /// <summary>
        /// Indexed by character code 0..255. It stays null unless the parameter is ASCII, so every
        /// read of it sits behind an ASCII check.
        /// </summary>
        private bool[] m_bAllowedChars = null;

        /// <summary>
        /// Creates a new <see cref="CEditStringDlg"/>.
        /// </summary>
        /// <param name="a_parameter">The parameter for which the string is changed.</param>
        public CEditStringDlg(CStringParameter a_parameter)
        {
            m_parameter = a_parameter;
            // Must run before InitializeComponent, because the XAML hooks TextChanged and
            // PreviewTextInput, and they read this table.
            buildAllowedCharsArray();
            InitializeComponent();
            CGUIResourceManager.resourceManager.translateControl(this);
        }

        /// <summary>
        /// Fills the lookup table only for ASCII parameters. Codes below 32 and above 126 are
        /// always rejected, even when isCharInRange accepts them. So the allowed set is never
        /// larger than printable ASCII 32..126.
        /// </summary>
        private void buildAllowedCharsArray()
        {
            if (m_parameter.stringType == StringType.ASCII)
            {
                m_bAllowedChars = new bool[256];
                for(int i=0 ; i<256; ++i)
                {
                    bool b = false;
                    if (m_parameter.isCharInRange((char)i)) b = true;
                    //printable only!
                    if (i < 32) b = false;
                    if (i > 126) b = false;
                    m_bAllowedChars[i] = b;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_ctrlNameTextBox.Text = m_parameter.name;
            
            //create range string
            string s = "";
            if (m_parameter.stringType == StringType.ASCII)
            {
                for (int i = 0; i < 256; ++i)
                {
                    // Builds the allowed characters in code order, so digits and letters appear as
                    // unbroken runs when the whole run is allowed.
                    if(m_bAllowedChars[i]) s += ((char)i);
                }
                //replace digits and letters
                if (s.Contains("0123456789"))
                {
                    // A run is shortened only when all of it is allowed. For example,
                    // "0123456789_" becomes "0..9_", while a partial set such as "0123" stays as
                    // it is. Letters are checked after digits, so the final text reads
                    // "a..zA..Z0..9" followed by the rest.
                    s = "0..9" + s.Replace("0123456789", "");
                }
                if (s.Contains("ABCDEFGHIJKLMNOPQRSTUVWXYZ"))
                {
                    s = "A..Z" + s.Replace("ABCDEFGHIJKLMNOPQRSTUVWXYZ", "");
                }
                if (s.Contains("abcdefghijklmnopqrstuvwxyz"))
                {
                    s = "a..z" + s.Replace("abcdefghijklmnopqrstuvwxyz", "");
                }
            }
            else
            {
                s = CGUIResourceManager.resourceManager.getString("strUnicodeRange");
            }
            //convert range to a nice looking string!
            m_ctrlRangeTextBox.Text = s;
            // MaxLength counts characters, not bytes. The byte limit for UTF8 and UTF16 is
            // enforced again in TextChanged.
            m_ctrlValueTextBox.MaxLength = m_parameter.maxStringByteLength;
            m_ctrlValueTextBox.Text = m_parameter.getProcessed();
            // Called after Text is set, so the count reflects the loaded value. TextChanged has
            // already run once for it.
            updateCharsLeft();
            m_ctrlValueTextBox.SelectAll();
            m_ctrlValueTextBox.Focus();
        }

        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            m_parameter.setProcessed(m_ctrlValueTextBox.Text);
        }

        /// <summary>
        /// Blocks the whole typed composition if any one of its characters is rejected. It does not
        /// drop only the bad characters. Non-ASCII parameters are never filtered here.
        /// </summary>
        private void m_ctrlValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (m_parameter.stringType != StringType.ASCII) return;
            
            if (!e.Handled)
            {
                //we don't want to allow chars that are not within the range!
                for (int i = 0; i < e.Text.Length; ++i)
                {
                    int c = e.Text[i];
                    bool bCharOK = false;
                    // Codes above 255 would index past the end of the 256-entry table.
                    if (c > 255)
                    {
                        //it is not our default char set! so ignore it!
                        bCharOK = false;
                    }
                    else
                    {
                        if (m_bAllowedChars[c])
                        {
                            bCharOK = true;
                        }
                        else
                        {
                            //if it is a letter, we have to check it seperately, because if we have "A-Z" registered, this will include all uppercase letters. 
                            //but if we type lower letters, they are not allowed then.
                            //so we change a lowercase to a uppercase and we revert the lowercase for characters, that are uppercase because of the defined range!
                            if (char.IsLower(e.Text[i]))
                            {
                                // Tries the opposite case of a rejected letter. Only the check
                                // uses the flipped code; the typed character goes through
                                // unchanged if the check passes, and TextChanged then replaces it
                                // with the flipped form.
                                c = (int)char.ToUpper(e.Text[i]);
                            }
                            else if (char.IsUpper(e.Text[i]))
                            {
                                c = (int)char.ToLower(e.Text[i]);
                            }
                            //lets see if it is a character in the converted character set range!
                            if (c > 255) bCharOK = false;
                            else bCharOK = m_bAllowedChars[c];
                        }
                    }
                    if (!bCharOK)
                    {
                        e.Handled = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Also catches text that bypasses PreviewTextInput, such as paste. It rebuilds the text
        /// character by character and stops at the first character that would push the encoded byte
        /// count over maxStringByteLength.
        /// </summary>
        private void m_ctrlValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Encoding encoding = getEncoding();
            int start = m_ctrlValueTextBox.SelectionStart;
            string text = m_ctrlValueTextBox.Text;
            string validtext = "";
            //validate text!
            for (int i = 0; i < text.Length; ++i)
            {
                if (m_parameter.stringType == StringType.ASCII)
                {
                    int c = (int)text[i];
                    bool bCharOK = false;
                    if (c > 255)
                    {
                        //it is not our default char set! so ignore it!
                        bCharOK = false;
                    }
                    else
                    {
                        if (m_bAllowedChars[c])
                        {
                            bCharOK = true;
                        }
                        else
                        {
                            //if it is a letter, we have to check it seperately, because if we have "A-Z" registered, this will include all uppercase letters. 
                            //but if we type lower letters, they are not allowed then.
                            //so we change a lowercase to a uppercase and we revert the lowercase for characters, that are uppercase because of the defined range!
                            if (char.IsLower(text[i]))
                            {
                                c = (int)char.ToUpper(text[i]);
                            }
                            else if (char.IsUpper(text[i]))
                            {
                                c = (int)char.ToLower(text[i]);
                            }
                            if (c > 255) bCharOK = false;
                            else bCharOK = m_bAllowedChars[c];
                        }
                    }
                    if (bCharOK)
                    {
                        // Appends c, which may be the case-flipped code, so an allowed letter ends
                        // up in the case the range defines. For example, typing "a" when only
                        // "A..Z" is allowed stores "A".
                        validtext += (char)c;
                    }
                }
                else
                {
                    validtext += text[i];
                }
                //check for maxStringByteLength
                if (encoding.GetByteCount(validtext) > m_parameter.maxStringByteLength)
                {
                    //remove last char and exit
                    validtext = validtext.Substring(0, validtext.Length - 1);
                    // Characters after the overflowing one are dropped as well, so a paste that is
                    // too long is cut at the byte limit.
                    break;
                }
            }
            // Assigning Text raises TextChanged again. The second pass finds the text already
            // valid and produces the same string.
            m_ctrlValueTextBox.Text = validtext;

            updateCharsLeft();
            //adjust the cursor!
            m_ctrlValueTextBox.SelectionStart = start;
        }

        private void updateCharsLeft()
        {
            // int.MaxValue is treated as "no limit", and then the remaining-bytes label is left
            // unchanged.
            if (m_parameter.maxStringByteLength < int.MaxValue)
            {
                // Shows bytes left, not characters. In UTF16 each character counts at least 2
                // bytes, so a limit of 10 shows "(6)" after two characters.
                m_ctrlCharsLeftTextBlock.Text = "(" + (m_parameter.maxStringByteLength - getEncoding().GetByteCount(m_ctrlValueTextBox.Text)).ToString() + ")";
                
            }
        }

        private Encoding getEncoding()
        {
            switch (m_parameter.stringType)
            {
                case StringType.ASCII: return Encoding.ASCII;
                case StringType.UTF8: return Encoding.UTF8;
                case StringType.UTF16: return Encoding.Unicode;
                default:
                    // Any stringType other than the three mapped ones makes the text handlers and
                    // updateCharsLeft throw.
                    throw new Exception("Unknown stringType!");
            }
        }
    }
}
