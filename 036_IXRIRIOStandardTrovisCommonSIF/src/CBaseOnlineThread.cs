using System;
using System.Collections.Generic;
using System.Linq;

using BaseInterfacesAndTypes = IXRIRIO.BaseInterfacesAndTypes;
using CommunicationUtils = IXRIRIO.CommunicationUtils;
using PureBaseTools = IXRIRIO.PureBaseTools;


namespace IXRIRIO.StandardTrovisCommonSIF
{
	/// <summary>
	/// Mit Hilfe dieses Thread werden Online-Werte aktualsiert.
	/// Sowohl die einzulesende Parameterliste als auch das Aktualisieren der Werte müssen überschrieben werden. 
	/// </summary>
	public abstract class CBaseOnlineThread
		: PureBaseTools.CMyWorkerThread
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="a_protocolAdapter">ClientConnection des Protokolladapters.</param>
		/// <param name="a_parentSif">Referenz des parentSif. Muss IParentSifForOnlineThread unterstützen.</param>
		/// <param name="a_IInvokeObject"></param>
		public CBaseOnlineThread(BaseInterfacesAndTypes.IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, PureBaseTools.IInvokeObject a_IInvokeObject)
			: base(a_IInvokeObject)
		{
			m_parentSif = a_parentSif;
			m_protocolAdapter = a_protocolAdapter;
		}

		/// <summary>
		/// Thread-Main.
		/// </summary>
		/// <returns>Fehler.</returns>
		protected override int workerMain()
		{
			// One group id is used for the whole run, so each clearGroup removes exactly the group
			// that was registered before it.
			string l_groupId = System.Guid.NewGuid().ToString();

			//Test so lange warten bis SIF gestartet ist.
			while (m_parentSif.isSifStartupComplete == false)
			{
				//Pause einlegen, so das die CPU nicht am stück ausgelastet wird.
				sleep(100);
				// Terminating before startup completes returns before anything is registered, so
				// no group needs clearing.
				if (m_bTerminate == true)
				{
					return 0;
				}
			}

			IList<BaseInterfacesAndTypes.CReadWriteParameter> l_parameterList = new List<BaseInterfacesAndTypes.CReadWriteParameter>();

			// Starts true so the first pass always builds and registers the group, even when
			// isConfigChanged reports no change.
			bool l_bIsCyclicGroupFilled = true;

			//solange Thread noch läuft SIF-Parameter einlesen.
			while (m_bTerminate == false)
			{
				try
				{
					//SIF- Liste ist negative oder Gruppe zum Auslesen ist nicht vorhanden.
					if (isConfigChanged() == true || l_bIsCyclicGroupFilled == true)
					{
						//Falls Parameterliste vorhanden, muss sie gelöscht werden.
						if (l_parameterList.Count != 0)
						{
							//Erstparameterliste aus dem ClientConnection entfernen.
							m_protocolAdapter.clearGroup(l_groupId);
						}

						//Erstparameterliste aufbauen und im ClientConnection einfügen lassen.
						l_parameterList = createReadGroup();
						// An empty list registers nothing. Duplicates are dropped only from the
						// registered copy; the unfiltered list is the one checked and delivered
						// below.
						if (l_parameterList.Count != 0)
						{
							m_protocolAdapter.readGroupCyclicRegister(
								l_groupId,
								l_parameterList.Distinct().ToList());
						}
						//Alle Parameter sind jetzt im Quartett-Thread.
						l_bIsCyclicGroupFilled = false;
					}
					// The list is delivered only when every entry has a non-zero timeStamp and no
					// error, so one missing or failed value holds back the whole list. An empty
					// list passes this check on every cycle.
					bool l_bAllParamsReceived = true;
					foreach (BaseInterfacesAndTypes.CReadWriteParameter itParam in l_parameterList)
					{
						if (itParam.timeStamp != 0)
						{
							if (itParam.error.hasError == false)
							{
								continue;
							}
						}
						l_bAllParamsReceived = false;
						break;
					}
					if (l_bAllParamsReceived == true && isConfigChanged() == false)
					{
						m_parentSif.onlineParameterReaded(l_parameterList);
					}
				}
				catch (CommunicationUtils.CGetLastErrorException)
				{
					// Only CGetLastErrorException is retried after the pause; any other exception
					// ends workerMain. If it was thrown before registration, the flag is still set
					// and the next pass rebuilds the group.
					sleep(SLEEP_TIME);
					continue;
				}
				//noch Zeit zum Warten.
				sleep(SLEEP_TIME);
			}
			//Erstparameterliste aus dem ClientConnection entfernen.
			try
			{
				if (l_parameterList.Count != 0)
				{
					m_protocolAdapter.clearGroup(l_groupId);
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}

		/// <summary>
		/// Prüft, ob sich im SIF die Parameterliste geändert hat.
		/// <returns>true, wenn Parameterliste geändert wurde.</returns>
		/// </summary>
		protected abstract bool isConfigChanged();

		/// <summary>
		/// Erzeugt die Erstparameterliste.
		/// </summary>
		/// <returns>Eine ParameterListe.</returns>
		protected abstract IList<BaseInterfacesAndTypes.CReadWriteParameter>
			createReadGroup();

		/// <summary>
		/// Parent-SIF.
		/// </summary>
		protected IParentSifForOnlineThread m_parentSif;

		/// <summary>
		/// ProtokollAdapter.
		/// </summary>
		private BaseInterfacesAndTypes.IClientConnection m_protocolAdapter;

		// Const values.
		private const int SLEEP_TIME = 2000;
	}
}
