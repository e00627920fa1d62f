/*
 * Post-edit handlers for the parameter tree: each static method receives the items tied to one
 * edited setting, in positions fixed by its caller. It then shows or hides dependent items through
 * the item_visible flag, or resets, couples or clamps their values. The handlers share no state,
 * and their one shared path is PostEditMonitoring, which the input and setpoint monitoring
 * handlers call with different interface tests. Every public handler returns true. The
 * delayed-operation list is never read, and application info is read only by the firmware-version
 * handler.
 */
namespace IXRIRIO.Trovis6495_TV4;

using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;

public class CEdit
{
	#region analog/digital inputs
	/// <summary>
	/// Item 0 holds the signal type. Item 1 is set to "1" for PT100/PT1000 and to "0" for none or
	/// any unlisted type, and is left unchanged for the mA, volt and potentiometer types.
	/// </summary>
	public static CSimpleActionResult PostEditInputType(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		TSignalType type = (TSignalType)a_data[0].intValue;

		// Item 2 is hidden up front so that it ends up visible only in the interface case below.
		a_data[2].treeItemFlags &= ~TTreeItemFlags.item_visible;

		switch (type)
		{
			// interface
			case TSignalType.SIGNAL_TYPE_VIA_INTERFACE:
				a_data[2].treeItemFlags |= TTreeItemFlags.item_visible;
				break;

			// PT100/PT1000
			case TSignalType.SIGNAL_TYPE_PT100:
			case TSignalType.SIGNAL_TYPE_PT1000:
				{
					a_data[1].Value = "1";
					break;
				}

			// 0/4-20 mA
			case TSignalType.SIGNAL_TYPE_4_20_mA:
			case TSignalType.SIGNAL_TYPE_0_20_mA:
			// 0-10/2-10 V
			case TSignalType.SIGNAL_TYPE_0_10_V:
			case TSignalType.SIGNAL_TYPE_2_10_V:
			// potentiometer
			case TSignalType.SIGNAL_TYPE_POTENTIOMETER_100:
			case TSignalType.SIGNAL_TYPE_POTENTIOMETER_200:
			case TSignalType.SIGNAL_TYPE_POTENTIOMETER_500:
			case TSignalType.SIGNAL_TYPE_POTENTIOMETER_1000:
				break;

			// none
			case TSignalType.SIGNAL_TYPE_NONE:
			default:
				{
					a_data[1].Value = "0";
					break;
				}
		}

		return true;
	}

	/// <summary>
	/// Item layout: 0 is the control loop count, 1 the operating control mode, 3 the monitoring
	/// mode, 4 the default value, 5 the interface value and 6 the control point, with the control
	/// point items at 7 to 12. Item 2 is read only by the callers, to compute a_bInterface. Unknown
	/// monitoring modes and control points outside 0..6 throw ArgumentOutOfRangeException.
	/// </summary>
	private static bool PostEditMonitoring(bool a_bInterface, IList<ITreeItem> a_data)
	{
		int controlLoops = a_data[0].intValue;
		CMain.TOperatingControl operatingControl = (CMain.TOperatingControl)a_data[1].intValue;
		TSignalMonitoring monitoring = (TSignalMonitoring)a_data[3].intValue;
		int controlPoint = a_data[6].intValue;

		int defaultValue = 4;
		int interfaceValue = 5;
		int controlPointStart = 7;

		// default/interface
		a_data[defaultValue].treeItemFlags &= ~TTreeItemFlags.item_visible;
		// Everything starts hidden, including the six control point items 7 to 12, so only the
		// branches below decide what is shown.
		a_data[interfaceValue].treeItemFlags &= ~TTreeItemFlags.item_visible;

		// c1, c2, c3, c4, c5
		for (int i = 0; i <= 5; i++)
			a_data[controlPointStart + i].treeItemFlags &= ~TTreeItemFlags.item_visible;

		switch (monitoring)
		{
			case TSignalMonitoring.SIGNAL_MONITORING_ON:
				{
					if (a_bInterface)
						a_data[interfaceValue].treeItemFlags |= TTreeItemFlags.item_visible;

					// Item 7 is shown when item 0 equals 1 or when the operating mode counts more
					// than one control loop; the same test gates the control point step further
					// down.
					if (controlLoops == 1 || CMain.getCountControlLoops(operatingControl) > 1)
						a_data[controlPointStart].treeItemFlags |= TTreeItemFlags.item_visible;

					break;
				}

			// Same as ON, except that the default value item 4 also appears.
			case TSignalMonitoring.SIGNAL_MONITORING_DEFAULT:
				{
					a_data[defaultValue].treeItemFlags |= TTreeItemFlags.item_visible;

					if (a_bInterface)
						a_data[interfaceValue].treeItemFlags |= TTreeItemFlags.item_visible;

					if (controlLoops == 1 || CMain.getCountControlLoops(operatingControl) > 1)
						a_data[controlPointStart].treeItemFlags |= TTreeItemFlags.item_visible;

					break;
				}

			case TSignalMonitoring.SIGNAL_MONITORING_NONE:
				break;

			default:
				{
					throw new ArgumentOutOfRangeException("Monitoring", "Unknown monitoring type.");
				}
		}

		// Any nonzero monitoring value that reaches this point also shows the item for the chosen
		// control point. Points 1 to 5 show item 7 + point, so point 3 shows item 10, while points
		// 0 and 6 add nothing.
		if ((int)monitoring != 0)
		{
			if (controlLoops == 1 || CMain.getCountControlLoops(operatingControl) > 1)
			{
				switch (controlPoint)
				{
					case 0:
					case 6:
						break;

					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
						a_data[controlPointStart + controlPoint].treeItemFlags |= TTreeItemFlags.item_visible;
						break;

					default:
						{
							throw new ArgumentOutOfRangeException("Monitoring", "C1, manual: unknown control point.");
						}
				}
			}
		}

		return true;
	}

