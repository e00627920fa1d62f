using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib
{
	/// <summary>Range - containing a start and an related end value</summary>
	public class CRange
	{
        /// <summary>End address of the range</summary>
		public uint endAddress { get; private set; }

        /// <summary>Range length</summary>
		public uint length { get { return (this.endAddress - this.startAddress) + 1; } }

        /// <summary>Start address of the range</summary>
		public uint startAddress { get; private set; }

		/// <summary>Constructor</summary>
		public CRange(uint a_nStartAddr, uint a_nEndAddr) { this.startAddress = a_nStartAddr; this.endAddress = a_nEndAddr; }

		/// <summary>Is <paramref name="a_range"/> overlapping with this range?</summary>
		/// <exception cref="System.ArgumentNullException">if a_range is null</exception>
		public Boolean isOverlappingWith(CRange a_range)
		{
			// Returns false only when one range lies wholly before the other; touching ends, for
			// example 0x00-0x0F and 0x0F-0x1F, count as overlapping.
			if (a_range == null) throw new ArgumentNullException("The range may not be null!");

			if (this.startAddress < a_range.startAddress)
			{
				if (this.endAddress < a_range.startAddress)
					return false;
			}
			else if (this.startAddress > a_range.endAddress && this.endAddress > a_range.endAddress)
				return false;
			return true;
		}

        /// <summary>Check if two ranges are equal</summary>
		public static Boolean Equals(CRange a_range1, CRange a_range2)
		{
			// Two null ranges are equal; a null and a non-null range are not.
			if (a_range1 == null && a_range2 == null)
				return true;
			if (a_range1 != null && a_range2 != null 
				&& a_range1.startAddress == a_range2.startAddress 
				&& a_range1.endAddress == a_range2.endAddress)
				return true;
			return false;
		}

        /// <summary>Is this range fitting into 'this' range?</summary>
		public Boolean fitRangeInMe(CRange a_rangeToFit)
		{
			if (a_rangeToFit != null && a_rangeToFit.startAddress >= this.startAddress && a_rangeToFit.endAddress <= this.endAddress)
				return true;
			return false;
		}

        /// <summary>Get string representation</summary>
		public override String ToString() { return "0x" + String.Format("{0:X4}", this.startAddress) + " - 0x" + String.Format("{0:X4}", this.endAddress); }
	}

	/// <summary>Class for providing a range layout for layered applications. E.g. Bootloader, Kernel and Application.</summary>
	public class CRangeLayout
	{
		/// <summary>Private constructor</summary>
		private CRangeLayout(CRange a_totalRange, IList<CRange> a_subRangesList)
		{
			this.totalRange = a_totalRange;
			this.subRangesList = a_subRangesList;
		}

        /// <summary>Sub range list</summary>
		public IList<CRange> subRangesList { get; private set; }

        /// <summary>Total range list</summary>
		public CRange totalRange { get; private set; }

		/// <summary>Factory method</summary>
		/// <param name="a_totalRange">total range of layout</param>
		/// <param name="a_subRangesList">sub ranges which exactly matches with the total range</param>
		public static CRangeLayout create(CRange a_totalRange, IList<CRange> a_subRangesList)
		{
			if (a_totalRange == null) throw new ArgumentNullException("The total range may not be null!");
			if (a_subRangesList == null || a_subRangesList.Count < 1) throw new ArgumentNullException("The sub ranges list may not be null or empty!");

			// Each sub range must lie inside the total range and must not overlap or duplicate any
			// other sub range.
			foreach (CRange subRange in a_subRangesList)
			{
				if (!a_totalRange.fitRangeInMe(subRange))
					throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("SubRangeDoesNotFitIntoDeviceRange"));

				validateSubRange(subRange, a_subRangesList);
			}

			return new CRangeLayout(a_totalRange, a_subRangesList);
		}

		/// <summary>Gets the range index for a range item</summary>
		/// <exception cref="System.ArgumentNullException">if the ranges are null</exception>
		/// <exception cref="System.ArgumentException">if the sub ranges does not concide with the total range or the two ranges contains each other</exception>
		public int getRangeIndex(CRange a_range)
		{
			if (a_range == null) throw new ArgumentNullException("The range may not be null!");
			if (!this.totalRange.fitRangeInMe(a_range)) throw new ArgumentException("The given range does not fit into the total range!");
			
			CRange currentSubRange;
			int result = -1;

			for (int i = 0; i < this.subRangesList.Count; i++)
			{
				currentSubRange = this.subRangesList[i];

				// Only an exact start match selects a sub range, and the first match is kept.
				if (result < 0 && a_range.startAddress == currentSubRange.startAddress)
				{
					result = i;
					// A range reaching past the start of the next sub range in list order is
					// refused; this relies on the list being sorted by start address.
					if (i + 1 < this.subRangesList.Count && a_range.endAddress > this.subRangesList[i + 1].startAddress)
						throw new ArgumentException("The given range violates a sub range!");
				}
			}

			if (result > -1)
				return result;
			else
				throw new ArgumentException("Could not determine range index!");
		}

		/// <summary>Is this range layout compatible to another?</summary>
		/// <exception cref="System.ArgumentNullException">If compare range layout is null</exception>
		public Boolean isCompatibleTo(CRangeLayout a_rangeLayoutToCompare)
		{
			if (a_rangeLayoutToCompare == null) throw new ArgumentNullException("The comparable range layout may not be null!");

			// The other layout's total range must contain this one, and every sub range here must
			// start where some sub range of the other layout starts; end addresses are not
			// compared.
			if (!a_rangeLayoutToCompare.totalRange.fitRangeInMe(this.totalRange))
				return false;

			Boolean temp = false;

			foreach (CRange subRange in this.subRangesList)
			{
				temp = false;
				
				foreach (CRange subRange2 in a_rangeLayoutToCompare.subRangesList)
				{
					if (subRange.startAddress == subRange2.startAddress)
					{
						temp = true;
						break;
					}
				}

				if (!temp)
					return false;
			}

			return true;
		}

		/// <summary>Check list of ranges for overlapping ranges</summary>
		/// <param name="a_subRanges">List of ranges to check for overlapping ranges</param>
		/// <exception cref="System.ArgumentException">if there are overlapping ranges in the list</exception>
		public static void validateRanges(List<CRange> a_subRanges)
		{
			foreach (CRange subRange in a_subRanges)
			{
				validateSubRange(subRange, a_subRanges);
			}
		}

		/// <summary>Check sub range for overlapping ranges</summary>
		/// <param name="a_subRange">Sub range to check for overlapping ranges</param>
		/// <param name="a_subRangesList">List of sub ranges, to check the sub range against</param>
		/// <exception cref="System.ArgumentException">if there is an overlapping range in the list</exception>
		private static void validateSubRange(CRange a_subRange, IList<CRange> a_subRangesList)
		{
			Boolean isInList = false;

			foreach (CRange subRange in a_subRangesList)
			{
				// The sub range finds itself in the list once; a second equal entry counts as a
				// duplicate.
				if (CRange.Equals(a_subRange, subRange))
				{
					if (isInList)
						throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("RangeLayoutMayNotContainSeveralIdenticalSubRanges"));

					isInList = true;
				}
				else if (a_subRange.isOverlappingWith(subRange))
					throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("SubRangesAreOverlapping"));
			}
		}
	}
}
