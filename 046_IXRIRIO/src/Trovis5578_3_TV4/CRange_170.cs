/*
 * Holds an inclusive day range from m_begin to m_end. It offers intersection, union, a containment
 * test, and conversion to and from the "begin:end" text the time functions store. Callers reject
 * ranges outside the year by intersecting with 1..366 and testing IsRangeEmpty.
 */
using System;

using IXRIRIO;
using IXRIRIO.GalvaVio;
using IXRIRIO.CoreObjects;
using Trovis55xxGUIs = IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.Trovis5578_3_TV4;

using static IXRIRIO.Trovis5575_TV4.CGlobals;
using static IXRIRIO.Trovis5578_2_TV4.Utility;

public class CRange_170
{
    public int m_begin;
    public int m_end;

    public CRange_170(int begin = 400, int end = 400) { m_begin = begin; m_end = end; }

    public CRange_170(ref CRange_170 rangeSrc) { Copy(rangeSrc); }

    /// <summary>
    /// Text without a colon yields 0:0. Otherwise both sides of the first colon are parsed, and
    /// non-numeric text makes Convert.ToInt32 throw.
    /// </summary>
    public CRange_170(string strRange) {
        int index = strRange.IndexOf(':');
        m_begin = (index < 0) ? 0 : Convert.ToInt32(strRange.Substring(0, index));
        m_end = (index < 0) ? 0 : Convert.ToInt32(strRange.Substring(index + 1));
    }

    public bool IsRangeEmpty() { return m_begin == VALUE_EMPTY && m_end == VALUE_EMPTY; }

    /// <summary>
    /// Disjoint ranges give VALUE_EMPTY on both ends; otherwise the overlap is returned. Example:
    /// 1..366 with 300..400 passes both disjoint tests and both containment tests, and reaches the
    /// case that returns 300..366.
    /// </summary>
    public CRange_170 IntersectRange(CRange_170 r) {
        if (m_end < r.m_begin) {
            return new CRange_170(VALUE_EMPTY, VALUE_EMPTY);
        }
        if (r.m_end < m_begin) {
            return new CRange_170(VALUE_EMPTY, VALUE_EMPTY);
        }
        if (m_begin <= r.m_begin && m_end >= r.m_end) {
            return new CRange_170(r.m_begin, r.m_end);
        }
        if (r.m_begin <= m_begin && r.m_end >= m_end) {
            return new CRange_170(m_begin, m_end);
        }
        if (m_begin <= r.m_begin) {
            return new CRange_170(r.m_begin, m_end);
        }
        if (r.m_end >= m_begin) {
            return new CRange_170(m_begin, r.m_end);
        }
        return new CRange_170(VALUE_EMPTY, VALUE_EMPTY);
    }

    public CRange_170 UnionRange(CRange_170 r) {
        return new CRange_170(begin: Math.Min(m_begin, r.m_begin), end: Math.Max(m_end, r.m_end));
    }

    public CRange_170 Copy(CRange_170 r) {
        m_begin = r.m_begin;
        m_end = r.m_end;
        return this;
    }

    public bool IsInRange(int value) {
        if (m_begin > value) {
            return false;
        }
        if (m_end < value) {
            return false;
        }
        return true;
    }

    public bool GetRange(ref string strRange) {
        strRange = $"{m_begin}:{m_end}";
        return true;
    }
}
