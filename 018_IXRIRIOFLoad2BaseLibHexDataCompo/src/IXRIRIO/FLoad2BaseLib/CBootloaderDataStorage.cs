using System;
using System.Collections.Generic;

using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.FLoad2BaseLib
{
	/// <summary>Data storing mechanism to exchange information between different parts of the program or different programs.</summary>
	public class CBootloaderDataStorage
	{
		/// <summary>
		/// All reads and writes of the dictionary and the guid go through this lock, so one storage
		/// can be shared between threads.
		/// </summary>
		private Object m_bootloaderDataLock = new Object();
		private Dictionary<String, object> m_bootloaderData;

		/// <summary>ID of current data set</summary>
		public Guid guid { get; private set; }

		/// <summary>Flag, if Bootloader has (generated) some data</summary>
		public Boolean isDataAvailable { get { return guid != System.Guid.Empty; } }

		/// <summary>Occurs when the generated data in this storage has changed</summary>
		public event EventHandler DataChanged;

		/// <summary>Overloaded method to add a new key/value pair</summary>
		[System.Diagnostics.DebuggerStepThrough]
		public Boolean addData(Guid a_guid, String a_strKey, object a_strValue) { return this.addData(a_guid, new Dictionary<String, object> { { a_strKey, a_strValue } }); }

		/// <summary>Adds new data in the internal database. An existing item will be overwritten.</summary>
		public Boolean addData(Guid a_guid, Dictionary<String, object> a_dataDic)
		{
			// The guid check and the writes happen under one lock, so a concurrent init or reset
			// cannot swap the data set between the check and the update.
			lock (this.m_bootloaderDataLock)
			{
				if (this.m_bootloaderData == null) 
					return false;

				// A caller may only write into the data set it got the guid for; after init or
				// reset a stale guid is refused and false is returned with no change.
				if (a_guid == System.Guid.Empty || a_guid != this.guid)
				{
					CTracer.traceWarning("CBootloaderDataStorage.addData", "Guid mismatch!");
					return false;
				}

				// Keys already present are overwritten and new keys are added, so passing the same
				// key again never throws here.
				foreach (KeyValuePair<String, object> itemKVP in a_dataDic)
				{
					if (this.m_bootloaderData.ContainsKey(itemKVP.Key))
					{
						this.m_bootloaderData[itemKVP.Key] = itemKVP.Value;
					} else
					{
						this.m_bootloaderData.Add(itemKVP.Key, itemKVP.Value);
					}
				}
			}

			// The event is raised outside the lock, so handlers that call back into this storage
			// cannot deadlock on it; it fires even for an empty input dictionary.
			this.onDataChanged();

			return true;
		}

		/// <summary>Gets data from internal database</summary>
		public Dictionary<String, object> getData(String[] a_strKeys)
		{
			lock (this.m_bootloaderDataLock)
			{
				// A null or empty key array yields null, not an empty dictionary, so callers must
				// handle both null and missing keys.
				if (a_strKeys == null || a_strKeys.Length < 1)
					return null;

				if (this.m_bootloaderData == null)
					return null;

				// Keys that are not stored are skipped silently; the result can hold fewer entries
				// than keys requested.
				Dictionary<String, object> dataDic = new Dictionary<String, object>(a_strKeys.Length);

				foreach (String strKey in a_strKeys)
				{
					if (this.m_bootloaderData.ContainsKey(strKey))
						dataDic.Add(strKey, this.m_bootloaderData[strKey]);
				}

				return dataDic;
			}
		}

		/// <summary>Overwrites existing data with a new data dictionary</summary>
		public void init(Dictionary<String, object> a_dataDic)
		{
			lock (this.m_bootloaderDataLock)
			{
				// The input is copied, so later changes to the caller's dictionary do not reach
				// the storage; a null input throws before the guid changes.
				this.m_bootloaderData = new Dictionary<String, object>(a_dataDic);
				// Every init starts a new data set with a fresh guid, which makes writes carrying
				// the previous guid fail.
				this.guid = Guid.NewGuid();
				CTracer.traceInfo("BootloaderDataChanged.init");
            }

			this.onDataChanged();
		}

		/// <summary>This method gets called (mostly internally) whenever something has changed inside this storage</summary>
		public void onDataChanged()
		{
			// The handler is invoked with a null sender and empty arguments, so listeners must
			// read the new state back from the storage.
			if (this.DataChanged != null)
			{
				CTracer.traceInfo("CBootloaderDataStorage.onDataChanged", "Items Count: " + (this.m_bootloaderData != null ? this.m_bootloaderData.Count.ToString() : "-/-"));
				this.DataChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>Overloaded method to remove a single key</summary>
		[System.Diagnostics.DebuggerStepThrough]
		public Boolean removeData(Guid a_guid, String a_strKey) { return this.removeData(a_guid, new String[] { a_strKey }); }

		/// <summary>Removes an item from the internal database</summary>
		public Boolean removeData(Guid a_guid, IList<String> a_strKeysList)
		{
			Boolean isChanged = false;
			lock (this.m_bootloaderDataLock)
			{
				if (this.m_bootloaderData == null) 
					return false;

				// Same guid rule as addData: only the holder of the current data set's guid may
				// remove keys.
				if (a_guid == System.Guid.Empty || a_guid != this.guid)
				{
					CTracer.traceWarning("CBootloaderDataStorage.removeData", "Guid mismatch!");
					return false;
				}

				foreach (String strKey in a_strKeysList)
				{
					if (this.m_bootloaderData.ContainsKey(strKey))
					{
						this.m_bootloaderData.Remove(strKey);
						isChanged = true;
					}
				}
			}

			// Unlike addData, the event is raised only when at least one key was really
			// removed; as in addData, it is raised outside the lock.
			if (isChanged)
				this.onDataChanged();

			// True means the guid was accepted, not that any key existed.
			return true;
		}

		/// <summary>Resets the data storage</summary>
		public void reset()
		{
			lock (this.m_bootloaderDataLock)
			{
				// After reset, isDataAvailable is false and every add, remove or get returns false
				// or null until init is called again.
				this.m_bootloaderData = null;
				this.guid = System.Guid.Empty;
				CTracer.traceInfo("CBootloaderDataStorage.reset");
            }

			this.onDataChanged();
		}
	}

	/// <summary>Helper class for protocol specific operations</summary>
	public static class CBootloaderProtocol
	{
		/// <summary>Bootloader protocol types</summary>
		[Flags]
		public enum Variants
		{
			Unknown = 0x00000000,
			Segger = 0x00000001,
			SSP = 0x00000002,
			/// <summary>
			/// The 5.x variants include the SSP bit, so isSSP is true for SSP, SSP_5_1 and SSP_5_2.
			/// </summary>
			SSP_5_1 = SSP | 0x00000004,
			SSP_5_2 = SSP | 0x00000008,
		}

		/// <summary>Gets the bootloader protocol type of a firmware file</summary>
		public static Variants getProtocolTypeOfFile(HexDataComponents.CBaseHexFile a_firmwareFile)
		{
			if (a_firmwareFile == null) throw new ArgumentNullException("The firmware file may not be null!");

			// Files without a protocol meta data item count as Segger, never as Unknown.
			if (a_firmwareFile.metaDataDic.ContainsKey("PROT_TYPE"))
				return ((HexDataComponents.MetaData.CProtocolTypeMetaDataItem)a_firmwareFile.metaDataDic["PROT_TYPE"]).value;
			else
				return Variants.Segger;
		}

		/// <summary>Check is supported protocol is SSP</summary>
		public static Boolean isSSP(Variants a_protocol) { return (a_protocol & Variants.SSP) == Variants.SSP; }
	}

	/// <summary>Class for storing a bunch of (SAMF90x) firmware files</summary>
	public class CFirmwareFileStorage : IDataStorage
	{
        /// <summary>Does the storage support multiple processor subsystems?</summary>
		public Boolean isMultiProcessorSupporting { get; }

        /// <summary>Name of the saml filename, if the storage is created from a saml file</summary>
		public String samlFileName { get; }

        /// <summary>Gets the bootloader protocol type</summary>
		public CBootloaderProtocol.Variants bootloaderProtocol { get; }

        /// <summary>Getter for the firmware files</summary>
		public HexDataComponents.CBaseHexFile[] firmwareFiles { get; }

        /// <summary>Getter for the firmware files (allways one in the list)</summary>
		public HexDataComponents.CBaseHexFile[] containerfirmwareFiles { get { return this.firmwareFiles; } }

        /// <summary>Name of the samf files in the firmware file set storage</summary>
		public String fileNameStorage { get { String strFileName = this.samlFileName; if (String.IsNullOrEmpty(strFileName) && this.firmwareFiles != null && this.firmwareFiles.Length > 0) { strFileName = this.firmwareFiles[0].fileName; } return strFileName; } }

		/// <summary>Accessor for the data of the firmware file storage</summary>
		public CFirmwareFileStorage Default { get { return this; } }

		/// <summary>Gets a new list storage object based on this storage </summary>
		public CListFirmwareFileStorage List { get { return new CListFirmwareFileStorage() { this }; } }

		/// <summary>Private constructor</summary>
		[System.Diagnostics.DebuggerStepThrough]
		private CFirmwareFileStorage(HexDataComponents.CBaseHexFile[] a_firmwareFiles) : this(a_firmwareFiles, null) { }

		/// <summary>Constructor</summary>
		/// <exception cref="System.ArgumentNullException">If firmware file is null</exception>
		/// <exception cref="System.ArgumentException">If a mismatch has been detected</exception>
		internal CFirmwareFileStorage(HexDataComponents.CBaseHexFile[] a_firmwareFiles, String a_strSamlFileName)
		{
			// A set needs at least one file; an empty array is reported as a null argument.
			if (a_firmwareFiles == null || a_firmwareFiles.Length < 1)
				throw new ArgumentNullException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MissingFirmwareFiles"));

			this.bootloaderProtocol = CBootloaderProtocol.Variants.Unknown;
			this.isMultiProcessorSupporting = false;
			
			Boolean? temp = null;

			// Every file must have the protocol of the first file and must agree with it on having
			// or lacking the FW_DESC_INDEX item, otherwise construction fails.
			foreach (HexDataComponents.CBaseHexFile file in a_firmwareFiles)
			{
				// Check protocol of current file
				if (this.bootloaderProtocol == CBootloaderProtocol.Variants.Unknown)
					this.bootloaderProtocol = CBootloaderProtocol.getProtocolTypeOfFile(file);
				else if (this.bootloaderProtocol != CBootloaderProtocol.getProtocolTypeOfFile(file))
					throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MismatchingBootloaderProtocols"));

				// Check multi processor support 
				if (!temp.HasValue)
					temp = file.metaDataDic.ContainsKey("FW_DESC_INDEX");
				else if (temp != file.metaDataDic.ContainsKey("FW_DESC_INDEX"))
					throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MismatchingMultiProcessorSupport"));
			}
			this.firmwareFiles = a_firmwareFiles;
			this.samlFileName = a_strSamlFileName;
			// temp is always set here, because the loop runs at least once.
			this.isMultiProcessorSupporting = temp.Value;
		}

		/// <summary>Static firmware file load function</summary>
		/// <param name="a_strFirmwareFileNames">Firmware file name array</param>
		/// <returns>New firmware file storage</returns>
		/// <exception cref="System.ArgumentNullException">if no firmware files are given</exception>
		/// <exception cref="System.IOException">if a file could not be opened</exception>
		/// <exception cref="System.Exception">if a file could not be loaded</exception>
		public static CFirmwareFileStorage loadFromFirmwareFiles(String[] a_strFirmwareFileNames)
		{
			IDataStorage objState = CFirmwareFileStorage.loadDataFirmwareFiles(a_strFirmwareFileNames);
			return objState.Default;
		}

		public static IDataStorage loadDataFirmwareFiles(String[] a_strFirmwareFileNames)
		{
			if (a_strFirmwareFileNames == null || a_strFirmwareFileNames.Length < 1)
				throw new ArgumentNullException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MissingFirmwareFiles"));

			// A single .saml or .samp file is opened as a library or pack; the extension match is
			// case sensitive, and any other single file is loaded as a plain firmware file.
			if (a_strFirmwareFileNames.Length == 1)
			{
				if (System.IO.Path.GetExtension(a_strFirmwareFileNames[0]) == ".saml")
				{
					return HexDataComponents.CIxririoHexLibraryFile.unsamlFirmwareFiles(a_strFirmwareFileNames[0]);
				}
				else if (System.IO.Path.GetExtension(a_strFirmwareFileNames[0]) == ".samp")
				{
					return HexDataComponents.CIxririoPackHexLibraryFile.unpackLibraryFirmwareFiles(a_strFirmwareFileNames[0]);
				}
			}

			SortedList<uint, HexDataComponents.CBaseHexFile> sortedList = new SortedList<uint, HexDataComponents.CBaseHexFile>();
			HexDataComponents.CBaseHexFile hexFile;

			foreach (String strFirmwareFileName in a_strFirmwareFileNames)
			{
				// The factory call is outside the try, so its exceptions reach the caller
				// unwrapped.
				hexFile = HexDataComponents.CHexFileFactory.createObject(strFirmwareFileName);

				try
				{
					using (System.IO.FileStream fs = new System.IO.FileStream(strFirmwareFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						hexFile.loadHexFile(fs);
					}
					// Files are ordered by start address; two files with the same start address
					// make Add throw, which is rethrown as a load failure.
					sortedList.Add(hexFile.range.startAddress, hexFile);
				}
				catch (Exception ex)
				{	// can occur by opening, reading, writing, etc.
					// The message keeps the inner exception's text and the original exception is
					// attached as the inner exception.
					throw new Exception(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("CouldNotLoadFirmwareFile") + " Details: " + ex.Message, ex);
				}
			}

			HexDataComponents.CBaseHexFile[] firmwareFilesArray = new HexDataComponents.CBaseHexFile[sortedList.Count];
			for (int i = 0; i < sortedList.Count; i++)
			{
				firmwareFilesArray[i] = sortedList.Values[i];
			}
			
			return new CFirmwareFileStorage(firmwareFilesArray);
		}
	}

	/// <summary>List of firmware file sets</summary>
	public class CListFirmwareFileStorage : List<CFirmwareFileStorage>, IDataStorage
	{
		/// <summary>The samp file state if was provided via a file collection.</summary>
        public String sampFileName { get; internal set; }

        /// <summary>Getter for the firmware files of the first firmware file set</summary>
		public HexDataComponents.CBaseHexFile[] firmwareFiles
		{
			get
			{
				List<HexDataComponents.CBaseHexFile> files = new List<HexDataComponents.CBaseHexFile>();
				// Only the first set is returned; an empty list gives an empty array, not null.
				if (this.Default != null)
					files.AddRange(this.Default.firmwareFiles);
				return files.ToArray();
			}
		}

        /// <summary>Getter for the firmware files of all contained firmware file sets</summary>
		public HexDataComponents.CBaseHexFile[] containerfirmwareFiles
		{
			get
			{
				List<HexDataComponents.CBaseHexFile> files = new List<HexDataComponents.CBaseHexFile>();
				foreach (CFirmwareFileStorage item in this)
				{
					files.AddRange(item.firmwareFiles);
				}
				return files.ToArray();
			}
		}

		/// <summary>Gets the bootloader protocol type</summary>
		public CBootloaderProtocol.Variants bootloaderProtocol { get { if (this.Default != null) return this.Default.bootloaderProtocol; else return CBootloaderProtocol.Variants.Unknown; } }

        /// <summary>Name of the samp filename, if the storage is created from a samp file</summary>
        public string fileNameStorage => this.sampFileName;

		/// <summary>Get the contained firmware file set</summary>
		public CFirmwareFileStorage Default { get { if (this.Count > 0) return this[0]; return null; } }

        /// <summary>Accessor for the data of multiple firmware file sets</summary>
		public CListFirmwareFileStorage List { get { return this; } }

		/// <summary>Constructor</summary>
		public CListFirmwareFileStorage(String a_strFileName = null) { this.sampFileName = a_strFileName; }
		
	}

	/// <summary>Class to hold resources of this library</summary>
	internal static class CFLoad2BaseLibResources
	{
		/// <summary>Main language resource</summary>
		internal static readonly IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager LANGUAGE_MANAGER = IXRIRIO.Common.Languages.LanguageManager.GetLanguageResourceManager("F-Load2BaseLibLanguages.xml");
	}
}
