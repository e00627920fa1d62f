/*
 * Editor callbacks that each take an index-addressed list of tree items, open a WPF dialog or hand
 * back an embedded editor, and write accepted values back into that same list. The curve editor
 * copies entries into a line user control with initEditLineUserControl and reads them back with
 * applyEditLineUserControlData. Point coordinates are scaled by conversion factors parsed from
 * entries 10 and 11: multiplied on load and divided on save. Modal paths return a result cast from
 * true when the dialog is confirmed and from false when it is cancelled. EditLineXY alone uses
 * instance state: one embedded dialog tied to the last data list it served.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfWPF;
using IXRIRIO.DiagramLogic;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TrovisCommonTools3;
using IXRIRIO.TrovisCommonTools3.EditLineDialog;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// Static editor entry points over a flat list of tree items whose meaning is fixed by index.
	/// The only instance state is the embedded curve editor, which is reused while its data list is edited.
	/// </summary>
	public class CEdit
	{
		private IXRIRIO.TrovisCommonTools3.EditLineDialog.CEditLineEmbeddedDialog m_editLineEmbeddedDialog;
		private IList<ITreeItem> m_editLineData;

		/// <summary>
		/// Writes the control back into the list and undoes initEditLineUserControl: file name to
		/// 0, graph name to 2, point count to 21 and x/y pairs from 22 on. A logarithmic x axis
		/// throws NotSupportedException before anything is written, so the list is left untouched.
		/// </summary>
		private static void applyEditLineUserControlData(CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data)
		{
			TGraphPresentationFlags presentationFlags= (TGraphPresentationFlags)CView.convertEnum(typeof(TGraphPresentationFlags), a_data[3].Value);
			if ((presentationFlags & TGraphPresentationFlags.xAxeLogarithmic) == TGraphPresentationFlags.xAxeLogarithmic)
				throw new NotSupportedException();
			a_data[0].Value									= a_editLineUserControl.filename;
			a_data[2].Value									= a_editLineUserControl.graph.graphName;

			double	horizontalConversionFactor,	verticalConversionFactor;
			String	temp;
			// Only the factors are needed here; the format part of each conversion entry lands in
			// a throwaway variable.
			IXRIRIO.StandardTrovisCommonTools3.CEdit.splitConversion(a_data[10].Value, out horizontalConversionFactor, out temp);
			IXRIRIO.StandardTrovisCommonTools3.CEdit.splitConversion(a_data[11].Value, out verticalConversionFactor, out temp);

			// The list must already hold 22 + 2 × count items, because the loop only assigns by
			// index; e.g. 3 points fill entries 22 to 27.
			a_data[21].intValue								= a_editLineUserControl.graphData.Count;
			int index										= 22;
			for (int i = 0; i < a_editLineUserControl.graphData.Count; ++i)
			{
				// Each coordinate is rounded through the graph's fixed format, parsed back
				// invariantly and then divided by the factor, which undoes the multiply on load;
				// e.g. x 250 with factor 100 is stored as 2.5.
				a_data[index].doubleValue					= Double.Parse(a_editLineUserControl.graph.xAxeCore.getFixedFormatNumber(a_editLineUserControl.graphData[i].x, a_editLineUserControl.graph.fixedXFormatString), System.Globalization.CultureInfo.InvariantCulture) / horizontalConversionFactor;
				index++;
				a_data[index].doubleValue					= Double.Parse(a_editLineUserControl.graph.yAxeCore.getFixedFormatNumber(a_editLineUserControl.graphData[i].y, a_editLineUserControl.graph.fixedYFormatString), System.Globalization.CultureInfo.InvariantCulture) / verticalConversionFactor;
				index++;	
			}

			// Axis bounds are written back only where the edit flags let the user change them;
			// each maximum is rebuilt as min plus range, the reverse of the split done on load.
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMinX) == EEditXYLineFlags.EditMinX)
				a_data[12].doubleValue						= a_editLineUserControl.xAxe.absoluteMin;
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMaxX) == EEditXYLineFlags.EditMaxX)
				a_data[13].doubleValue						= a_editLineUserControl.xAxe.absoluteMin + a_editLineUserControl.xAxe.absoluteRange;
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMinY) == EEditXYLineFlags.EditMinY)
				a_data[14].doubleValue						= a_editLineUserControl.yAxe.absoluteMin;
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMaxY) == EEditXYLineFlags.EditMaxY)
				a_data[15].doubleValue						= a_editLineUserControl.yAxe.absoluteMin + a_editLineUserControl.yAxe.absoluteRange; 
		}
		/// <summary>
		/// Loads the control from the list: flags from 1 and 3, names and units from 5/6 and 8/9,
		/// factor and format from 10/11, bounds from 12-15, point limits 16/17, steps 18/19, edit
		/// flags 20 and points from 21 on. It runs before the modal dialog opens and from the
		/// embedded dialog's Shown and Cancel handlers, so it rebuilds the points from scratch.
		/// </summary>
		private static void initEditLineUserControl(CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data)
		{
			a_editLineUserControl.filename					= a_data[0].Value;
			a_editLineUserControl.graph.graphName			= a_data[2].Value;

			TGraphViewFlags viewFlags						= (TGraphViewFlags)CView.convertEnum(typeof(TGraphViewFlags), a_data[1].Value) | TGraphViewFlags.allowResetView;//always
			a_editLineUserControl.showArrows				= ((viewFlags & TGraphViewFlags.ShowArrows)==TGraphViewFlags.ShowArrows);
			a_editLineUserControl.squareSize				= ((viewFlags & TGraphViewFlags.squareSize)==TGraphViewFlags.squareSize);
			
			TGraphPresentationFlags presentationFlags		= (TGraphPresentationFlags)CView.convertEnum(typeof(TGraphPresentationFlags), a_data[3].Value);
			a_editLineUserControl.showGridX					= ((presentationFlags & TGraphPresentationFlags.ShowGridX) == TGraphPresentationFlags.ShowGridX);
			a_editLineUserControl.showGridY					= ((presentationFlags & TGraphPresentationFlags.ShowGridY) == TGraphPresentationFlags.ShowGridY);

			a_editLineUserControl.increasing				= ((presentationFlags & TGraphPresentationFlags.increasing) == TGraphPresentationFlags.increasing);
			a_editLineUserControl.decreasing				= ((presentationFlags & TGraphPresentationFlags.decreasing) == TGraphPresentationFlags.decreasing);


			// This check comes after the flag-driven properties are set but before the axes and
			// points, so a logarithmic x axis leaves the control only partly loaded.
			if ((presentationFlags & TGraphPresentationFlags.xAxeLogarithmic) == TGraphPresentationFlags.xAxeLogarithmic)
				throw new NotSupportedException();

			a_editLineUserControl.xAxe.axeName				= a_data[5].Value;
			a_editLineUserControl.xAxe.axeUnit				= a_data[6].Value;

			a_editLineUserControl.yAxe.axeName				= a_data[8].Value;
			a_editLineUserControl.yAxe.axeUnit				= a_data[9].Value;

			double	horizontalConversionFactor,	verticalConversionFactor;
			String	fixedXFormat,				fixedYFormat;
			IXRIRIO.StandardTrovisCommonTools3.CEdit.splitConversion(a_data[10].Value, out horizontalConversionFactor, out fixedXFormat);
			IXRIRIO.StandardTrovisCommonTools3.CEdit.splitConversion(a_data[11].Value, out verticalConversionFactor, out fixedYFormat);

			// The format half of each conversion entry is passed through
			// CAnsiCFormatter.getNETFormatString and stored on the graph, and
			// applyEditLineUserControlData later rounds points through it.
			a_editLineUserControl.graph.fixedXFormatString	= CoreObjects.CAnsiCFormatter.getNETFormatString(fixedXFormat);
			a_editLineUserControl.graph.fixedYFormatString	= CoreObjects.CAnsiCFormatter.getNETFormatString(fixedYFormat);
			
			a_editLineUserControl.xAxe.absoluteMin			= a_data[12].doubleValue;
			// The list stores min and max, but the axis keeps min and range; e.g. min 10 and max
			// 60 give range 50.
			a_editLineUserControl.xAxe.absoluteRange		= a_data[13].doubleValue - a_editLineUserControl.xAxe.absoluteMin;

			a_editLineUserControl.yAxe.absoluteMin			= a_data[14].doubleValue;
			a_editLineUserControl.yAxe.absoluteRange		= a_data[15].doubleValue - a_editLineUserControl.yAxe.absoluteMin;
			
			// The visible window starts out covering the whole absolute range of both axes.
			a_editLineUserControl.xAxe.currentMin			= a_editLineUserControl.xAxe.absoluteMin;
			a_editLineUserControl.yAxe.currentMin			= a_editLineUserControl.yAxe.absoluteMin;
			a_editLineUserControl.xAxe.currentRange			= a_editLineUserControl.xAxe.absoluteRange;
			a_editLineUserControl.yAxe.currentRange			= a_editLineUserControl.yAxe.absoluteRange;

			a_editLineUserControl.minPoints					= a_data[16].intValue;
			a_editLineUserControl.maxPoints					= a_data[17].intValue;

			a_editLineUserControl.deltaX					= a_data[18].doubleValue;
			a_editLineUserControl.deltaY					= a_data[19].doubleValue;

			a_editLineUserControl.editFlags					= (EEditXYLineFlags)CView.convertEnum(typeof(EEditXYLineFlags), a_data[20].Value);
            
			a_editLineUserControl.graphData.Clear();
			Int32 actualEntries								= a_data[21].intValue;
			int index										= 22;
			for (int i = 0; i < actualEntries; ++i)
			{
				Boolean isXLocked							= false;
				// With both fix flags and 3 entries, points 0 and 2 are x-locked and point 1 stays
				// free; with a single entry, either flag locks that one point.
				if (((presentationFlags & TGraphPresentationFlags.fixFirstXAxeValue) == TGraphPresentationFlags.fixFirstXAxeValue) && (i == 0))
					isXLocked								= true;
				if (((presentationFlags & TGraphPresentationFlags.fixLastXAxeValue) == TGraphPresentationFlags.fixLastXAxeValue) && (i == actualEntries - 1))
					isXLocked								= true;
				// Stored values are multiplied by the conversion factor for display; e.g. 2.5 with
				// factor 100 becomes 250.
				a_editLineUserControl.graphData.Add(new CCharacteristicGraphPoint(a_data[index].doubleValue * horizontalConversionFactor, a_data[index + 1].doubleValue * verticalConversionFactor, a_editLineUserControl.graph) { isXLocked = isXLocked });
				index										+= 2;
			}
		}

		/// <summary>
		/// Reads a packed list: 0 is the current value, 1 a string for the dialog, 2 an entry
		/// count, then that many (int, string) pairs, then a count of unusable bits followed by the
		/// bits themselves. E.g. a count of 2 puts the pairs at 3-6, the unusable count at 7 and
		/// the bits from 8. Only entry 0 is written, and only on confirm.
		/// </summary>
		public static CSimpleEditActionResult EditBitField(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			// Inline requests return true without opening a dialog or touching the list.
			if (a_info.isInlineEditRequired)
				return (CSimpleEditActionResult)true;

			Int32 entryCount = a_data[2].intValue;
			CBitFieldEntry[] entries = new CBitFieldEntry[entryCount];
			int offset = 3;
			for (int i = 0; i < entryCount; ++i)
			{
				entries[i] = new CBitFieldEntry(a_data[offset].intValue, a_data[offset + 1].Value);
				offset += 2;
			}

			Int32 unusableBitsLen = a_data[offset].intValue;
			offset++;
			Int32[] unusableBits = new Int32[unusableBitsLen];
			for (int i = 0; i < unusableBitsLen; ++i)
			{
				unusableBits[i] =  a_data[offset].intValue;
				offset ++;
			}

			CBitFieldDialog dialog = new CBitFieldDialog(entries, unusableBits, a_data[0].intValue, a_data[1].Value);
			if (dialog.ShowDialog() != true)
				return (CSimpleEditActionResult)false;

			a_data[0].intValue = dialog.getValue();
			return (CSimpleEditActionResult)true;
		}
		
		private static void setValue(IBaseParameter a_udoParam, Double a_value)
		{
			if (a_udoParam.doubleValue != a_value)
				a_udoParam.setProcessed(a_value.ToString());
		}

		/// <summary>
		/// Instance method because the inline path caches its embedded dialog in fields, while the
		/// modal path builds a new CWPFEditLineDlg on each call. Entries 4 and 7 go unchanged to
		/// whichever dialog constructor is used.
		/// </summary>
		public CSimpleEditActionResult EditLineXY(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			if (a_info.isInlineEditRequired)
			{
				// The embedded dialog is built once per data list and kept while that list is
				// edited. Its handlers capture that a_data, so a different list gets a new dialog.
				if (m_editLineEmbeddedDialog == null || !ReferenceEquals(m_editLineData, a_data))
				{
					m_editLineData					= a_data;
					m_editLineEmbeddedDialog		= new CEditLineEmbeddedDialog(a_info, a_data[4].Value, a_data[7].Value, a_data);
					m_editLineEmbeddedDialog.title	= a_data[2].Value;
					// Shown reloads the control from the list each time the dialog appears, and
					// Cancel reloads it to drop unsaved edits; only OK writes into the list.
					m_editLineEmbeddedDialog.CancelButtonClicked+=	(a_sender, e) => { initEditLineUserControl(((CEditLineEmbeddedDialog)a_sender).editLineUserControl, a_data); };
					m_editLineEmbeddedDialog.OkButtonClicked	+=	(a_sender, e) => { applyEditLineUserControlData(((CEditLineEmbeddedDialog)a_sender).editLineUserControl, a_data); };
					m_editLineEmbeddedDialog.Shown				+=	(a_sender, e) => { initEditLineUserControl(((CEditLineEmbeddedDialog)a_sender).editLineUserControl, a_data); };
				}
				
				return new CSimpleEditActionResult() { editObject = m_editLineEmbeddedDialog };
			}
			// Sets the shared resource language to a_info.language before the dialog is created.
			CStaticLanguage.rm.setLanguage(a_info.language);

			CWPFEditLineDlg dialog					= new CWPFEditLineDlg(a_info, a_data[4].Value, a_data[7].Value);
			// Owner is set only when a WPF application object exists.
			if (Application.Current != null)
				dialog.Owner						= Application.Current.MainWindow;
			dialog.Title							= a_data[2].Value;
			
			initEditLineUserControl(dialog.editLineUserControl, a_data);

			
			try
			{

				if (dialog.ShowDialog() == true)
				{
					applyEditLineUserControlData(dialog.editLineUserControl, a_data);
					return (CSimpleEditActionResult)true;
				}
				else
					return (CSimpleEditActionResult)false;
				
			}
			catch (Exception)
			{
				// Any exception from showing the dialog or applying its data first closes the
				// dialog and is then rethrown unchanged.
				dialog.Close();
				throw;
			}
		}

		public static CSimpleEditActionResult EditStatusByte(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			return (CSimpleEditActionResult)true;
		}

		public static CSimpleEditActionResult EditTimeSpan(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			///<summary>
			///entry 0 = timeInSeconds
			///entry 1 = divisor
			///entry 2 = minTimeInSeconds
			///entry 3 = maxTimeInSeconds
			///entry 4 max display unit
			///</summary>
			if (a_info.isInlineEditRequired)
				return new CSimpleEditActionResult() { editObject = new CTimeEditEmbeddedControl(a_data) };
			CStaticLanguage.rm.setLanguage(a_info.language);

			// Int64.Parse reads each value in the current culture, and each value is then divided
			// by entry 1 with integer division; a divisor of zero throws DivideByZeroException.
			Int64 original_timeInSeconds	= Int64.Parse(a_data[0].Value);
			Int64 divisor					= Int64.Parse(a_data[1].Value);
			Int64 original_minTimeInSeconds	= Int64.Parse(a_data[2].Value);
			Int64 original_maxTimeInSeconds	= Int64.Parse(a_data[3].Value);

			// E.g. 600 with divisor 10 becomes 60; any remainder is dropped.
			original_timeInSeconds/=	divisor;
			original_minTimeInSeconds/=	divisor;
			original_maxTimeInSeconds/=	divisor;

			CEditTimeSpanWPFDlg dialog		= new CEditTimeSpanWPFDlg();
			dialog.time						= new CTimeSpan(original_timeInSeconds);
			dialog.minTime					= new CTimeSpan(original_minTimeInSeconds);
			dialog.maxTime					= new CTimeSpan(original_maxTimeInSeconds);
			// Entry 4 enables units by uppercase letters, matched case-sensitively; e.g. "HM"
			// offers only hours and minutes.
			dialog.isDaysAvailable			= a_data[4].Value.Contains("D");
			dialog.isHoursAvailable			= a_data[4].Value.Contains("H");
			dialog.isMinutesAvailable		= a_data[4].Value.Contains("M");
			dialog.isSecondsAvailable		= a_data[4].Value.Contains("S");
			dialog.Owner					= Application.Current.MainWindow;
			if (dialog.ShowDialog() != true)
				return (CSimpleEditActionResult)false;
			else
			{
				// The confirmed time is scaled back by the divisor, e.g. 60 becomes 600, and only
				// entry 0 is written.
				original_timeInSeconds							= dialog.time.totalSeconds;
				original_timeInSeconds							*=divisor;
				a_data[0].Value									= original_timeInSeconds.ToString();
				return (CSimpleEditActionResult)true;
			}
		}

		public static CSimpleEditActionResult editIPv4Address(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			///<summary>
			///entry 0 IPv4 address as an UInt32 (32bit)
			///entry 1 name of the parameter
			///entry 2 is network mask?
			///</summary>
			CEditIPv4AddressDlg dialog		= new CEditIPv4AddressDlg();
			// BitConverter gives the integer's bytes in machine order; on a little-endian machine
			// Reverse puts the most significant byte first, the order IPAddress expects. E.g.
			// 0xC0A80101 shows as 192.168.1.1.
			dialog.ipAddress				= new IPAddress(BitConverter.GetBytes(UInt32.Parse(a_data[0].Value)).Reverse().ToArray());
			dialog.parameterName			= a_data[1].Value;
			// Any nonzero integer in entry 2 counts as a network mask.
			dialog.isNetworkMask			= a_data[2].intValue != 0;
			
			dialog.Owner					= Application.Current.MainWindow;
			if (dialog.ShowDialog() != true)
				return (CSimpleEditActionResult)false;

			// The same reversal, run the other way, turns the confirmed address bytes back into
			// the stored integer.
			a_data[0].Value					= BitConverter.ToUInt32(dialog.ipAddress.GetAddressBytes().Reverse().ToArray(), 0).ToString();

			return (CSimpleEditActionResult)true;
		}
		
		/// <summary>
		/// Entry 0 holds the value, entry 1 a number whose hex digit count sets the field width,
		/// and entry 2 the parameter name.
		/// </summary>
		public static CSimpleEditActionResult editHexValue(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			CEditHexValueDlg dialog = new CEditHexValueDlg();
			dialog.hexValue = UInt32.Parse(a_data[0].Value);
			// E.g. 65535 formats as "ffff" and gives 4 places, while 0 gives 1.
			dialog.places = UInt32.Parse(a_data[1].Value).ToString("x").Length;
			dialog.parameterName = a_data[2].Value;

			dialog.Owner = Application.Current.MainWindow;

			if (dialog.ShowDialog() != true)
				return (CSimpleEditActionResult)false;

			a_data[0].Value = dialog.hexValue.ToString();

			return (CSimpleEditActionResult)true;
		}
	}
}
