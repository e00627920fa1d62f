/*
 * Holds inclusive numeric ranges and two static tables of them, one named for HR and one for COIL,
 * plus a comparer that orders ranges by start and then by end. Entries are listed out of order,
 * and some overlap or share a start, such as 99 to 127 and 99 to 129. Any lookup must therefore
 * not assume ascending order unless the list is first sorted with Compare.
 */
using System.Collections.Generic;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// A range whose start and end are both inclusive and fixed at construction.
    /// </summary>
    class BlockRange
    {
        public BlockRange(int st, int en)
        {
            start = st;
            end = en;
        }


        public int start { get; }
        public int end { get; }

        /// <summary>
        /// For example, (10,43) contains 10 and 43 but not 44.
        /// </summary>
        public bool Contains(int elem)
        {
            return (elem >= start) && (elem <= end); 
        }

        /// <summary>
        /// True when the whole span st to en lies inside; (10,43) holds 12 to 20 but not 40 to 50.
        /// The method does not check st against en.
        /// </summary>
        public bool Contains(int st, int en)
        {
            return (st >= start) && (en <= end);
        }
    }

    class Konstants
    {
        /// <summary>
        /// Fits Comparison&lt;BlockRange&gt; for List.Sort: (99,127) against (99,129) gives -2, so
        /// the shorter range comes first. The subtraction cannot overflow for values as small as
        /// these tables hold.
        /// </summary>
        public static int Compare(BlockRange x, BlockRange y) 
        {
            if (x.start != y.start)
            {
                return x.start - y.start;
            }
            else
            {
               return  x.end - y.end ;
            }
        }

        /// <summary>
        /// Static and mutable, so sorting or editing it in place changes it for every user in the
        /// process.
        /// </summary>
        public static List<BlockRange> HR_Blocks = new List<BlockRange>
        {
            new BlockRange(1,7),
            new BlockRange(10,43),
            new BlockRange(51,60),
            new BlockRange(70,86),
            new BlockRange(99,127),
            new BlockRange(99,129),
            new BlockRange(130,142),
            new BlockRange(143,156),
            new BlockRange(160,167),
            new BlockRange(201,215),
            new BlockRange(250,253),
            new BlockRange(300,320),
            new BlockRange(500,513),
            new BlockRange(700,712),
            new BlockRange(900,947),
            new BlockRange(1000,1050),
            new BlockRange(1052,1072),
            new BlockRange(1090,1096),
            new BlockRange(1100,1105),
            new BlockRange(1200,1250),
            new BlockRange(1252,1272),
            new BlockRange(1400, 1450),
            new BlockRange(1452, 1472),
            new BlockRange(1453, 1471),
            new BlockRange(1800, 1809),
            new BlockRange(1810, 1813),
            new BlockRange(1826, 1850),
            new BlockRange(1852, 1871),
            new BlockRange(1900,1903),
            new BlockRange(2000,2003),
            new BlockRange(2200, 2204),
            new BlockRange(2400,2403),
            new BlockRange(3000, 3041),
            new BlockRange(3042, 3083),
            new BlockRange(3084, 3125),
            new BlockRange(3126, 3167),
            new BlockRange(3168, 3209),
            new BlockRange(3210, 3251),
            new BlockRange(3252, 3293),
            new BlockRange(3294, 3335),
            new BlockRange(3336, 3377),
            new BlockRange(3500, 3549),
            new BlockRange(4000, 6047),
            new BlockRange(6100, 6101),
            new BlockRange(6102, 6199),
            new BlockRange(6200, 6204),
            new BlockRange(6300, 6399),
            new BlockRange(6400, 6433),
            new BlockRange(6470, 6488),
            new BlockRange(6490, 9999),
            new BlockRange(10000, 10254),
            new BlockRange(10800, 10820),
            new BlockRange(11000, 11033),
            new BlockRange(11000, 11021),
            new BlockRange(11100, 11150),
            new BlockRange(11152, 11172),
            new BlockRange(11200, 11250),
            new BlockRange(11252, 11272),
            new BlockRange(11300, 11350),
            new BlockRange(11352, 11372),
            new BlockRange(20000, 29999),
            new BlockRange(50000, 53648),
            new BlockRange(50000, 52624),
            new BlockRange(56000, 56100),
            new BlockRange(56200, 56203),
            new BlockRange(60000, 62400),
            new BlockRange(60000, 60019),
            new BlockRange(60000, 60031),
            new BlockRange(63000, 63249),
            new BlockRange(63800, 63863),
        };

        /// <summary>
        /// Like HR_Blocks, it is out of order in places: 501 to 528 follows 924 to 947, and 4000 to
        /// 4006 follows 4200 to 4211. A first-match scan therefore sees the listed order, not a
        /// sorted one.
        /// </summary>
        public static List<BlockRange> COIL_Blocks = new List<BlockRange>
        {
            new BlockRange(1,9),
            new BlockRange(10,21),
            new BlockRange(22,23),
            new BlockRange(24,40),
            new BlockRange(57,71),
            new BlockRange(88,114),
            new BlockRange(116,124),
            new BlockRange(130,152),
            new BlockRange(153,172),
            new BlockRange(176,215),
            new BlockRange(222,238),
            new BlockRange(245,245),
            new BlockRange(246,299),
            new BlockRange(300,309),
            new BlockRange(322,338),
            new BlockRange(400,423),
            new BlockRange(424,447),
            new BlockRange(500,523),
            new BlockRange(524,547),
            new BlockRange(600,623),
            new BlockRange(624,647),
            new BlockRange(700,723),
            new BlockRange(724,747),
            new BlockRange(800,823),
            new BlockRange(824,847),
            new BlockRange(900,923),
            new BlockRange(924,947),
            new BlockRange(501, 528),
            new BlockRange(998, 1010),
            new BlockRange(1017, 1019),
            new BlockRange(1025, 1046),
            new BlockRange(1024, 1047),
            new BlockRange(1200, 1209),
            new BlockRange(1212, 1213),
            new BlockRange(1217, 1219),
            new BlockRange(1224, 1247),
            new BlockRange(1224, 1238),
            new BlockRange(1400, 1409),
            new BlockRange(1412, 1413),
            new BlockRange(1417, 1419),
            new BlockRange(1424, 1438),
            new BlockRange(1424, 1447),
            new BlockRange(1800, 1812),
            new BlockRange(1825, 1845),
            new BlockRange(1824, 1847),
            new BlockRange(2100, 2123),
            new BlockRange(2124, 2147),
            new BlockRange(2200, 2223),
            new BlockRange(2224, 2247),
            new BlockRange(2300, 2323),
            new BlockRange(2324, 2347),
            new BlockRange(3100, 3123),
            new BlockRange(3124, 3147),
            new BlockRange(3200, 3223),
            new BlockRange(3224, 3247),
            new BlockRange(3300, 3323),
            new BlockRange(3324, 3347),
            new BlockRange(4000, 4017),
            new BlockRange(4100, 4123),
            new BlockRange(4200, 4211),
            new BlockRange(4000, 4006),
            new BlockRange(4100, 4107),
            new BlockRange(4200, 4203),
            new BlockRange(6000, 6008),
            new BlockRange(9026,9027),
            new BlockRange(9900, 9914),
            new BlockRange(56000, 56009),
        };
    }
}
