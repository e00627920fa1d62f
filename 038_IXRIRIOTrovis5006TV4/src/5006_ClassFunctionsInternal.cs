/*
 * Derives per-medium values (MCN, SCN, UCW, differential pressures and densities) for four media
 * held in one container, scaling the container geometry by each medium's S factor. The abstract
 * base reaches its data only through getMedium and the container property, which each subclass
 * supplies. The _300 variant adds Hs to pressure and density calls, and _310 further limits values
 * by each medium's own limitInPercent. ITreeItem lists are walked with a shared ref offset: each
 * method reads or writes a fixed run of consecutive entries and advances the offset, so calls must
 * follow the order of the list's layout.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
	/// <summary>
	/// Holds four medium slots addressed by ids 1 to 4. Every calculation resolves the medium
	/// through the abstract getMedium, so subclasses control the medium type.
	/// </summary>
	internal abstract class CObject5006
	{
		protected CMedium m_medium1;

		protected CMedium m_medium2;

		protected CMedium m_medium3;

		protected CMedium m_medium4;

		/// <summary>
		/// Each subclass returns its own container instance. Every geometry value (V, GetH,
		/// get_hRef, get_vRef, limits) comes from here.
		/// </summary>
		internal abstract CContainer container { get; }

		internal abstract CMedium getMedium(int a_nID);

		internal CObject5006()
		{
			// The virtual initialize runs from the base constructor, so a subclass override
			// decides the medium type. The getMedium300/getMedium310 casts depend on those
			// overrides having filled the slots.
			initialize();
		}

		protected virtual void initialize()
		{
			m_medium1 = new CMedium();
			m_medium2 = new CMedium();
			m_medium3 = new CMedium();
			m_medium4 = new CMedium();
		}

		internal void Set_rho_FL(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			// The reference volume is computed for this medium's S factor before the medium
			// derives its density.
			double a_vRef = container.get_vRef(medium.getSFactor());
			medium.Set_rho_FL(a_vRef);
		}

		internal void Set_rho_GB(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			double a_href = container.get_hRef(medium.getSFactor());
			medium.Set_rho_GB(a_href);
		}

		internal void Set_rho_GL(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			// Here the container height is multiplied directly by the S factor, whereas get_hRef
			// and get_vRef take the factor as an argument.
			double a_h = container.GetH() * medium.getSFactor();
			medium.Set_rho_GL(a_h);
		}

		protected double GetMF(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			double a_vRef = container.get_vRef(medium.getSFactor());
			return medium.GetMF(a_vRef);
		}

		internal double GetMCN(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			// The S factor is applied three times, so it scales volume cubically. For example, V 2
			// and factor 1.5 give 2 × 3.375 = 6.75, which is then multiplied by MF.
			return container.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor() * GetMF(a_nMediumID);
		}

		protected virtual double GetSCN(int a_nMediumID)
		{
			double result = 0.0;
			// For example, MCN 1000 with limitVolumeInPercent 80 gives SCN 800.
			result = GetMCN(a_nMediumID) * container.limitVolumeInPercent / 100.0;
			return result;
		}

		protected virtual double GetUCW(int a_nMediumID)
		{
			CMedium medium = getMedium(a_nMediumID);
			double a_vRef = container.get_vRef(medium.getSFactor());
			// Uses the medium's integer limitOperatingInPercent, so the value depends on
			// updateMediumData having set that field first.
			return a_vRef * GetMF(a_nMediumID) * (double)medium.limitOperatingInPercent / 100.0;
		}

		protected virtual double GetDP(int a_nMediumID, double a_h)
		{
			CMedium medium = getMedium(a_nMediumID);
			return medium.GetDP(a_h, container.GetH());
		}

		internal void ExtractMediumData(IList<ITreeItem> a_params, ref int a_nOffset)
		{
			// The first entry holds the medium id. Any value other than 1 to 4 makes getMedium
			// throw ArgumentOutOfRangeException before the medium reads its data.
			int intValue = a_params[a_nOffset].intValue;
			a_nOffset++;
			CMedium medium = getMedium(intValue);
			medium.ExtractData(a_params, ref a_nOffset);
		}

		internal virtual void UpdateTreeItems(int a_nUserLevel, TOperatingMode a_nOperatingMode, IList<ITreeItem> a_params, ref int a_nOffset)
		{
			// User level 2 is restricted. Mask 0x48 sets bits 0x40 and 0x08, and 0xFFFFFFB7 clears
			// exactly those two bits. Five consecutive entries are handled: the first depends only
			// on the user level, the next three on filling-level mode (the middle two toggle only
			// 0x08), and the last on flow-rate mode.
			bool isUnrestrictedUser = a_nUserLevel != 2;
			if (isUnrestrictedUser)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && a_nOperatingMode == TOperatingMode.MODE_FILLING_LEVEL)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 8u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFF7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && a_nOperatingMode == TOperatingMode.MODE_FILLING_LEVEL)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 8u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFF7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && a_nOperatingMode == TOperatingMode.MODE_FILLING_LEVEL)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
		}

		public virtual double getReferenceHeight(int a_nMedium)
		{
			// Containers in MCN mode use the full height; otherwise the Hmark value is used.
			return container.IsMCN() ? container.GetH() : container.Hmark;
		}

		internal virtual void updateMediumData(IList<ITreeItem> a_params, ref int a_nOffset)
		{
			int intValue = a_params[a_nOffset].intValue;
			a_nOffset++;
			CMedium medium = getMedium(intValue);
			if (container.IsMCN())
			{
				// Adding 0.01 before truncation keeps a ratio such as 44.9999 from dropping to 44.
				// For example, limit 90 with mix/FL 0.5 gives 45.01, so 45.
				int limitOperatingInPercent = (int)((double)container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
				medium.limitOperatingInPercent = limitOperatingInPercent;
				// Recomputes the mix density from the stored integer percentage so both stay
				// consistent. For example, RRho_FL 1000 × 45 / 90 gives 500.
				medium.RRho_FL_mix = medium.RRho_FL * (double)medium.limitOperatingInPercent / (double)container.limitVolumeInPercent;
			}
			else
			{
				// Without MCN the percentage is capped at 100. For example, mix 1200 over FL 1000
				// gives 120, which stays at 100 and resets the mix to 1000.
				int limitOperatingInPercent = (int)(100.0 * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
				medium.limitOperatingInPercent = 100;
				if ((double)limitOperatingInPercent < 100.0)
				{
					medium.limitOperatingInPercent = limitOperatingInPercent;
				}
				medium.RRho_FL_mix = medium.RRho_FL * (double)medium.limitOperatingInPercent / 100.0;
			}
			// Info values are computed only after limitOperatingInPercent and RRho_FL_mix are
			// updated, because UCW reads them. The two DP values are taken at height 0 and at the
			// reference height.
			medium.setInfoData(GetMCN(intValue), GetSCN(intValue), GetUCW(intValue), GetDP(intValue, 0.0), GetDP(intValue, getReferenceHeight(intValue)));
			// The medium continues reading and writing from the offset just past the id entry.
			medium.UpdateData(a_params, ref a_nOffset);
		}

		internal virtual void SetDensity(int a_nMedium)
		{
			CMedium medium = getMedium(a_nMedium);
			double h = container.GetH() * medium.getSFactor();
			double href = container.get_hRef(medium.getSFactor());
			double vRef = container.get_vRef(medium.getSFactor());
			// For UNIT_MMQS and UNIT_L, Set_rho_FL is skipped and only the GB and GL densities are
			// set.
			switch (medium.GetUnit())
			{
			case TMediumUnit.UNIT_MMQS:
			case TMediumUnit.UNIT_L:
				medium.Set_rho_GB(href);
				medium.Set_rho_GL(h);
				break;
			default:
				medium.Set_rho_FL(vRef);
				medium.Set_rho_GB(href);
				medium.Set_rho_GL(h);
				break;
			}
		}
	}

	internal class CObject5006_200 : CObject5006
	{
		private CContainer m_container = new CContainer();

		internal override CContainer container => m_container;

		internal CObject5006_200()
		{
		}

		internal override CMedium getMedium(int a_nID)
		{
			return a_nID switch
			{
				1 => m_medium1, 
				2 => m_medium2, 
				3 => m_medium3, 
				4 => m_medium4, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		internal void setMedium(int a_nID, CMedium a_medium)
		{
			switch (a_nID)
			{
			case 1:
				m_medium1 = a_medium;
				break;
			case 2:
				m_medium2 = a_medium;
				break;
			case 3:
				m_medium3 = a_medium;
				break;
			case 4:
				m_medium4 = a_medium;
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
	}

	internal class CObject5006_300 : CObject5006
	{
		private CContainer300 m_container = new CContainer300();

		internal override CContainer container => m_container;

		/// <summary>
		/// Exposes the same container object typed as CContainer300, giving access to Hs, getH16
		/// and getV16.
		/// </summary>
		internal CContainer300 container300 => m_container;

		internal CObject5006_300()
		{
		}

		protected override void initialize()
		{
			// Fills the slots with CMedium300 so that the casts in getMedium300 succeed.
			m_medium1 = new CMedium300();
			m_medium2 = new CMedium300();
			m_medium3 = new CMedium300();
			m_medium4 = new CMedium300();
		}

		internal override CMedium getMedium(int a_nID)
		{
			return a_nID switch
			{
				1 => m_medium1, 
				2 => m_medium2, 
				3 => m_medium3, 
				4 => m_medium4, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		/// <summary>
		/// Casting a slot that does not hold a CMedium300 throws InvalidCastException.
		/// </summary>
		internal CMedium300 getMedium300(int a_nID)
		{
			return a_nID switch
			{
				1 => (CMedium300)m_medium1, 
				2 => (CMedium300)m_medium2, 
				3 => (CMedium300)m_medium3, 
				4 => (CMedium300)m_medium4, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		internal void setMedium(int a_nID, CMedium300 a_medium)
		{
			switch (a_nID)
			{
			case 1:
				m_medium1 = a_medium;
				break;
			case 2:
				m_medium2 = a_medium;
				break;
			case 3:
				m_medium3 = a_medium;
				break;
			case 4:
				m_medium4 = a_medium;
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Handles six consecutive entries instead of five. Filling-level mode is tested through
		/// CMain.isOperatingModeFillingLevel, flow mode covers both MODE_FLOW_RATE and
		/// MODE_FLOW_RATE_COUNTER, and the sixth entry depends on MODE_PRESSURE_DIFF.
		/// </summary>
		internal override void UpdateTreeItems(int a_nUserLevel, TOperatingMode a_nOperatingMode, IList<ITreeItem> a_params, ref int a_nOffset)
		{
			bool isUnrestrictedUser = a_nUserLevel != 2;
			if (isUnrestrictedUser)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && CMain.isOperatingModeFillingLevel(a_nOperatingMode))
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 8u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFF7u);
			}
			a_nOffset++;
			bool isFillingLevelMode = CMain.isOperatingModeFillingLevel(a_nOperatingMode);
			if (isUnrestrictedUser & isFillingLevelMode)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 8u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFF7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser & isFillingLevelMode)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
			bool isFlowMode = a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE || a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE_COUNTER;
			if (isUnrestrictedUser & isFlowMode)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
			if (isUnrestrictedUser && a_nOperatingMode == TOperatingMode.MODE_PRESSURE_DIFF)
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags | 0x48u);
			}
			else
			{
				int num = a_nOffset;
				a_params[num].treeItemFlags = (TTreeItemFlags)((uint)a_params[num].treeItemFlags & 0xFFFFFFB7u);
			}
			a_nOffset++;
		}

		protected override double GetDP(int a_nMediumID, double a_h)
		{
			CMedium300 medium = getMedium300(a_nMediumID);
			// Unlike the base, the container's Hs is passed alongside the full height.
			return medium.GetDP(a_h, m_container.GetH(), m_container.Hs);
		}

		internal override void updateMediumData(IList<ITreeItem> a_params, ref int a_nOffset)
		{
			base.updateMediumData(a_params, ref a_nOffset);
		}

		internal override void SetDensity(int a_nMedium)
		{
			CMedium300 medium = getMedium300(a_nMedium);
			double h = container.GetH() * medium.getSFactor();
			double href = container.get_hRef(medium.getSFactor());
			double vRef = container.get_vRef(medium.getSFactor());
			switch (medium.GetUnit())
			{
			case TMediumUnit.UNIT_MMQS:
			case TMediumUnit.UNIT_L:
				medium.Set_rho_GB(href);
				// Passes Hs to the GL density, matching the Hs-aware pressure calculation.
				medium.Set_rho_GL(h, m_container.Hs);
				break;
			default:
				medium.Set_rho_FL(vRef);
				medium.Set_rho_GB(href);
				medium.Set_rho_GL(h, m_container.Hs);
				break;
			}
		}

		/// <summary>
		/// Always consumes two entries and always uses medium 1. In counter mode, the first entry
		/// is the divisor and the second receives the flags.
		/// </summary>
		internal bool updateFlowCounter(IList<ITreeItem> a_params, ref int a_nOffset, TOperatingMode a_nOperatingMode)
		{
			bool result = true;
			if (a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE_COUNTER)
			{
				double doubleValue = a_params[a_nOffset].doubleValue;
				a_nOffset++;
				double mCN = GetMCN(1);
				// A divisor of 0 gives infinity, or NaN when MCN is also 0; both fail the check
				// below and mark the entry invalid.
				double rate = mCN / doubleValue;
				// Units ordered before MEDIUMUNIT_LITRE_MINUTE are divided by 3600, the others by
				// 60. For example, MCN 7200 with divisor 1 gives 2, which still passes.
				if (getMedium(1).NUnit < TMediumUnit.MEDIUMUNIT_LITRE_MINUTE)
				{
					rate /= 3600.0;
				}
				else
				{
					rate /= 60.0;
				}
				result = (rate <= 2.0);
				// Flags 0x60 are set in counter mode, and bit 1 marks a rate above 2. In the other
				// modes 0x60 is cleared and bit 1 is left unchanged.
				a_params[a_nOffset].parameterFlags |= (TParameterFlags)0x60;
				if (!result)
				{
					a_params[a_nOffset].parameterFlags |= (TParameterFlags)1;
				}
				else
				{
					a_params[a_nOffset].parameterFlags &= ~(TParameterFlags)1;
				}
				a_nOffset++;
			}
			else
			{
				a_nOffset++;
				a_params[a_nOffset].parameterFlags &= ~(TParameterFlags)0x60;
				a_nOffset++;
			}
			return result;
		}

		internal void updateExpertData(IList<ITreeItem> a_params, ref int a_nOffset)
		{
			// Writes two consecutive entries in fixed order: first the H16 value, then the V16
			// value.
			a_params[a_nOffset].doubleValue = container300.getH16();
			a_nOffset++;
			a_params[a_nOffset].doubleValue = container300.getV16();
			a_nOffset++;
		}
	}

	internal class CObject5006_310 : CObject5006_300
	{
		internal CObject5006_310()
		{
		}

		protected override void initialize()
		{
			// CMedium310 instances are required here because every getMedium310 cast assumes them.
			// The inherited setMedium(int, CMedium300) could store a type that makes those casts
			// throw.
			m_medium1 = new CMedium310();
			m_medium2 = new CMedium310();
			m_medium3 = new CMedium310();
			m_medium4 = new CMedium310();
		}

		internal override CMedium getMedium(int a_nID)
		{
			return a_nID switch
			{
				1 => m_medium1, 
				2 => m_medium2, 
				3 => m_medium3, 
				4 => m_medium4, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		internal CMedium310 getMedium310(int a_nID)
		{
			return a_nID switch
			{
				1 => (CMedium310)m_medium1, 
				2 => (CMedium310)m_medium2, 
				3 => (CMedium310)m_medium3, 
				4 => (CMedium310)m_medium4, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		internal void setMedium(int a_nID, CMedium310 a_medium)
		{
			switch (a_nID)
			{
			case 1:
				m_medium1 = a_medium;
				break;
			case 2:
				m_medium2 = a_medium;
				break;
			case 3:
				m_medium3 = a_medium;
				break;
			case 4:
				m_medium4 = a_medium;
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		protected override double GetUCW(int a_nMediumID)
		{
			CMedium310 medium = getMedium310(a_nMediumID);
			double result = 0.0;
			// The effective limit is the smaller of the container limit and the medium limit
			// truncated to an integer. For example, container 90 and medium 60.7 give 60.
			double limitInPercent = container.limitVolumeInPercent;
			if (medium.limitInPercent < (double)container.limitVolumeInPercent)
			{
				limitInPercent = (int)medium.limitInPercent;
			}
			if (container.IsMCN())
			{
				// In MCN mode the cap is the smaller of the effective limit and the operating
				// percentage from the density ratio. For example, limits 60 and ratio 40 give MCN
				// × 0.40.
				int limitOperatingInPercent = (int)((double)container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
				double cappedLimitInPercent = limitInPercent;
				if ((double)limitOperatingInPercent < limitInPercent)
				{
					cappedLimitInPercent = limitOperatingInPercent;
				}
				result = GetMCN(a_nMediumID) * cappedLimitInPercent / 100.0;
			}
			else
			{
				// limitInPercent divides here; it is a medium limit or limitVolumeInPercent, so a zero value
				// gives infinity, which the cap at 100 then replaces.
				int limitOperatingInPercent = (int)(100.0 * (double)container.limitVolumeInPercent * medium.RRho_FL_mix / limitInPercent / medium.RRho_FL + 0.01);
				double cappedLimitInPercent = 100.0;
				if ((double)limitOperatingInPercent < 100.0)
				{
					cappedLimitInPercent = limitOperatingInPercent;
				}
				// The result scales SCN by the capped percentage; e.g. SCN 800 and cappedLimitInPercent 50 gives
				// 400.
				result = GetSCN(a_nMediumID) * cappedLimitInPercent / 100.0;
			}
			return result;
		}

		protected override double GetDP(int a_nMediumID, double a_h)
		{
			CMedium310 medium = getMedium310(a_nMediumID);
			return medium.GetDP(a_h, container.GetH(), container300.Hs);
		}

		public override double getReferenceHeight(int a_nMedium)
		{
			double result = base.getReferenceHeight(a_nMedium);
			CMedium310 medium = getMedium310(a_nMedium);
			// Without MCN, and when the medium limit is below the container limit, the height is
			// taken from the filling-height lookup instead of the base value. For example, V 10,
			// factor 1 and limit 50 query GetFillingHeight(5).
			if (!container300.IsMCN() && (double)medium.limitInPercent < (double)container300.limitVolumeInPercent)
			{
				double volume = container.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor();
				result = container.GetFillingHeight((double)medium.limitInPercent * volume / 100.0);
			}
			return result;
		}

		protected override double GetSCN(int a_nMediumID)
		{
			double result = 0.0;
			double limitInPercent = container.limitVolumeInPercent;
			CMedium310 medium = getMedium310(a_nMediumID);
			// Takes the smaller of the two limits, so a medium limit of 60 against a container
			// limit of 90 yields MCN × 0.60.
			if (limitInPercent > medium.limitInPercent)
			{
				limitInPercent = (int)medium.limitInPercent;
			}
			result = GetMCN(a_nMediumID) * limitInPercent / 100.0;
			return result;
		}

		internal override void updateMediumData(IList<ITreeItem> a_params, ref int a_nOffset)
		{
			int intValue = a_params[a_nOffset].intValue;
			a_nOffset++;
			CMedium310 medium = getMedium310(intValue);
			double limitInPercent = medium.limitInPercent;
			if (container.IsMCN())
			{
				int limitOperatingInPercent = (int)((double)container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
				// Starts from the medium limit and lowers it when the density ratio gives a
				// smaller percentage. The mix density is then recomputed from the resulting
				// integer.
				medium.limitOperatingInPercent = (int)limitInPercent;
				if ((double)limitOperatingInPercent < limitInPercent)
				{
					medium.limitOperatingInPercent = limitOperatingInPercent;
				}
				medium.RRho_FL_mix = medium.RRho_FL * (double)medium.limitOperatingInPercent / (double)container.limitVolumeInPercent;
			}
			else
			{
				// Normalises the density ratio by the medium's share of the container limit, then
				// caps the result at 100. The next step inverts the same formula to realign the
				// mix density.
				int limitOperatingInPercent = (int)(100.0 * (double)container.limitVolumeInPercent * medium.RRho_FL_mix / limitInPercent / medium.RRho_FL + 0.01);
				medium.limitOperatingInPercent = 100;
				if ((double)limitOperatingInPercent < 100.0)
				{
					medium.limitOperatingInPercent = limitOperatingInPercent;
				}
				medium.RRho_FL_mix = medium.RRho_FL * (double)medium.limitOperatingInPercent * limitInPercent / container.limitVolumeInPercent / 100.0;
			}
			medium.setInfoData(GetMCN(intValue), GetSCN(intValue), GetUCW(intValue), GetDP(intValue, 0.0), GetDP(intValue, getReferenceHeight(intValue)));
			medium.UpdateData(a_params, ref a_nOffset);
		}

		/// <summary>
		/// Returns the container limit in MCN mode. Otherwise it returns 100 × container limit /
		/// medium limit; for example, 80 and 40 give 200, and a medium limit of 0 gives infinity.
		/// </summary>
		internal double getRate(int a_nMedium)
		{
			double limitVolumeInPercent = container300.limitVolumeInPercent;
			if (container300.IsMCN())
			{
				return limitVolumeInPercent;
			}
			CMedium310 medium = getMedium310(a_nMedium);
			return 100.0 * limitVolumeInPercent / medium.limitInPercent;
		}
	}
}
