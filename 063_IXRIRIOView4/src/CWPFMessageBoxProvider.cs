/*
 * Adapts the provider-level message box interface onto CMessageBox and CHandledExceptionDlg by
 * converting the provider enums for buttons, icons and default buttons into the dialog's enums,
 * and converting the dialog's result back. It also keeps an in-memory map from a "do not show
 * again" description to its per-language translations. The overload that takes such a description
 * records it and rewrites the whole map to an XML file under the user's application data folder.
 * loadAnswers must run first for getAnswerDescTranslation to see entries stored in earlier runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using System.Reflection;
using System.IO;

namespace IXRIRIO.View4
{
	public class CWPFMessageBoxProvider : IMessageBoxProvider
	{
		/// <summary>
		/// When not null, this is appended after an underscore to the answer file name, so
		/// instances with different values read and write separate files.
		/// </summary>
		public string saveAnswerFileNameExt { get; set; } = null;

		/// <summary>
		/// Keyed by the "do not show again" description; each value holds (language column name,
		/// translated text) pairs.
		/// </summary>
		private Dictionary<string, ICollection<KeyValuePair<string, string>>> m_AnswerTranslationDict = new Dictionary<string, ICollection<KeyValuePair<string, string>>>();

		private string getSaveAnswerFileName()
		{
			string targetDirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			targetDirPath = Path.Combine(targetDirPath, @"IXRIRIO AG\View4\MessageBox\");
			if (!Directory.Exists(targetDirPath))
			{
				Directory.CreateDirectory(targetDirPath);
			}
			string strFileName = Assembly.GetEntryAssembly().GetName().Name + "_" + Assembly.GetEntryAssembly().GetName().Version.ToString();
			if (this.saveAnswerFileNameExt != null)
			{
				strFileName = strFileName + "_" + this.saveAnswerFileNameExt;
			}
			strFileName += ".xml";

			targetDirPath = Path.Combine(targetDirPath, strFileName);

			return targetDirPath;
		}

		/// <summary>
		/// A missing file returns early without clearing, so entries already in memory stay.
		/// Otherwise the map is emptied and rebuilt from the file.
		/// </summary>
		public void loadAnswers()
		{
			if (!File.Exists(getSaveAnswerFileName()))
			{
				return;
			}
			this.m_AnswerTranslationDict.Clear();
			CTurboDataSet ds = new CTurboDataSet();
			ds.readXml(getSaveAnswerFileName());
			// Column 0 of the "dict" table holds the description, and every further column is
			// named after a language.
			CTurboDataTable dt = ds.getTable("dict");
			for (int iRow = 0; iRow < dt.rowCount; iRow++)
			{
				string strId = dt.getItem("ID", iRow);
				List<KeyValuePair<string, string>> dT = new List<KeyValuePair<string, string>>();
				// Starts at 1 to skip the ID column. Empty cells are skipped, so a row with no
				// translations is not added at all.
				for (int jCol = 1; jCol < dt.columnCount; jCol++)
				{
					string strValue = dt.getItem(jCol, iRow);
					if (!string.IsNullOrEmpty(strValue))
					{
						dT.Add(new KeyValuePair<string, string>(dt.getColumnName(jCol), strValue));
					}
				}
				if (dT.Count > 0)
				{
					// Dictionary.Add throws on a duplicate key, so two rows with the same ID make
					// loading fail.
					this.m_AnswerTranslationDict.Add(strId, dT.AsReadOnly());
				}
			}
		}

		/// <summary>
		/// Writes the entire map each time, overwriting the previous file rather than merging with
		/// it.
		/// </summary>
		private void saveAnswers()
		{
			CTurboDataSet ds = new CTurboDataSet();
			CTurboDataTable dt = new CTurboDataTable("dict");
			dt.addColumn("ID");
			foreach (string strId in this.m_AnswerTranslationDict.Keys)
			{
				// The row count is read before addRow, so it is the index of the row about to be
				// added.
				int iNewRow = dt.getRowCount();
				dt.addRow();
				dt.setItem(0, iNewRow, strId);
				foreach (KeyValuePair<string, string> entry in this.m_AnswerTranslationDict[strId])
				{
					// A language column is created the first time any entry uses it, so the column
					// set is the union of all languages in the map.
					if (!dt.containsColumn(entry.Key))
					{
						dt.addColumn(entry.Key);
					}
					dt.setItem(entry.Key, iNewRow, entry.Value);
				}
			}
			ds.addTable(dt);
			ds.saveXml(getSaveAnswerFileName());
		}

		/// <summary>
		/// These two overloads return OK no matter how the dialog was closed.
		/// </summary>
		public ProviderMessageBoxResultEx Show(string a_strText)
		{
			CMessageBox.Show(a_strText);
			return ProviderMessageBoxResultEx.OK;
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
		{
			CMessageBox.Show(a_strText, a_strCaption);
			return ProviderMessageBoxResultEx.OK;
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
		{
			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strCaption, convertMessageBoxButtons(a_buttons));
			return convertResult(result);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
		{
			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strCaption, convertMessageBoxButtons(a_buttons), convertMessageBoxIcon(a_icon));
			return convertResult(result);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strCaption, convertMessageBoxButtons(a_buttons), convertMessageBoxIcon(a_icon), convertMessageBoxDefaultButton(a_defaultButton));
			return convertResult(result);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strDescText, a_strCaption, convertMessageBoxButtons(a_buttons), convertMessageBoxIcon(a_icon), convertMessageBoxDefaultButton(a_defaultButton));
			return convertResult(result);
		}

		public void Show(Exception a_exception)
		{
			CHandledExceptionDlg.show(a_exception);
		}

		public void Show(string a_strError, Exception a_exception)
		{
			CMessageBox.Show(a_strError, a_exception);
		}

		/// <summary>
		/// Each call with a description replaces any earlier translations for it and saves the file
		/// before the dialog is shown.
		/// </summary>
		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
		{
			if (!string.IsNullOrEmpty(a_strNotShowAgainDesc))
			{
				this.m_AnswerTranslationDict[a_strNotShowAgainDesc] = a_translatedDesc;
				saveAnswers();
			}

			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strDescText, a_strCaption,
								a_strButtonText, convertMessageBoxIcon(a_icon), convertMessageBoxDefaultButton(a_defaultButton), a_strNotShowAgainDesc);
			return convertResult(result);
		}

		/// <summary>
		/// Only the seven listed results are mapped; any other value throws instead of being given
		/// a default.
		/// </summary>
		private ProviderMessageBoxResultEx convertResult(MessageBoxResultEx a_result)
		{
			switch (a_result)
			{
				case MessageBoxResultEx.Abort:
					return ProviderMessageBoxResultEx.Abort;
				case MessageBoxResultEx.Cancel:
					return ProviderMessageBoxResultEx.Cancel;
				case MessageBoxResultEx.Ignore:
					return ProviderMessageBoxResultEx.Ignore;
				case MessageBoxResultEx.No:
					return ProviderMessageBoxResultEx.No;
				case MessageBoxResultEx.OK:
					return ProviderMessageBoxResultEx.OK;
				case MessageBoxResultEx.Retry:
					return ProviderMessageBoxResultEx.Retry;
				case MessageBoxResultEx.Yes:
					return ProviderMessageBoxResultEx.Yes;

			}
			throw new Exception("Unknown MessageBoxResultEx!");
		}

		/// <summary>
		/// Only these four button sets are mapped; any other provider value throws.
		/// </summary>
		private MessageBoxButtons convertMessageBoxButtons(ProviderMessageBoxButtons a_buttons)
		{
			switch (a_buttons)
			{
				case ProviderMessageBoxButtons.AbortRetryIgnore:
					return MessageBoxButtons.AbortRetryIgnore;
				case ProviderMessageBoxButtons.OK:
					return MessageBoxButtons.OK;
				case ProviderMessageBoxButtons.OKCancel:
					return MessageBoxButtons.OKCancel;
				case ProviderMessageBoxButtons.YesNo:
					return MessageBoxButtons.YesNo;
			}
			throw new Exception("Unknown ProviderMessageBoxButtons!");
		}

		/// <summary>
		/// Any icon value outside the five listed throws.
		/// </summary>
		private MessageBoxIcon convertMessageBoxIcon(ProviderMessageBoxIcon a_icon)
		{
			switch (a_icon)
			{
				case ProviderMessageBoxIcon.Asterisk:
					return MessageBoxIcon.Asterisk;
				case ProviderMessageBoxIcon.Exclamation:
					return MessageBoxIcon.Exclamation;
				case ProviderMessageBoxIcon.Information:
					return MessageBoxIcon.Information;
				case ProviderMessageBoxIcon.None:
					return MessageBoxIcon.None;
				case ProviderMessageBoxIcon.Question:
					return MessageBoxIcon.Question;
			}
			throw new Exception("Unknown ProviderMessageBoxIcon!");
		}

		/// <summary>
		/// Only the first three default buttons are supported; any other value throws.
		/// </summary>
		private MessageBoxDefaultButton convertMessageBoxDefaultButton(ProviderMessageBoxDefaultButton a_defaultButton)
		{
			switch (a_defaultButton)
			{
				case ProviderMessageBoxDefaultButton.Button1:
					return MessageBoxDefaultButton.Button1;
				case ProviderMessageBoxDefaultButton.Button2:
					return MessageBoxDefaultButton.Button2;
				case ProviderMessageBoxDefaultButton.Button3:
					return MessageBoxDefaultButton.Button3;
			}
			throw new Exception("Unknown ProviderMessageBoxDefaultButton!");
		}

		/// <summary>
		/// Returns null for an unknown description. Otherwise it starts from the description
		/// itself, takes the "eng" text when one is seen, and stops at an exact language match.
		/// With [("eng","Don't ask"),("deu","Nicht fragen")], "deu" gives "Nicht fragen", "fra"
		/// gives "Don't ask", and a list with neither gives the description.
		/// </summary>
		public string getAnswerDescTranslation(string a_strAnswerDesc, string a_strLanguage)
		{
			string strResult = null;

			if (m_AnswerTranslationDict.ContainsKey(a_strAnswerDesc))
			{
				strResult = a_strAnswerDesc;
				foreach (KeyValuePair<string, string> answer in m_AnswerTranslationDict[a_strAnswerDesc])
				{
					if (answer.Key.Equals(a_strLanguage))
					{
						strResult = answer.Value;
						break;
					}
					else if (answer.Key.Equals("eng"))
					{
						strResult = answer.Value;
					}
				}
			}
			return strResult;
		}

		/// <summary>
		/// The cast throws if the shared resource manager is not a CBaseLanguageResourceManager.
		/// </summary>
		public void setLanguage(string a_strLanguage)
		{
			((CBaseLanguageResourceManager)CWPFCommonLanguages.rm).setLanguage(a_strLanguage);
		}
	}
}
