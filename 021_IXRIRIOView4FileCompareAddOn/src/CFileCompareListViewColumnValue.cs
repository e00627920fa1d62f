/*
 * Holds one row's cell data for the compare column; the XAML template binds its text, foreground,
 * tooltip flag, node and value history.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace IXRIRIO.View4.FileCompareAddOn
{
    class CFileCompareListViewColumnValue
    {
        public string text { get; set; }
        public SolidColorBrush foreground { get; set; }

        public ITV4TreeNode treeNode { get; set; }

        public IList<KeyValuePair<DateTime, TConvertInResult>> values { get; set; }
        public bool hasToolTip { get; set; }
    }
}