	public static CSimpleActionResult PostEditInputMonitoring(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// The monitored input counts as interface-fed when its item 2 equals 5.
		PostEditMonitoring(a_data[2].intValue == 5, a_data);
		return true;
	}

	public static CSimpleActionResult PostEditSetPointMonitoring(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// For setpoints, the interface test is item 2 equal to 2.
		PostEditMonitoring(a_data[2].intValue == 2, a_data);
		return true;
	}
	#endregion

	/// <summary>
	/// Setpoint: Type (Polynomial/digital)
	/// </summary>
	public static CSimpleActionResult PostEditSetPointType(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// Items 1 and 3 are shown only for type 2. Types 0 and 1 also reset item 2 to 0, and any
		// other type just leaves items 1 and 3 hidden.
		int type = a_data[0].intValue;

		a_data[1].treeItemFlags &= ~TTreeItemFlags.item_visible;
		a_data[3].treeItemFlags &= ~TTreeItemFlags.item_visible;

		switch (type)
		{
			case 0:
			case 1:
				{
					a_data[2].intValue = 0;
					break;
				}

			case 2:
				{
					a_data[1].treeItemFlags |= TTreeItemFlags.item_visible;
					a_data[3].treeItemFlags |= TTreeItemFlags.item_visible;
					break;
				}
		}

		return true;
	}

	#region output
	/// <summary>
	/// Outputassignment: one controller / two controllers / three controllers
	/// </summary>
	public static CSimpleActionResult PostEditOutputAssignmentDependancy(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// The assigned-controller result is tested as a bit mask, with bit 1 for C1 and bit 2 for
		// C2. When a controller's bit is clear, the value in item 1 is removed from that
		// controller: C1 uses items 2, 4, 6, 8 and PID item 10, and C2 uses items 3, 5, 7, 9 and
		// 11. A PID value folds into 1..5 through 1 + (v - 1) % 5, so 7 gives 2, and 0 stays 0
		// because the C# remainder keeps the sign.
		int iTEMPOAControllers = CMain.getAOAssignedController((CMain.TOutputAssignement)a_data[0].intValue);
		int iCurValue = a_data[1].intValue;

		// OA1
		if ((iTEMPOAControllers & 1) != 1)
		{
			// C1 - REAL
			for (int i = 1; i <= 4; i++)
				if (a_data[i * 2].intValue == iCurValue)
					a_data[i * 2].intValue = 0;

			// C1 - PID
			int iTemp2 = 1 + (a_data[10].intValue - 1) % 5;

			if (iTemp2 == iCurValue)
				a_data[10].intValue = 0;
		}

		// OA2
		if ((iTEMPOAControllers & 2) != 2)
		{
			// C2 - REAL
			for (int i = 1; i <= 4; i++)
				if (a_data[i * 2 + 1].intValue == iCurValue)
					a_data[i * 2 + 1].intValue = 0;

			// C2 - PID
			int iTemp2 = 1 + (a_data[11].intValue - 1) % 5;
			if (iTemp2 == iCurValue)
				a_data[11].intValue = 0;
		}

		return true;
	}

