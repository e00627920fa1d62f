using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The entry kinds of wizard pages besides those of the layout: the page's way on (NextPage:
    /// the page to go to while its condition holds, the first that holds counts; PrevPage: going
    /// back allowed while its condition holds; AutoNext: go on by itself), its number (PageID),
    /// its texts and logo (Title, TitleDesc, BottomText, Logo), the directory or online mode a
    /// page waits for (DirTreeID, AutoChangeDir, Online, AutoOnlineModeChange) and the shown kinds
    /// Choice (a choice table to pick from), MediaPlayer (a film file) and WaitAnimation (the time
    /// of one turn in ms).
    /// </summary>
    public class CTWizardLayoutEntryType : CLayoutEntryType
    {
        public static readonly CTWizardLayoutEntryType NextPage = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType PrevPage = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoNext = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType PageID = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Title = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType TitleDesc = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType BottomText = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Logo = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType DirTreeID = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoChangeDir = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Online = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoOnlineModeChange = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Choice = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType MediaPlayer = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType WaitAnimation = new CTWizardLayoutEntryType();

        private static readonly Dictionary<CLayoutEntryType, Type> VALUE_TYPES = new Dictionary<CLayoutEntryType, Type>
        {
            { NextPage, typeof(CLayoutTableEntryPageLinkValue) },
            { PrevPage, typeof(CLayoutTableEntryBoolValue) },
            { AutoNext, typeof(CLayoutTableEntryNextModeValue) },
            { PageID, typeof(CLayoutTableEntryIntValue) },
            { Title, typeof(CLayoutTableEntryLStringValue) },
            { TitleDesc, typeof(CLayoutTableEntryLStringValue) },
            { BottomText, typeof(CLayoutTableEntryLStringValue) },
            { Logo, typeof(CLayoutTableEntryLStringValue) },
            { DirTreeID, typeof(CLayoutTableEntryTroDataModelLinkValue) },
            { AutoChangeDir, typeof(CLayoutTableEntryBoolValue) },
            { Online, typeof(CLayoutTableEntryBoolValue) },
            { AutoOnlineModeChange, typeof(CLayoutTableEntryBoolValue) },
            { Choice, typeof(CLayoutTableEntryChoiceValue) },
            { MediaPlayer, typeof(CLayoutTableEntryLStringValue) },
            { WaitAnimation, typeof(CLayoutTableEntryIntValue) },
        };

        /// <summary>
        /// The kinds whose condition counts.
        /// </summary>
        private static readonly CLayoutEntryType[] WITH_CONDITION = { NextPage, PrevPage, AutoChangeDir, AutoOnlineModeChange, Choice, MediaPlayer, WaitAnimation };

        /// <summary>
        /// The shown kinds, which take the properties of all shown entries.
        /// </summary>
        private static readonly CLayoutEntryType[] SHOWN = { Choice, MediaPlayer, WaitAnimation };

        protected CTWizardLayoutEntryType()
        {
        }

        protected override bool supportsPropertiesInternal()
        {
            return SHOWN.Contains(this) || base.supportsPropertiesInternal();
        }

        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            return SHOWN.Contains(this) ? COMMON_PROPERTIES : base.getSupportedPropertiesInternal();
        }

        protected override Type getValueTypeInternal()
        {
            return VALUE_TYPES.ContainsKey(this) ? VALUE_TYPES[this] : base.getValueTypeInternal();
        }

        protected override ConditionType getConditionTypeInternal()
        {
            return WITH_CONDITION.Contains(this) ? ConditionType.Independent : base.getConditionTypeInternal();
        }
    }
}
