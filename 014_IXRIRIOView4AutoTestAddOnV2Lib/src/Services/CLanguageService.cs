/*
 * Forwards the language resource manager's language-changed notification to OnUpdateLanguage
 * subscribers, packing the new current language and the manager into a LanguageEventArgs.
 */
using IXRIRIO.CommonWPFControls;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Services
{
    public class CLanguageService
    {
        public class LanguageEventArgs
        {
            public required string Language { get; set; }
            public required CWPFLanguageResourceManager LanguageManager { get; set; }
        }

        public event Action<LanguageEventArgs> OnUpdateLanguage;
        public CWPFLanguageResourceManager LanguageResourceManager { get; init; }
        /// <summary>
        /// Read from the manager on each access, so it reflects the latest change.
        /// </summary>
        public string CurrentLanguage => LanguageResourceManager.currentLanguage;

        public CLanguageService(CWPFLanguageResourceManager a_LanguageResourceManager)
        {
            LanguageResourceManager = a_LanguageResourceManager;
            // Subscribed in the constructor, so notifications start as soon as the service exists.
            LanguageResourceManager.languageChangedEvent += LanguageResourceManager_languageChangedEvent;
        }

        private void LanguageResourceManager_languageChangedEvent(object sender, EventArgs e)
        {
            // Raised only when someone subscribed; new args are built for each change.
            OnUpdateLanguage?.Invoke(new LanguageEventArgs
            {
                Language = LanguageResourceManager.currentLanguage,
                LanguageManager = LanguageResourceManager
            });
        }
    }
}
