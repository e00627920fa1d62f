/*
 * Wraps a sequence of conversion log entries as display rows for a list. The constructor builds
 * one row view model per entry, in input order, into a fixed list. Later changes to the source
 * sequence are not reflected in that list. Each row formats its entry's fields as strings and can
 * ask the GUI to select the test that owns the entry.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData.CTestConversion;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
	public class CTestConversionViewModel
	{
		private readonly IEnumerable<CConvertedFieldLog> m_ConvertedFieldLogs;
		private readonly List<CConvertedFieldLogViewModel> m_ConvertedFieldLogViewModels;

		public List<CConvertedFieldLogViewModel> ConversionLogItems
			=> m_ConvertedFieldLogViewModels;

		public CTestConversionViewModel(IEnumerable<CConvertedFieldLog> a_ConvertedFieldLogs)
		{
			m_ConvertedFieldLogs = a_ConvertedFieldLogs;
			// Count() walks the sequence once before the foreach walks it again, so a lazily built
			// sequence is enumerated twice.
			m_ConvertedFieldLogViewModels = new List<CConvertedFieldLogViewModel>(m_ConvertedFieldLogs.Count());

			foreach (CConvertedFieldLog log in a_ConvertedFieldLogs)
				m_ConvertedFieldLogViewModels.Add(new CConvertedFieldLogViewModel(log));
		}

		public class CConvertedFieldLogViewModel
		{
			private readonly CConvertedFieldLog m_ConvertedFieldLog;

			public CConvertedFieldLog ConvertedFieldLog
				=> m_ConvertedFieldLog;

			/// <summary>
			/// Shows the enum member's name rather than its number.
			/// </summary>
			public string ConversionType => m_ConvertedFieldLog.ConversionType.ToString();
			/// <summary>
			/// For FileName "a.xml" and Source "X" this gives "a.xml:" and then "- X" on the next
			/// line. Parent must not be null.
			/// </summary>
			public string SourceText => $"{m_ConvertedFieldLog.Parent.FileName}:\n- {m_ConvertedFieldLog.Source}";
			public string Field => m_ConvertedFieldLog.Field;
			public string OldContent => m_ConvertedFieldLog.OldContent;
			public string NewContent => m_ConvertedFieldLog.NewContent;
			public string Comment => m_ConvertedFieldLog.Comment;

			public CConvertedFieldLogViewModel(CConvertedFieldLog a_ConvertedFieldLog)
			{
				m_ConvertedFieldLog = a_ConvertedFieldLog;
			}

			/// <summary>
			/// Raises a global event carrying the entry's parent, so whichever listener handles it
			/// can open that test for editing.
			/// </summary>
			public void SelectInGui()
			{
				CGlobalEventsProvider.Instance.InvokeSelectEditTest(ConvertedFieldLog.Parent);
			}
		}
	}
}
