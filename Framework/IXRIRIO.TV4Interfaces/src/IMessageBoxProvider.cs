using System;
using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Message boxes of the program, offered to add-ons and device modules through the
    /// additional value "MessageBoxProvider".
    /// </summary>
    public interface IMessageBoxProvider
    {
        string saveAnswerFileNameExt { get; set; }
        void loadAnswers();
        ProviderMessageBoxResultEx Show(string a_strText);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1);
        void Show(Exception a_exception);
        void Show(string a_strError, Exception a_exception);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null);
        string getAnswerDescTranslation(string a_strAnswerDesc, string a_strLanguage);
        void setLanguage(string a_strLanguage);
    }
}