	/// <summary>
	/// function DO1: OW, ES, NG change output
	/// </summary>
	public static CSimpleActionResult PostEditDOFunction(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// no DO1-function or monitoring
		if (a_data[0].intValue == 0 || a_data[0].intValue > 2)
		{
			// Only DO functions 1 and 2 keep items 1 and 2; a function of 0 or anything above 2
			// resets both to 0.
			a_data[1].intValue = 0;
			a_data[2].intValue = 0;
		}

		return true;
	}

	public static CSimpleActionResult PostEditDOSignal(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// A zero signal in item 0 also clears the dependent item 1.
		if (a_data[0].intValue == 0)
		{
			a_data[1].intValue = 0;
		}

		return true;
	}

	/// <summary>
	/// Keeps DO5 (item 0) and DO6 (item 1) consistent for three-step outputs. DO5 SO1 sets DO6 to
	/// 16 and DO5 SO2 sets it to 17, while DO5 of 0 clears DO6 if it held either DO6 three-step
	/// value.
	/// </summary>
	public static CSimpleActionResult PostEditDO5Function(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int index = 0;

		CMain.TOutputSignalDO5 DO5Value = (CMain.TOutputSignalDO5)a_data[index++].intValue;
		int posDO6 = index;
		CMain.TOutputSignalDO6 DO6Value = (CMain.TOutputSignalDO6)a_data[index++].intValue;

		if ((int)DO5Value == 0)
		{
			if (DO6Value == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO1_DO2 || DO6Value == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO2_DO4)
				a_data[posDO6].intValue = 0;
		}

		// These checks run after the clearing step, so a three-step DO5 choice always overwrites
		// item 1.
		if (DO5Value == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO1_DO1)
			a_data[posDO6].intValue = 16;

		if (DO5Value == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO2_DO3)
			a_data[posDO6].intValue = 17;

		return true;
	}

	/// <summary>
	/// Mirror of PostEditDO5Function with the roles swapped: item 0 is DO6 and item 1 is DO5.
	/// </summary>
	public static CSimpleActionResult PostEditDO6Function(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int index = 0;

		CMain.TOutputSignalDO6 DO6Value = (CMain.TOutputSignalDO6)a_data[index++].intValue;
		int posDO5 = index;
		CMain.TOutputSignalDO5 DO5Value = (CMain.TOutputSignalDO5)a_data[index++].intValue;

		if ((int)DO6Value == 0)
		{
			if (DO5Value == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO1_DO1 || DO5Value == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO2_DO3)
				a_data[posDO5].intValue = 0;
		}

		if (DO6Value == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO1_DO2)
			a_data[posDO5].intValue = 16;

		if (DO6Value == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO2_DO4)
			a_data[posDO5].intValue = 17;

		return true;
	}

	/// <summary>
	/// Item 0 selects which of items 1 to 5 to show, and a value of 0 leaves all of them hidden.
	/// </summary>
	public static CSimpleActionResult PostEditRestartCondition(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int posRestartCondition;

		// hide all
		for (int i = 1; i <= 5; i++)
			a_data[i].treeItemFlags &= ~TTreeItemFlags.item_visible;

		if (a_data[0].intValue == 0)
			return true;

		posRestartCondition = 1;
		// Values wrap every five: 7 gives 1 + 6 % 5 = 2, so item 2 is shown, and 5 shows item 5.
		posRestartCondition += (a_data[0].intValue - 1) % 5;

		a_data[posRestartCondition].treeItemFlags |= TTreeItemFlags.item_visible;

		return true;
	}

	/// <summary>
	/// Item 0 is a count n, and each count above 1 reveals the next group of three items. So n = 3
	/// shows items 1 to 6, and n of 1 or less shows none.
	/// </summary>
	public static CSimpleActionResult PostEditSetPointCount(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int posSortCondition;

		// hide all
		for (int i = 1; i <= 9; i++)
			a_data[i].treeItemFlags &= ~TTreeItemFlags.item_visible;

		posSortCondition = 1;
		for (int i = 2; i <= a_data[0].intValue; i++)
		{
			a_data[posSortCondition].treeItemFlags |= TTreeItemFlags.item_visible;
			a_data[posSortCondition + 1].treeItemFlags |= TTreeItemFlags.item_visible;
			a_data[posSortCondition + 2].treeItemFlags |= TTreeItemFlags.item_visible;

			posSortCondition += 3;
		}

		return true;
	}
	#endregion

