using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using CoreObjects = IXRIRIO.CoreObjects;
using Common = IXRIRIO.Common;
using PureBaseTools = IXRIRIO.PureBaseTools;
using TV4Interfaces = IXRIRIO.TV4Interfaces;
using BaseInterfacesAndTypes = IXRIRIO.BaseInterfacesAndTypes;
using TroFileManager = IXRIRIO.TroFileManager;
using TurboDataSet = IXRIRIO.TurboDataSet;
using CommunicationUtils = IXRIRIO.CommunicationUtils;

namespace IXRIRIO.StandardTrovisCommonSIF
{

	/// <summary>
	/// Basisklasse des Datenkerns.
	/// </summary>
	public abstract class CBaseSIFDataCore
		: Common.CNotifyPropertyChangedObject, TV4Interfaces.IfSIF4DataCore, IDisposable
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		protected CBaseSIFDataCore()
		{
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.applicationInfo"/>
		public CoreObjects.IApplicationInfo applicationInfo { get; private set; }

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.applicationRemoteControl"/>
		public TV4Interfaces.IApplicationControlManagerBase applicationRemoteControl { get; private set; }
		protected BaseInterfacesAndTypes.IClientConnection clientConnection { get; private set; }

		public Common.EClientServerContexts clientServerContext { get; private set; }

		/// <summary>
		/// Wird die Kommunikation vom Anwender abgebrochen?
		/// Die Aktion muss mit createGUIRequestedEvent signalisiert werden.
		/// </summary>
		/// <returns>true = die Kommunikation ist vom Anwender abgebrochen worden, false kommunikation kann fortgesetzt werden.</returns>
		public bool isCommunicationAborted
		{
			get
			{
				// Once true, the value latches and the delegate is not asked again until read,
				// write or setOperatingMode clears the flag.
				if (!m_bIsCommunicationAborted)
				{
					// The delegate is looked up lazily and cached. applicationInfo must already be
					// set by create. A value of another type throws InvalidCastException. If there
					// is no delegate, the result is false and the lookup is repeated on the next
					// call.
					if (m_isCommunicationAbortedDelegate == null)
					{
						// Liegt ein Delegate von der GUI Seite zum Prüfen des Abbruchstatus vor?
						m_isCommunicationAbortedDelegate = (Func<bool>)applicationInfo.getAdditionalValue("IsCommunicationAbortedDelegate");
						if (m_isCommunicationAbortedDelegate == null)
						{
							return false;
						}
					}
					m_bIsCommunicationAborted = m_isCommunicationAbortedDelegate();
				}
				return m_bIsCommunicationAborted;
			}
		}

		private bool m_bIsCommunicationAborted;
		private Func<bool> m_isCommunicationAbortedDelegate;

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.isModified"/>
		/// <seealso cref="CBaseSIFDataCore.isModified" />
		[CategoryAttribute("EEPROM")]
		public virtual bool isModified
		{
			get { return m_isModified; }
			protected set
			{
				// Default-Setter benutzen.
				this.setProperty(ref m_isModified, value, "isModified");
			}
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.isOnlineModeActive"/>
		public bool isOnlineModeActive
		{
			get
			{
				return m_isOnlineModeActive;
			}
			private set
			{
				// Default-Setter benutzen.
				this.setProperty(ref m_isOnlineModeActive, value, "isOnlineModeActive");
			}
		}

		public TV4Interfaces.IfSIF4GUI SIFGui { get; set; }
		/// <summary>
		/// IInvokeObject.
		/// </summary>
		public virtual PureBaseTools.IInvokeObject invokeObject
		{
			get
			{
				// The GUI's invoke object wins when present. Otherwise applicationRemoteControl is
				// used, which is set only by create.
				if ((SIFGui != null) && 
					(SIFGui.invokeObject != null))
				{
					return SIFGui.invokeObject;
				}
				return applicationRemoteControl.invokeObject;
			}
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.createGUIRequestedEvent"/>
		public TV4Interfaces.createGUIRequestedDelegate createGUIRequestedEvent { get; set; }

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.checkModified()"/>
		public bool checkModified()
		{
			return isModified;
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.clearModified()"/>
		public void clearModified()
		{
			this.isModified = false;
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.create"/>
		public virtual void create(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo)
		{
			applicationInfo = a_applicationInfo;
			// Explicit reference cast: a value of another type throws InvalidCastException, while
			// a missing value leaves the property null.
			applicationRemoteControl = (TV4Interfaces.IApplicationControlManagerBase)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			// Unboxing to the enum throws if the value is missing or of another type, so this key
			// must be present.
			clientServerContext = (Common.EClientServerContexts)a_applicationInfo.getAdditionalValue("ClientServerContext");
			// The properties are assigned first so onCreateDataCore can already use them.
			this.onCreateDataCore(a_params, a_applicationInfo);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.Dispose"/>
		public virtual void Dispose()
		{
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.exportInterfaces"/>
		public virtual IEnumerable<Type> exportInterfaces
		{
			get { return new Type[] { }; }
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.getExportInterface<T>()"/>
		public virtual T getExportInterface<T>() where T : class
		{
			// The base exports no interfaces (see exportInterfaces), so every request throws.
			throw new NotSupportedException();
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.exportToDataSet(TurboDataSet.CTurboDataSet)"/>
		public abstract void exportToDataSet(TurboDataSet.CTurboDataSet a_dataSet);

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.getReadItemCount()"/>
		public abstract int getReadItemCount();

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.getWriteItemCount()"/>
		public abstract int getWriteItemCount();

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.read(IList<CoreObjects.ITreeItem>, CoreObjects.IApplicationInfo, TV4Interfaces.progressDelegate)"/>
		public BaseInterfacesAndTypes.TParameterErrorInfo read(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate)
		{
			// Clears a cancel latched by an earlier run, so it cannot stop this one before the
			// delegate is asked again.
			m_bIsCommunicationAborted = false;
			return this.onRead(a_params, a_applicationInfo, a_ProgressDelegate);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.readFromStream(Stream)"/>
		public virtual void readFromStream(Stream a_stream)
		{
			// Stream.Length throws on streams that cannot seek. An empty stream is ignored and
			// leaves the current data unchanged.
			if (a_stream.Length < 1)
			{
				return;
			}
			TroFileManager.CTroFile l_file = new TroFileManager.CTroFile();
			l_file.readTrovisView3Stream(a_stream);
			this.readFromFile(l_file);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.readFromFile()"/>
		public abstract void readFromFile(TroFileManager.CTroFile a_file);

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.reinitialize()"/>
		public abstract void reinitialize();

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.requiresParentDirectoryDataForReading"/>
		public virtual bool requiresParentDirectoryDataForReading
		{
			get { return true; }
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.setCommunication(BaseInterfacesAndTypes.IClientConnection)"/>
		public void setCommunication(BaseInterfacesAndTypes.IClientConnection a_Sdc)
		{
			// The connection can only be swapped while offline, so switch with
			// setOperatingMode(false) first.
			if (this.isOnlineModeActive)
			{
				throw new InvalidOperationException("Kommunikation darf nicht im Onlinemodus geändert werden.");
			}
			// Stored before the hook, so overrides already see the new connection through
			// clientConnection.
			this.clientConnection = a_Sdc;
			this.onSetCommunication(a_Sdc);
		}

		/// <summary>
		/// Setzen der gewünschten Sprache (gemäß DIN ISO 639-2/T)
		/// </summary>
		/// <param name="a_language"></param>
		public void setLanguage(string a_language)
		{
			// a_language immer einheitlich vergleichen
			if (!a_language.Equals(this.language, StringComparison.InvariantCultureIgnoreCase))
			{
				// Reached only for a real change. A difference in case alone is ignored and keeps
				// the stored spelling, and a null a_language throws on Equals. The hook runs
				// before LanguageChanged, and both run after language is updated.
				language = a_language;
				onLanguageChanged(language);
				if ( LanguageChanged != null)
				    LanguageChanged(this, EventArgs.Empty);
			}
		}
		public event EventHandler LanguageChanged;

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.WM_UpdateEvent"/>
		public TV4Interfaces.WM_UpdateDelegate WM_UpdateEvent { get; set; }

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.setOperatingMode(bool)"/>
		public void setOperatingMode(bool a_isOnlineActive)
		{
			// Reset the cancel latch, then store the mode, so verifyOnlineMode already sees the
			// new value.
			m_bIsCommunicationAborted = false;
			this.isOnlineModeActive = a_isOnlineActive;
			this.verifyOnlineMode();
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.updateFromSIF(IList<CoreObjects.ITreeItem>, CoreObjects.IApplicationInfo)"/>
		/// <seealso cref="CBaseSIFDataCore.UpdateFromSIFExecuted" />
		public void updateFromSIF(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo)
		{

			// The event fires only after the hook returns; an exception from onUpdateFromSIF skips
			// it.
			this.onUpdateFromSIF(a_params, a_applicationInfo);

			if (this.UpdateFromSIFExecuted != null)
				this.UpdateFromSIFExecuted(this, EventArgs.Empty);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.updateToSIF(IList<CoreObjects.ITreeItem>, CoreObjects.IApplicationInfo)"/>
		/// <seealso cref="CBaseSIFDataCore.UpdateToSIFExecuted" />
		public void updateToSIF(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo)
		{
			// As in updateFromSIF, UpdateToSIFExecuted is raised only if onUpdateToSIF returns
			// normally.
			this.onUpdateToSIF(a_params, a_applicationInfo);

			if (this.UpdateToSIFExecuted != null)
				this.UpdateToSIFExecuted(this, EventArgs.Empty);
		}
		/// <seealso cref="UpdateFromSIFExecuted" />
		public event EventHandler UpdateFromSIFExecuted;
		/// <seealso cref="UpdateToSIFExecuted" />
		public event EventHandler UpdateToSIFExecuted;

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.write"/>
		public BaseInterfacesAndTypes.TParameterErrorInfo write(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate)
		{
			m_bIsCommunicationAborted = false;
			return this.onWrite(a_params, a_applicationInfo, a_ProgressDelegate);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.writeToStream(Stream)"/>
		public virtual void writeToStream(Stream a_stream)
		{
			TroFileManager.CTroFile l_file = new TroFileManager.CTroFile();
			this.writeToFile(l_file);
			l_file.writeToStream(a_stream);
		}

		/// <seealso cref="TV4Interfaces.IfSIF4DataCore.writeToFile(TroFileManager.CTroFile)"/>
		public abstract void writeToFile(TroFileManager.CTroFile a_file);

		/// <summary>
		/// Prüft den Onlinemodus nach dessen Änderung.
		/// </summary>
		public abstract void verifyOnlineMode();

		/// <summary>
		/// Wird beim Erzeugen des Datenkerns aufgerufen.
		/// </summary>
		/// <param name="a_params">Parameter.</param>
		/// <param name="a_applicationInfo">Anwendungsinformationen.</param>
		protected abstract void onCreateDataCore(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo);

		/// <summary>
		/// Wird nach dem Ändern der Sprache aufgerufen.
		/// </summary>
		/// <param name="a_language">Neue Sprache.</param>
		protected abstract void onLanguageChanged(string a_language);

		/// <summary>
		/// Liest die Daten vom Gerät.
		/// </summary>
		/// <param name="a_params">Parameter.</param>
		/// <param name="a_applicationInfo">Anwendungsinformationen.</param>
		/// <param name="a_ProgressDelegate">Fortschrittsanzeige.</param>
		/// <returns>Fehlerinformation.</returns>
		protected abstract BaseInterfacesAndTypes.TParameterErrorInfo onRead(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate);

		/// <summary>
		/// Übernimmt die Daten aus dem SIF.
		/// </summary>
		/// <param name="a_params">Parameter.</param>
		/// <param name="a_applicationInfo">Anwendungsinformationen.</param>
		protected abstract void onUpdateFromSIF(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo);

		/// <summary>
		/// Überträgt die Daten ins SIF.
		/// </summary>
		/// <param name="a_params">Parameter.</param>
		/// <param name="a_applicationInfo">Anwendungsinformationen.</param>
		protected abstract void onUpdateToSIF(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo);

		/// <summary>
		/// Schreibt die Daten ins Gerät.
		/// </summary>
		/// <param name="a_params">Parameter.</param>
		/// <param name="a_applicationInfo">Anwendungsinformationen.</param>
		/// <param name="a_ProgressDelegate">Fortschrittsanzeige.</param>
		/// <returns>Fehlerinformation.</returns>
		protected abstract BaseInterfacesAndTypes.TParameterErrorInfo onWrite(IList<CoreObjects.ITreeItem> a_params, CoreObjects.IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate);

		/// <summary>
		/// Abfragung der Fehlerhaften Rw Parameter und wenn vorhanden Fehlerinformation zurückgeben.
		/// </summary>
		/// <param name="a_rwParameters"></param>
		/// <returns></returns>
		protected BaseInterfacesAndTypes.TParameterErrorInfo
			getParametersErrorInfo(IEnumerable<BaseInterfacesAndTypes.CReadWriteParameter> a_rwParameters)
		{
			// Only the first parameter with an error is reported and later errors are dropped. An
			// empty sequence gives NO_ERROR.
			BaseInterfacesAndTypes.CReadWriteParameter errorParameter =
				a_rwParameters.FirstOrDefault<BaseInterfacesAndTypes.CReadWriteParameter>(
				// prüfe die einzelnen Parameter, ob sie einen Fehler haben
				p => p.error.hasError);

			if (errorParameter == null)
			{
				return BaseInterfacesAndTypes.TParameterErrorInfo.NO_ERROR;
			}

			return errorParameter.error;
		}

		/// <summary>
		/// Ist für das Setzen eines Protokolladapters verantwortlich
		/// </summary>
		/// <param name="a_clientConnection">Protokolladapter</param>
		protected virtual void onSetCommunication(BaseInterfacesAndTypes.IClientConnection a_clientConnection)
		{
		}

		/// <summary>
		/// Lesen eines Items und blockieren des Threads bis der Wert angekommen ist
		/// </summary>
		/// <param name="a_strID">ID des Parameters</param>
		protected BaseInterfacesAndTypes.CReadWriteParameter readItem(string a_strID)
		{

			// A fresh group per call, so clearGroup removes only this request.
			string strGroupId = System.Guid.NewGuid().ToString();
			BaseInterfacesAndTypes.CNotifyReadWriteParameter param =
				new BaseInterfacesAndTypes.CNotifyReadWriteParameter()
				{
					id = a_strID
				};

			// The handler is attached before the request is sent. An AutoResetEvent keeps a signal
			// raised before WaitOne, so a fast answer is not lost.
			AutoResetEvent waitEvent = new AutoResetEvent(false);
			param.parameterProcessedEvent += new EventHandler(delegate(object s, EventArgs e) { waitEvent.Set(); });
			// Parameter an die Kommunikationsschnittstelle geben
			this.clientConnection.readGroupAsync(strGroupId, new BaseInterfacesAndTypes.CReadWriteParameter[] { param });

			// Warten bis Callback aufgerufen wurde
			while (!waitEvent.WaitOne(1000))
			{
				// Cancel is checked only after each 1000 ms wait times out, so it takes effect up
				// to a second late. With neither an answer nor a cancel, the loop keeps waiting.
				// On cancel the group is cleared and the returned parameter carries
				// CANCELED_BY_USER in error.
				if (isCommunicationAborted)
				{
					this.clientConnection.clearGroup(strGroupId);
					param.error = new BaseInterfacesAndTypes.TParameterErrorInfo() { errorEnum = BaseInterfacesAndTypes.RWParameterErrorEnum.CANCELED_BY_USER };
					return param;
				}
			}
			// Gruppe aufräumen ins SIF aufräumen
			this.clientConnection.clearGroup(strGroupId);

			return param;
		}

		/// <summary>
		/// Schreiben eines Items im aktuellen Thread.
		/// </summary>
		/// <param name="a_strID">ID des Parameters.</param>
		/// <param name="a_strData">Data, die in den Parameter geschrieben werden sollen.</param>
		protected BaseInterfacesAndTypes.TParameterErrorInfo writeItem(string a_strID, string a_strData)
		{
			string strGroupId = System.Guid.NewGuid().ToString();
			BaseInterfacesAndTypes.CNotifyReadWriteParameter param =
				new BaseInterfacesAndTypes.CNotifyReadWriteParameter()
				{
					id = a_strID,
					data = a_strData
				};

			// Same wait scheme as readItem: the handler is attached before the write request goes
			// out.
			AutoResetEvent waitEvent = new AutoResetEvent(false);
			param.parameterProcessedEvent += new EventHandler(delegate(object s, EventArgs e) { waitEvent.Set(); });

			// Parameter an die Kommunikationsschnittstelle geben
			this.clientConnection.writeGroupAsync(strGroupId, new BaseInterfacesAndTypes.CReadWriteParameter[] { param });

			// Warten bis Callback aufgerufen wurde
			while (!waitEvent.WaitOne(1000))
			{
				// On cancel the group is cleared and CANCELED_BY_USER is returned in place of
				// param.error.
				if (isCommunicationAborted)
				{
					this.clientConnection.clearGroup(strGroupId);
					return new BaseInterfacesAndTypes.TParameterErrorInfo() { errorEnum = BaseInterfacesAndTypes.RWParameterErrorEnum.CANCELED_BY_USER };
				}
			}
			// Gruppe aufräumen ins SIF aufräumen
			this.clientConnection.clearGroup(strGroupId);

			// Only the error info leaves this method; the parameter object itself is not returned.
			BaseInterfacesAndTypes.TParameterErrorInfo errorInfo = param.error;
			param = null;
			return errorInfo;
		}

		/// <summary>
		/// Flag ob SIF-Inhalt geändert wurde.
		/// </summary>
		private bool m_isModified;
		/// <summary>
		/// true wenn SIF im Onlinemodus ist.
		/// </summary>
		private bool m_isOnlineModeActive;
		/// <summary>
		/// The language property.
		/// </summary>
		/// <seealso cref="language"/>
		private String m_strLanguage = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;

		/// <summary>
		/// Writable only through setLanguage, which also runs the change hook and event. It starts
		/// as the three-letter ISO name of the current UI culture.
		/// </summary>
		public String language
		{
			private set
			{
				m_strLanguage = value;
			}
			get
			{
				return m_strLanguage;
			}
		}
	}
}
