using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// The message box provider of an export that runs without the user: every box is answered at
    /// once with its affirmative choice (OK, Yes, the first button).
    /// </summary>
    public class AutomatedMessageBoxProvider : IMessageBoxProvider
    {
        /// <summary>
        /// No answers are stored or loaded; saveAnswerFileNameExt is kept but not used here.
        /// </summary>
        public string saveAnswerFileNameExt { get; set; }

        public void loadAnswers()
        {
        }

        public void setLanguage(string a_strLanguage)
        {
        }

        /// <summary>
        /// No translation is made: the description comes back as given.
        /// </summary>
        public string getAnswerDescTranslation(string a_strAnswerDesc, string a_strLanguage)
        {
            return a_strAnswerDesc;
        }

        public ProviderMessageBoxResultEx Show(string a_strText)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        /// <summary>
        /// Yes for the boxes that offer it, OK for all others; the text and caption do not affect
        /// the answer.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
        {
            return a_buttons == ProviderMessageBoxButtons.YesNo || a_buttons == ProviderMessageBoxButtons.YesNoCancel ? ProviderMessageBoxResultEx.Yes : ProviderMessageBoxResultEx.OK;
        }

        /// <summary>
        /// Icon, description and default button make no difference; these overloads answer like the
        /// three-argument one.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
        {
            return Show(a_strText, a_strCaption, a_buttons);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, a_strCaption, a_buttons);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, a_strCaption, a_buttons);
        }

        /// <summary>
        /// An exception is neither shown nor rethrown here, so no box waits for the user.
        /// </summary>
        public void Show(Exception a_exception)
        {
        }

        public void Show(string a_strError, Exception a_exception)
        {
        }

        /// <summary>
        /// Custom buttons: the first one is taken; the "not show again" text and the translations
        /// are not used.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
        {
            return ProviderMessageBoxResultEx.Button1;
        }
    }
}