	/// <summary>
	/// Reset value correct
	/// </summary>
	public static CSimpleActionResult PostEditResetAO(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// Only a zero in item 0 triggers the reset: items 1 and 2 become 1 and items 3 to 8 become
		// 0. The index carries over from the first loop into the second.
		if (a_data[0].intValue != 0)
			return true;

		int index = 1;

		for (; index <= 2; index++)
			a_data[index].intValue = 1;

		
		for (; index <= 8; index++)
			a_data[index].intValue = 0;

		return true;
	}

	/// <summary>
	/// Same pattern when item 0 is 0: item 1 becomes 0, item 2 becomes 1 and items 3 to 7 become 0.
	/// </summary>
	public static CSimpleActionResult PostEditResetSO(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		if (a_data[0].intValue != 0)
			return true;

		int index = 1;

		a_data[index++].intValue = 0;
		a_data[index++].intValue = 1;

		for (; index <= 7; index++)
			a_data[index].intValue = 0;

		return true;
	}

	/// <summary>
	/// Items 0 and 1 are the lower and upper limit, and items 2 and 3 are a pair that is always
	/// moved together. The lower check runs first, so with limits 0 and 100 and values -5 and 120,
	/// both end at 0 and the upper check no longer fires.
	/// </summary>
	public static CSimpleActionResult PostEditResetAI(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int index = 0;

		double SPMin = a_data[index++].doubleValue;
		double SPMax = a_data[index++].doubleValue;

		if (a_data[index + 0].doubleValue < SPMin || a_data[index + 1].doubleValue < SPMin)
		{
			a_data[index + 0].doubleValue = SPMin;
			a_data[index + 1].doubleValue = SPMin;
		}
		if (a_data[index + 0].doubleValue > SPMax || a_data[index + 1].doubleValue > SPMax)
		{
			a_data[index + 0].doubleValue = SPMax;
			a_data[index + 1].doubleValue = SPMax;
		}

		return true;
	}

	/// <summary>
	/// Items 0 and 1 are the lower and upper limit. The four groups start at item 2, so they cover
	/// items 2-4, 5-7, 8-10 and 11-13.
	/// </summary>
	public static CSimpleActionResult PostEditResetSPI(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		int index = 0;

		double SPMin = a_data[index++].doubleValue;
		double SPMax = a_data[index++].doubleValue;

		for (int iCnt = 1; iCnt <= 4; iCnt++)
		{
			// Each of four groups of three items has its limits clamped into SPMin..SPMax, and
			// reset to them if they end up crossed; the first item of the group is clamped into
			// that range.
			a_data[index + 1].doubleValue = Math.Max(a_data[index + 1].doubleValue, SPMin);
			a_data[index + 2].doubleValue = Math.Min(a_data[index + 2].doubleValue, SPMax);

			// For example, with limits 0..100, a group lower of 80 and upper of 50 are crossed, so
			// they become 0 and 100.
			if (a_data[index + 1].doubleValue > a_data[index + 2].doubleValue)
			{
				a_data[index + 1].doubleValue = SPMin;
				a_data[index + 2].doubleValue = SPMax;
			}
			if (a_data[index + 0].doubleValue < SPMin)
				a_data[index + 0].doubleValue = SPMin;
			if (a_data[index + 0].doubleValue > SPMax)
				a_data[index + 0].doubleValue = SPMax;

			index += 3;
		}

		return true;
	}

	public static CSimpleActionResult PostEditDigitalausgangOderSchaltausgang(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
	{
		// A positive value in item 0 or item 1 forces item 2 to 5; otherwise item 2 keeps its
		// value.
		if ((a_data[0].intValue > 0) || (a_data[1].intValue > 0))
		{
			// OW
			a_data[2].intValue = 5;
		}

		return true;
	}
	
	#region transfer / protocoll

	/// <summary>
	/// default build, verison: USB-protocol with build number
	///     otherwise: there isn't a build number 
	///     then build number = 0
	/// </summary>
	public static CSimpleActionResult PostReadFirmwareversionOderBuildnummer(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
	{
		// Version numbers below 120 leave item 0 unchanged. From 120 on, item 0 becomes item 1, a
		// dot and item 2 padded to three digits, so "2" and "7" give "2.007".
		IBaseVersionTable versiontable = a_ApplicationInfo.getDatabase().versionTable;

		// version is not reading from device
		if ((versiontable.currentVersionNr < 120) == true)
		{
			return true;
		}

		string szTemp = a_Data[1].Value;
		szTemp += '.';
		szTemp += a_Data[2].Value.PadLeft(3, '0');

		a_Data[0].Value = szTemp;

		return true;
	}
	#endregion
}
