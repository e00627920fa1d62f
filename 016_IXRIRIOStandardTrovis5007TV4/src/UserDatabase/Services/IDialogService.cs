using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
  /// <summary>
  ///   Defines a dialog service interface.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     The <see cref="IDialogService"/> interface defines a dialog service.
  ///   </para>
  /// </remarks>
  public interface IDialogService
  {
    /// <summary>
    ///   Shows an error dialog with the specified message.
    /// </summary>
    /// <param name="a_errorMessage">
    ///   The error message to show in the dialog.
    /// </param>
    /// <param name="a_errorHeader">
    ///   The header to show.
    /// </param>
    void ShowError(string a_errorMessage, string a_errorHeader = null);

    /// <summary>
    ///   Shows an information dialog with the specified message.
    /// </summary>
    /// <param name="a_information">
    ///   The information to show in the dialog.
    /// </param>
    /// <param name="a_informationHeader">
    ///   The header to show.
    /// </param>
    void ShowInformation(string a_information, string a_informationHeader = null);

    /// <summary>
    ///   Shows a message box with the specified parameters.
    /// </summary>
    /// <param name="a_message">
    ///   the message of the message box
    /// </param>
    /// <param name="a_title">
    ///   the title of the message box
    /// </param>
    /// <param name="a_buttons">
    ///   specifies which buttons should be included in the message box
    /// </param>
    /// <param name="a_icon">
    ///   specifies which icon should be shown in the message box
    /// </param>
    /// <param name="a_defaultButton">
    ///   specifies which button should be set as default button
    /// </param>
    /// <returns>
    ///   <para>
    ///     The result of the message box.
    ///   </para>
    /// </returns>
    ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title = null, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1);

    /// <summary>
    ///   Shows a message box with the specified parameters.
    /// </summary>
    /// <param name="a_message">
    ///   the main message of the message box
    /// </param>
    /// <param name="a_title">
    ///   the title of the message box
    /// </param>
    /// <param name="a_messageHeader">
    ///   the header of the message in the message box
    /// </param>
    /// <param name="a_buttons">
    ///   specifies which buttons should be included in the message box
    /// </param>
    /// <param name="a_icon">
    ///   specifies which icon should be shown in the message box
    /// </param>
    /// <param name="a_defaultButton">
    ///   specifies which button should be set as default button
    /// </param>
    /// <returns>
    ///   <para>
    ///     The result of the message box.
    ///   </para>
    /// </returns>
    ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title, string a_messageHeader, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1);
  }
}
