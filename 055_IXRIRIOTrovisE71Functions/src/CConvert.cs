/*
 * Turns a raw device value into display text and an icon index. The value comes as ten hex
 * characters: a four-byte float followed by one source byte. The float is scaled and formatted. It
 * is then replaced by a label if it matches an entry in a value-label table. An optional source
 * table that follows can pick a different icon. All inputs come as one flat list whose layout is
 * given by the counts stored in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions {
	public class CConvert {
		public static TConvertInResult ConvertIntelBA5ToValueIconToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
			// 0: Wert (hex)
			// 1: Icon-Index
			// 2: Format-String
			// 3: double-Wert
			// 4: Anzahl Datenpaare

			// 5: double Wert 1 (abzugleichendes Float)
			// 6: String-Wert 1
			// 7: double Wert 2 (abzugleichendes Float)
			// 8: String-Wert 2
	
			string strValueHex = a_data[0].Value; 
			int 	 nIcon				 = a_data[1].iconIndex;
			string strFormat		 = a_data[2].Value;
			double dbValue			 = a_data[3].doubleValue;
			int 	 nNumber			 = a_data[4].intValue;

			// Needs index 4 plus nNumber value/label pairs; for example, nNumber 2 requires at
			// least nine items.
			if (a_data.Count < 5 + 2 * nNumber) {
				throw new ArgumentException("Nicht genug Parameter!");
			}

			// Values of any other length are returned unformatted, with the original icon.
			if (strValueHex.Length == 10) {
				byte[] arrValue = new byte[4];
				arrValue[0] = System.Convert.ToByte(strValueHex.Substring(0, 2), 16);
				arrValue[1] = System.Convert.ToByte(strValueHex.Substring(2, 2), 16);			
				arrValue[2] = System.Convert.ToByte(strValueHex.Substring(4, 2), 16);
				arrValue[3] = System.Convert.ToByte(strValueHex.Substring(6, 2), 16);
				int nSource = System.Convert.ToByte(strValueHex.Substring(8, 2), 16);
				BinaryReader binReader = new BinaryReader(new MemoryStream(arrValue));
				// ReadSingle is little-endian, so the first hex pair is the lowest byte of the
				// float.
				float fValue = binReader.ReadSingle();
				binReader.Close();
				// The value is scaled by item 3 before formatting with the format string from item
				// 2.
				strValueHex = string.Format(new CAnsiCFormatProvider(), "{0:" + strFormat + "}", dbValue * fValue);

				for (int i = 0; i < nNumber; i++) {
					double dbFloat = a_data[5 + i * 2].doubleValue;
					string strText = a_data[6 + i * 2].Value;
					// Each match overwrites the text, so when several entries match, the last one
					// wins.
					if (Math.Abs(fValue - dbFloat) < 0.0000001) {
						strValueHex = strText;
					}
				}

				// With nNumber 2, the pairs occupy 5–8, so the source count sits at 9 and its
				// pairs start at 10.
				int nPos = 5 + nNumber * 2;
				// Without the source count there are no source icons; the icon stays unchanged.
				if (a_data.Count <= nPos) {
					return new TConvertInResult(strValueHex) { iconIndex = nIcon };
				}
				int nSourceNumber = a_data[nPos].intValue;
				nPos++;

				if (a_data.Count < 5 + 2 * nNumber + 1 + 2 * nSourceNumber) {
					throw new ArgumentException("Nicht genug Parameter!");
				}
				for (int i = 0; i < nSourceNumber; i++) {
					int nNumberFloat = a_data[nPos].intValue;
					nPos++;
					string strIcon = a_data[nPos].Value;
					nPos++;
					// The first entry whose number equals the source byte and whose icon text is
					// not blank wins. int.Parse throws if that text is not an integer.
					if (nSource == nNumberFloat && strIcon.Trim() != "") {
						nIcon = int.Parse(strIcon);
						break;
					}
				}
			}

			return new TConvertInResult(strValueHex) { iconIndex = nIcon };
		}
	}
}
