/*
 * Keeps a boolean flag per tree item in a static dictionary and uses it to choose how a range text
 * is built for a pair of items. The nested logic class marks the first item as computed and hidden
 * and the second as editable, and checkKTRangeWithFlag returns either a single-value range from
 * the first item or the second item's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonTools3
{
    public static class CKTRangeInvalidFlag
    {
        /// <summary>
        /// Shared across the process; entries are only added or overwritten here, never removed.
        /// </summary>
        private static Dictionary<ITreeItem, Boolean> m_flagDict = new Dictionary<ITreeItem, Boolean> ();

        public static void setKTFlag ( this ITreeItem a_treeItem , Boolean a_bSet )
        {
            m_flagDict[a_treeItem] = a_bSet;
        }

        public static string checkKTRangeWithFlag ( IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo )
        {
            // Only a stored true flag for the first item picks the single-value range; a missing
            // or false entry falls through to the second item's Value.
            if (m_flagDict.ContainsKey(a_data[0]))
            {
                if (m_flagDict[a_data[0]] == true)
                {
                    // "r" with invariant culture gives round-trippable text, e.g. 2.5 becomes
                    // "2.5..2.5".
                    return a_data[0].doubleValue.ToString("r", CultureInfo.InvariantCulture) + ".." + a_data[0].doubleValue.ToString("r", CultureInfo.InvariantCulture);
                }
            }

            return a_data[1].Value;
        }

        public static class CKTLogicClass
        {
            public static Boolean eineKTPrePostIrgendwasMethode ( IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo )
            {
                setKTFlag(a_data[0], false);        //1 berechne aus 2
                setKTFlag(a_data[1], true);         //2 tasten

                a_data[0].parameterFlags &= ~TParameterFlags.IsWritable;            //0 nie editierbar
                a_data[0].parameterFlags &= ~TParameterFlags.IsVisualizable;            //0 nie editierbar
                a_data[0].parameterFlags |= TParameterFlags.HIDE_PARAMETER_EDIT;    //0 Bearbeitung ausblenden
              
                a_data[1].parameterFlags |= TParameterFlags.IsWritable;             //1 immer editierbar
                a_data[1].parameterFlags |= TParameterFlags.IsVisualizable;             //1 immer editierbar
                a_data[1].parameterFlags &= ~TParameterFlags.HIDE_PARAMETER_EDIT;   //1 immer sichtbar
                return true;
            }
        }
    }
}
