/*
 * Keeps a chain of asynchronous reads going over a list of item ids and hands each result to the
 * manual level control registered for that id. Each control is registered under four ids, each
 * tied to one role, but only its local-enabled id and current-value id join the cyclic list.
 * startCyclicReading issues the first read. After that, every read result or error moves the index
 * round-robin and issues the next read, so exactly one read is outstanding at a time. The
 * dictionary, the list and the index are shared by all three paths.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions {
	#region CAlmostEasyCommunicationAdapter

	internal class CAlmostEasyCommunicationAdapter {
		#region private members

		/// <summary>
		/// private member to hold the customer specific easy communication adapter
		/// </summary>
		private IEasyCommunicationAdapter m_easyCommunicationAdapter = null;
		/// <summary>
		/// Position in m_cyclicReadingItemsList of the read in flight; it wraps to 0 after the last
		/// entry.
		/// </summary>
		private int m_nCyclicReadingItemIndex = 0;

		#endregion

		#region private types

		/// <summary>
		/// Role an id plays for its control; the read handler acts only on localOperationEnabled
		/// and currentOperationValue.
		/// </summary>
		internal enum sspIdInfoItemType {
			localOperationEnabled,
			remoteOperationEnabled,
			remoteOperationValue,
			currentOperationValue
		}

		private struct TSspIdInfoItem {
			internal IManualLevelControl manualLevelControl { get; set; }
			internal sspIdInfoItemType sspIdInfoItemType { get; set; }
		}

		#endregion

		#region private member

		/// <summary>
		/// Maps each registered id to its control and role; an id can belong to only one control
		/// and one role.
		/// </summary>
		private Dictionary<string, TSspIdInfoItem> m_sspIdInfoItemDic = new Dictionary<string, TSspIdInfoItem>();
		/// <summary>
		/// Ids polled in turn, two per registered control, in registration order.
		/// </summary>
		private List<string> m_cyclicReadingItemsList = new List<string>();

		#endregion

		#region constructors

		/// <summary>
		/// The adapter must not be null because it is used at once. Handlers are attached here, so
		/// results are routed from construction on.
		/// </summary>
		public CAlmostEasyCommunicationAdapter(IEasyCommunicationAdapter a_easyCommunicationAdapter) {
			m_easyCommunicationAdapter = a_easyCommunicationAdapter;
			m_easyCommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_easyCommunicationAdapter_readAsyncResultEvent);
			m_easyCommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_easyCommunicationAdapter_writeAsyncResultEvent);
			m_easyCommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_easyCommunicationAdapter_errorResultEvent);
		}

		#endregion

		#region internal members

		#region internal methods

		/// <summary>
		/// Synchronous read outside the cyclic chain; int.Parse throws FormatException if the
		/// returned text is not an integer.
		/// </summary>
		internal int readItemAsInt(string a_strItemId) {
			return int.Parse(m_easyCommunicationAdapter.readSyncWithMessageQueue(a_strItemId));
		}

		/// <summary>
		/// method to add a continuable manual level control
		/// </summary>
		internal void registerManualLevelControl(IManualLevelControl a_manualLevelControl, string a_strLocalOperationEnabledSspId, string a_strRemoteOperationEnabledSspId, string a_strRemoteOperationValueSspId, string a_strCurrentOperationValueSspId) {
			// Dictionary.Add throws on a duplicate key, so all four ids must be distinct and not
			// registered before. A throw partway leaves the earlier entries in place.
			m_sspIdInfoItemDic.Add(a_strLocalOperationEnabledSspId, new TSspIdInfoItem { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.localOperationEnabled });
			m_sspIdInfoItemDic.Add(a_strRemoteOperationEnabledSspId, new TSspIdInfoItem { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.remoteOperationEnabled });
			m_sspIdInfoItemDic.Add(a_strRemoteOperationValueSspId, new TSspIdInfoItem { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.remoteOperationValue });
			m_sspIdInfoItemDic.Add(a_strCurrentOperationValueSspId, new TSspIdInfoItem { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.currentOperationValue });
			m_cyclicReadingItemsList.Add(a_strLocalOperationEnabledSspId);
			m_cyclicReadingItemsList.Add(a_strCurrentOperationValueSspId);
		}

		/// <summary>
		/// At least one control must be registered first, since the list is indexed directly.
		/// Calling it again while a read is outstanding starts a second chain.
		/// </summary>
		internal void startCyclicReading() {
			m_easyCommunicationAdapter.readAsync(m_cyclicReadingItemsList[m_nCyclicReadingItemIndex]);
		}

		#endregion

		#endregion

		#region event handler

		private void m_easyCommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs) {
			// A failed read still has to continue the polling chain with the next item.
			if (m_cyclicReadingItemsList.Count == 0) {
				return;
			}
			// Round-robin step: with two controls the list is [L1, C1, L2, C2], so index 3 goes to
			// 0 and index 1 goes to 2.
			m_nCyclicReadingItemIndex = m_nCyclicReadingItemIndex == m_cyclicReadingItemsList.Count - 1 ? 0 : m_nCyclicReadingItemIndex + 1;
			m_easyCommunicationAdapter.readAsync(m_cyclicReadingItemsList[m_nCyclicReadingItemIndex]);
		}

		private void m_easyCommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs) {
		}

		private void m_easyCommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs) {
			// A result for an id not in the dictionary returns here without advancing the index or
			// issuing another read.
			if (!m_sspIdInfoItemDic.ContainsKey(a_ReadEventArgs.item)) {
				return;
			}
			TSspIdInfoItem sspIdInfoItem = m_sspIdInfoItemDic[a_ReadEventArgs.item];
			switch (sspIdInfoItem.sspIdInfoItemType) {
			case sspIdInfoItemType.localOperationEnabled:
				// Only the exact text "1" means enabled; "0", an empty string or any other text
				// gives false.
				sspIdInfoItem.manualLevelControl.isLocalOperationEnabled = a_ReadEventArgs.Value == "1" ? true : false;
				break;
			case sspIdInfoItemType.currentOperationValue:
				sspIdInfoItem.manualLevelControl.currentOperationValue = a_ReadEventArgs.Value;
				break;
			default:
				break;
			}
			m_nCyclicReadingItemIndex = m_nCyclicReadingItemIndex == m_cyclicReadingItemsList.Count - 1 ? 0 : m_nCyclicReadingItemIndex + 1;
			m_easyCommunicationAdapter.readAsync(m_cyclicReadingItemsList[m_nCyclicReadingItemIndex]);
		}

		#endregion
	}

	#endregion
}
