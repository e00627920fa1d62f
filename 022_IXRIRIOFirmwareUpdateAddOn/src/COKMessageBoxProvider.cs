/*
 * Message box provider that shows nothing and answers every prompt at once. It returns OK for OK
 * and OKCancel, Yes for YesNo and YesNoCancel, and Button1 for custom button sets, and it throws
 * NotImplementedException for any other button set. Messages with OK buttons and an Error or Stop
 * icon, as well as reported exceptions, are kept in errorMessage, where a later message replaces
 * an earlier one and hasError reports whether one is held. Answers are never saved or loaded, and
 * the language setting is ignored.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    public class COKMessageBoxProvider : IMessageBoxProvider
    {
        #region IMessageBoxProvider Members

        /// <summary>
        /// The one- and two-argument overloads carry no icon, so they never record an error.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        /// <summary>
        /// Without an icon parameter this overload only picks the automatic answer and records
        /// nothing.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
        {
            switch (a_buttons)
            {
                case ProviderMessageBoxButtons.OK:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.OKCancel:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.YesNo:
                    return ProviderMessageBoxResultEx.Yes;

                case ProviderMessageBoxButtons.YesNoCancel:
                    return ProviderMessageBoxResultEx.Yes;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only the Show overloads write errorMessage and none of them resets it, so after the
        /// first error hasError stays true until a later call stores an empty message.
        /// </summary>
        public bool hasError
        {
            get { return !String.IsNullOrEmpty(errorMessage); }
        }

        public string errorMessage { get; private set; }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
        {
            if (a_buttons == ProviderMessageBoxButtons.OK)
            {
                if (a_icon == ProviderMessageBoxIcon.Error ||
                    a_icon == ProviderMessageBoxIcon.Stop ||
                    a_icon == ProviderMessageBoxIcon.Stop)
                {
                    // The caption comes first, then the text on a new line. For example, caption
                    // "Error" and text "Failed" give "Error", newline, "Failed"; with an empty
                    // caption, Trim removes the leading newline.
                    errorMessage = (a_strCaption + Environment.NewLine + a_strText).Trim();
                }
            }

            switch (a_buttons)
            {
                case ProviderMessageBoxButtons.OK:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.OKCancel:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.YesNo:
                    return ProviderMessageBoxResultEx.Yes;

                case ProviderMessageBoxButtons.YesNoCancel:
                    return ProviderMessageBoxResultEx.Yes;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The default button is ignored; the answer depends only on the button set.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            if (a_buttons == ProviderMessageBoxButtons.OK)
            {
                if (a_icon == ProviderMessageBoxIcon.Error ||
                    a_icon == ProviderMessageBoxIcon.Stop ||
                    a_icon == ProviderMessageBoxIcon.Stop)
                {
                    errorMessage = (a_strCaption + Environment.NewLine + a_strText).Trim();
                }
            }

            switch (a_buttons)
            {
                case ProviderMessageBoxButtons.OK:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.OKCancel:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.YesNo:
                    return ProviderMessageBoxResultEx.Yes;

                case ProviderMessageBoxButtons.YesNoCancel:
                    return ProviderMessageBoxResultEx.Yes;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only the caption and main text go into errorMessage, and the description text is
        /// dropped.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            if (a_buttons == ProviderMessageBoxButtons.OK)
            {
                if (a_icon == ProviderMessageBoxIcon.Error ||
                    a_icon == ProviderMessageBoxIcon.Stop ||
                    a_icon == ProviderMessageBoxIcon.Stop)
                {
                    errorMessage = (a_strCaption + Environment.NewLine + a_strText).Trim();
                }
            }

            switch (a_buttons)
            {
                case ProviderMessageBoxButtons.OK:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.OKCancel:
                    return ProviderMessageBoxResultEx.OK;

                case ProviderMessageBoxButtons.YesNo:
                    return ProviderMessageBoxResultEx.Yes;

                case ProviderMessageBoxButtons.YesNoCancel:
                    return ProviderMessageBoxResultEx.Yes;

                default:
                    throw new NotImplementedException();
            }
        }

        public void Show(System.Exception a_exception)
        {
            // Stores only the exception's message; its type and stack trace are not kept.
            errorMessage = a_exception.Message;
        }

        public void Show(string a_strError, System.Exception a_exception)
        {
            // The exception argument is ignored, and the caller's text becomes the error.
            errorMessage = a_strError;
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, string>> a_translatedDesc)
        {
            // Here recording depends on the translated descriptions holding exactly one entry
            // rather than on the buttons, and a null collection throws on the Count access.
            if (a_translatedDesc.Count == 1)
            {
                if (a_icon == ProviderMessageBoxIcon.Error ||
                    a_icon == ProviderMessageBoxIcon.Stop ||
                    a_icon == ProviderMessageBoxIcon.Stop)
                {
                    errorMessage = (a_strCaption + Environment.NewLine + a_strText).Trim();
                }
            }

            // The first custom button is always the answer, whatever texts or default are given.
            return ProviderMessageBoxResultEx.Button1;
        }
        #endregion

        /// <summary>
        /// Has no effect, because no text is ever displayed.
        /// </summary>
        public void setLanguage(string a_strLanguage)
        {

        }

        /// <summary>
        /// No answers are stored or loaded: every prompt is answered at once.
        /// </summary>
        public string saveAnswerFileNameExt { get; set; }

        public void loadAnswers()
        {
        }

        /// <summary>
        /// Returns the description unchanged for any language.
        /// </summary>
        public string getAnswerDescTranslation(string a_strAnswerDesc, string a_strLanguage)
        {
            return a_strAnswerDesc;
        }
    }
}
