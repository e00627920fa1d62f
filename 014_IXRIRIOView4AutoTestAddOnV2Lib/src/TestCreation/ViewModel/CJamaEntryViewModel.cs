/*
 * Wraps a CJamaEntry record so a view can bind to it, reading and writing each field straight
 * through to the wrapped instance and raising a change notification after each write through a
 * public property. updateApiData refreshes the record from a CApiJamaEntry, sending most values
 * through the property setters so bound views see each change. FulfilledFields shows the record's
 * single comma-joined string as a list and turns lists back into that string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// The view model keeps no copy of the data: the CJamaEntry passed to the constructor is the
    /// only store, so changes made here are seen by anyone else holding that record.
    /// </summary>
    public class CJamaEntryViewModel : NotificationObject
    {
        private CJamaEntry m_JamaEntry;

        /// <summary>
        /// Rebuilt from JamaUniqueId on every read.
        /// </summary>
        public string JamaUrl => $"https://jama.example/perspective.req#/items/{JamaUniqueId}";
        public int JamaUniqueId 
        { 
            get {  return m_JamaEntry.JamaUniqueId; }
            set { m_JamaEntry.JamaUniqueId = value; OnPropertyChanged(nameof(JamaUniqueId));  }
        }
        public int JamaGlobalId
        {
            get { return m_JamaEntry.JamaGlobalId; }
            set { m_JamaEntry.JamaGlobalId = value; OnPropertyChanged(nameof(JamaGlobalId)); }
        }
        public string RequirementName
        {
            get { return m_JamaEntry.RequirementName; }
            set { m_JamaEntry.RequirementName = value; OnPropertyChanged(nameof(RequirementName)); }
        }
        public string RequirementDescription
        {
            get { return m_JamaEntry.RequirementDescription; }
            set { m_JamaEntry.RequirementDescription = value; OnPropertyChanged(nameof(RequirementDescription)); }
        }
        public string DocumentKey
        {
            get { return m_JamaEntry.DocumentKey; }
            set { m_JamaEntry.DocumentKey = value; OnPropertyChanged(nameof(DocumentKey)); }
        }
        public string UserDescription
        {
            get { return m_JamaEntry.UserDescription; }
            set { m_JamaEntry.UserDescription = value; OnPropertyChanged(nameof(UserDescription)); }
        }
        public bool FulfillsRequirement
        {
            get { return m_JamaEntry.FulfillsRequirement; }
            set { m_JamaEntry.FulfillsRequirement = value; OnPropertyChanged(nameof(FulfillsRequirement)); }
        }
        public bool SyncStatus
        {
            get { return m_JamaEntry.SyncStatus; }
            set { m_JamaEntry.SyncStatus = value; OnPropertyChanged(nameof(SyncStatus)); }
        }
        public string StatusColor
        {
            get { return m_JamaEntry.StatusColor; }
            set { m_JamaEntry.StatusColor = value; OnPropertyChanged(nameof(StatusColor)); }
        }
        public string StatusName
        {
            get { return m_JamaEntry.StatusName; }
            set { m_JamaEntry.StatusName = value; OnPropertyChanged(nameof(StatusName)); }
        }
        public string LastUpdated
        {
            get { return m_JamaEntry.LastUpdated; }
            set { m_JamaEntry.LastUpdated = value; OnPropertyChanged(nameof(LastUpdated)); }
        }
        public string ProjectName
        {
            get { return m_JamaEntry.ProjectName; }
            set { m_JamaEntry.ProjectName = value; OnPropertyChanged(nameof(ProjectName)); }
        }

        public IList<string> FulfilledFields
        {
            // Splits the stored string on commas on each read, so the returned list is a new list
            // and editing it leaves the record unchanged; "A,B" gives ["A","B"], and an empty
            // string gives one empty entry.
            get { return m_FulfilledFields.Split(",").ToList(); }
            set { m_FulfilledFields = string.Join(",", value); OnPropertyChanged(nameof(FulfilledFields)); }
        }
        /// <summary>
        /// Stores an already comma-joined string as it is, skipping the list round trip, and still
        /// notifies FulfilledFields.
        /// </summary>
        public void SetFulfilledFields(string value)
        {
            m_FulfilledFields = value;
            OnPropertyChanged(nameof(FulfilledFields));
        }
        /// <summary>
        /// Private pass-through to the record with no notification; the public members above raise
        /// it themselves.
        /// </summary>
        private string m_FulfilledFields
        {
            get { return m_JamaEntry.FulfilledFields; }
            set { m_JamaEntry.FulfilledFields = value; }
        }


        public CTestBase? Child { get;private set; }

        /// <summary>
        /// True exactly when a test object was passed as the constructor's second argument, since
        /// Child is set only there.
        /// </summary>
        public bool FromChild => Child != null;

        public CJamaEntry JamaEntry => m_JamaEntry;
        public CJamaEntryViewModel(CJamaEntry jamaEntry, CTestBase? a_Child = null) 
        {
            m_JamaEntry = jamaEntry;
            Child = a_Child;
        }

        /// <summary>
        /// Each assignment goes through its property setter, so one call raises one notification
        /// per field. Null-conditional access leaves the name, description, status and project
        /// values null when the API object lacks those nested parts.
        /// </summary>
        public void updateApiData(CApiJamaEntry apiJamaEntry)
        {
            JamaUniqueId = apiJamaEntry.Id;
            JamaGlobalId = apiJamaEntry.GlobalId;
            RequirementName = apiJamaEntry.Fields?.Name;
            RequirementDescription = apiJamaEntry.Fields?.Description;
            DocumentKey = apiJamaEntry.DocumentKey;
            // The "#" prefix is added even when the color is missing, so a null color yields "#"
            // alone, while "ff0000" becomes "#ff0000".
            StatusColor = "#" + apiJamaEntry.Fields?.Anforderungsstatus?.Color;
            StatusName = apiJamaEntry.Fields?.Anforderungsstatus?.Name;
            // Records the local time of this refresh, formatted with the current culture.
            LastUpdated = DateTime.Now.ToString();
            ProjectName = apiJamaEntry.Project?.Fields?.Name;

            // Written straight into the record, so no change notification is raised for it.
            m_JamaEntry.AllFields = apiJamaEntry.AllFields;

        }

        private void JamaMultiSelectControl_SelectionChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            var frameworkElement = ((CMultiSelectControl)a_sender).Tag;
            var item = (CMonitoringListViewEntry)frameworkElement;
        }
    }
}
