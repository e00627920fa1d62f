using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Answers the message boxes that come up while a test writes a parameter, as the test expects
/// them: each dialog is answered with the expected button (OK when none is given) and recorded, so
/// the test can see whether the dialog it met is the one it expected.
/// </summary>
public class CAutomaticMessageBoxProvider : IMessageBoxProvider
{
    private readonly IMessageBoxProvider m_PreviousProvider;
    private readonly CMessageBoxModelData m_Expected;

    public CAutomaticMessageBoxProvider(IMessageBoxProvider a_PreviousProvider, CExecutionParameterBase a_ExecutionParameter, CMessageBoxModelData a_Expected)
    {
        m_PreviousProvider = a_PreviousProvider;
        ExecutionParameter = a_ExecutionParameter;
        m_Expected = a_Expected;
    }

    public CExecutionParameterBase ExecutionParameter { get; }

    /// <summary>
    /// The dialog met last, with the button it was answered with.
    /// </summary>
    public CMessageBoxModelData MessageBoxModelData { get; private set; }

    /// <summary>
    /// Whether the dialog met differs from the expected one in what the test checks.
    /// </summary>
    public bool MessageBoxDataChanged { get; private set; }

    /// <summary>
    /// Set when a dialog came up since it was last reset.
    /// </summary>
    public bool NewDialog { get; set; }

    /// <summary>
    /// Every dialog met, in order.
    /// </summary>
    public List<CMessageBoxModelData> Dialogs { get; } = new List<CMessageBoxModelData>();

    public string saveAnswerFileNameExt
    {
        get => m_PreviousProvider?.saveAnswerFileNameExt;
        set
        {
            if (m_PreviousProvider != null)
            {
                m_PreviousProvider.saveAnswerFileNameExt = value;
            }
        }
    }

    public void loadAnswers()
    {
    }

    private ProviderMessageBoxResultEx answer(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons? a_Buttons)
    {
        ProviderMessageBoxResultEx pressed = m_Expected?.PressedButton ?? ProviderMessageBoxResultEx.OK;
        var met = new CMessageBoxModelData
        {
            Id = m_Expected?.Id ?? -1,
            LanguageCode = m_Expected?.LanguageCode ?? "all",
            Title = a_strCaption ?? "",
            MainQuestionText = a_strText ?? "",
            Description = a_strDescText ?? "",
            SelectedAvailableButton = a_Buttons,
            PressedButton = pressed,
            CheckTitle = m_Expected?.CheckTitle,
            CheckMainQuestionText = m_Expected?.CheckMainQuestionText,
            CheckDescription = m_Expected?.CheckDescription,
            CheckComboBoxButtons = m_Expected?.CheckComboBoxButtons
        };
        MessageBoxDataChanged = m_Expected == null
            || (m_Expected.DoCheckTitle && m_Expected.Title != met.Title)
            || (m_Expected.DoCheckMainQuestionText && m_Expected.MainQuestionText != met.MainQuestionText)
            || (m_Expected.DoCheckDescription && m_Expected.Description != met.Description)
            || (m_Expected.DoCheckComboBoxButtons && m_Expected.SelectedAvailableButton != met.SelectedAvailableButton);
        MessageBoxModelData = met;
        Dialogs.Add(met);
        NewDialog = true;
        return pressed;
    }

    public ProviderMessageBoxResultEx Show(string a_strText)
    {
        return answer(a_strText, "", "", null);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
    {
        return answer(a_strText, "", a_strCaption, null);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
    {
        return answer(a_strText, "", a_strCaption, a_buttons);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
    {
        return answer(a_strText, "", a_strCaption, a_buttons);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
    {
        return answer(a_strText, "", a_strCaption, a_buttons);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
    {
        return answer(a_strText, a_strDescText, a_strCaption, a_buttons);
    }

    public void Show(Exception a_exception)
    {
        answer(a_exception.Message, "", "", null);
    }

    public void Show(string a_strError, Exception a_exception)
    {
        answer(a_strError, a_exception.Message, "", null);
    }

    public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
    {
        return answer(a_strText, a_strDescText, a_strCaption, null);
    }

    public string getAnswerDescTranslation(string a_strAnswerDesc, string a_strLanguage)
    {
        return m_PreviousProvider?.getAnswerDescTranslation(a_strAnswerDesc, a_strLanguage) ?? a_strAnswerDesc;
    }

    public void setLanguage(string a_strLanguage)
    {
        m_PreviousProvider?.setLanguage(a_strLanguage);
    }
}
