/*
 * Supplies static functions that take their arguments as a positional list of tree items. Each
 * either computes a string result or writes values back into the listed items. Numeric results are
 * rendered as round-trip strings, and the range functions return text of the form start..end.
 * Several functions read a count first and then walk a cursor through fixed-size tuples, so the
 * count and the list layout must agree or every later tuple is misread. The message box part lets
 * a caller queue a showMessageBox operation, return, and be called again with the collected
 * results, where a message index selects which result to check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonTools3
{
    /// <summary>
    /// Each function reads its inputs by position from the item list. Numeric results use the "r"
    /// format with invariant number info, so they always carry a dot as decimal separator and parse
    /// back to the same double.
    /// </summary>
    public class CMath
    {
        #region Visibility
        
        /// <summary>
        /// Casts the first item to IBaseParameter, so a different item type throws
        /// InvalidCastException. The result is true when at least one child node of its current
        /// tree node is visible, and false when there are no children.
        /// </summary>
        public static bool visibleIfChildVisible(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            return ((IBaseParameter)a_data[0]).currentTreeNode.childNodes.Any(tn => tn.isItemVisible);
        }       
        #endregion
        #region Math
        /// <summary>
        /// Clamps each listed item in place and leaves its arguments before the items untouched.
        /// Example: min 0, max 100, count 2, values -5 and 150 become 0 and 100. If min exceeds
        /// max, a low value ends at max, because the second check runs after the first has raised
        /// it.
        /// </summary>
        public static CSimpleActionResult MathTruncateSetEx (IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation>a_delayedOperations)
        {
            //---------------------------------------
            //  arguments:
            //  double minVal
            //  double maxVal
            //  int    ParamCount
            //  then n*(Parameters)
            //---------------------------------------
            int iArgIterator = 0;

            double minVal = a_data[iArgIterator].doubleValue;
            ++iArgIterator;

            double maxVal = a_data[iArgIterator].doubleValue;
            ++iArgIterator;

            int nParamCount = a_data[iArgIterator].intValue;
            ++iArgIterator;

            // The count comes from the data, so the list must hold at least three plus that many
            // items; reading past its end throws.
            for (int i = 0; i < nParamCount; ++i)
            {
                if (a_data[iArgIterator].doubleValue < minVal)
                {
                    a_data[iArgIterator].doubleValue = minVal;
                }
                if (a_data[iArgIterator].doubleValue > maxVal)
                {
                    a_data[iArgIterator].doubleValue = maxVal;
                }
                ++iArgIterator;
            }
            return true;
        }
        /// <summary>
        /// Same clamp as MathTruncateSetEx but for a single value, and nothing is written back.
        /// Example: value 12, min 0, max 10 returns "10".
        /// </summary>
        public static string MathLimit(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            double dVAlue = a_data[0].doubleValue;
            double dMin = a_data[1].doubleValue;
            double dMax = a_data[2].doubleValue;

            if (dVAlue < dMin)
            {
                dVAlue = dMin;
            }
            if (dVAlue > dMax)
            {
                dVAlue = dMax;
            }

            return dVAlue.ToString("r", NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Sums every item, so an empty list returns "0".
        /// </summary>
        public static string MathADD(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = 0;
            foreach(ITreeItem item in a_list)
            {
                val += item.doubleValue;
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Subtracts every later item from the first. Example: 10, 3, 2 returns "5". A single item
        /// is returned unchanged, and an empty list throws on index 0.
        /// </summary>
        public static string MathSUB(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = a_list[0].doubleValue;
            for (int i = 1; i < a_list.Count; ++i)
            {
                val -= a_list[i].doubleValue;
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Only the first item is used; any further items are ignored.
        /// </summary>
        public static string MathABS(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = a_list[0].doubleValue;
            return (Math.Abs(val)).ToString("r", NumberFormatInfo.InvariantInfo);
        }


        /// <summary>
        /// Linear scan keeping the larger value. A NaN first item stays the result, since no
        /// comparison with NaN is true.
        /// </summary>
        public static string MathMAX(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = a_list[0].doubleValue;
            for (int i = 1; i < a_list.Count; ++i)
            {
                if(val < a_list[i].doubleValue)
                {
                    val = a_list[i].doubleValue;
                }
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Mirror of MathMAX with the comparison reversed, so the smallest value wins.
        /// </summary>
        public static string MathMIN(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = a_list[0].doubleValue;
            for (int i = 1; i < a_list.Count; ++i)
            {
                if (val > a_list[i].doubleValue)
                {
                    val = a_list[i].doubleValue;
                }
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }


        /// <summary>
        /// Writes one value into a counted group of items, once per tuple. Example: 2, 1, 5.0, A,
        /// 2, 7.5, B, C sets A to 5 and both B and C to 7.5.
        /// </summary>
        public static CSimpleActionResult MathSETEx(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Arguments:
            // int a_nTableSize
            // tuple list (a_nTableSize times):
            // [arg i+0] int number of list items to write
            // [arg i+1] double value to write
            // [arg i+2] objectlist with some length to update (typically connected to nParams info)
            int nTableSize = a_data[0].intValue;
            // The cursor j carries across tuples, so each group length decides where the next
            // tuple starts.
            int j = 1;
            for (int i = 0; i < nTableSize; ++i)
            {
                int nParamsLen = a_data[j].intValue;
                ++j;
                double dVAlue = a_data[j].doubleValue;
                ++j;
                for (int k = 0; k < nParamsLen; ++k)
                {
                    a_data[j].doubleValue = dVAlue;
                    ++j;
                }
            }
            return true;
        }
        /// <summary>
        /// Each tuple takes five items: test value, minimum, maximum, source and target. The range
        /// check is inclusive at both ends. Example: 1, 5, 0, 10, S, T copies S into T because 0
        /// &lt;= 5 &lt;= 10.
        /// </summary>
        public static CSimpleActionResult MathSetCondInRange(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Arguments (all doubles):
            // int a_nTableSize 
            // tuple list
            // [arg i+1] double value condition given
            // [arg i+2] double minimum for condition 
            // [arg i+3] double maximum for condition
            // [arg i+4] double value assign if condition is met
            // [arg i+5] item that receives the value if condition is met

            int nTableSize = a_data[0].intValue;
            int j = 1;
            for (int i = 0; i < nTableSize; ++i)
            {
                double dComparison = a_data[j].doubleValue;
                ++j;
                double dMin = a_data[j].doubleValue;
                ++j;
                double dMax = a_data[j].doubleValue;
                ++j;
                // The cursor now points at the source item, with the target right after it.
                if ((dComparison >= dMin) && (dComparison <= dMax))
                {
                    // Copies the string Value rather than doubleValue, so the source text is
                    // passed on as it is.
                    a_data[j+1].Value = a_data[j].Value;
                }
                // Skips the source and target whether or not the condition held, which keeps later
                // tuples aligned.
                j += 2;
            }
            return true;
        }
        /// <summary>
        /// Starts from 1, so an empty list returns "1".
        /// </summary>
        public static string MathMUL(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = 1;
            foreach (ITreeItem item in a_list)
            {
                val *= item.doubleValue;
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Divides the first item by each later one in turn. Example: 100, 4, 5 returns "5". A zero
        /// divisor gives infinity or NaN under double rules instead of an exception.
        /// </summary>
        public static string MathDIV(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            double val = a_list[0].doubleValue;
            for (int i = 1; i < a_list.Count; ++i)
            {
                val /= a_list[i].doubleValue;
            }
            return val.ToString("r", NumberFormatInfo.InvariantInfo);
        }

        #endregion
        #region String
        /// <summary>
        /// Concatenates the Value strings in list order. An empty list throws on index 0.
        /// </summary>
        public static string StringAdd(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            string val = a_list[0].Value;
            for (int i = 1; i < a_list.Count; ++i)
            {
                val += a_list[i].Value;
            }
            return val; 
        }

        /// <summary>
        /// Layout: key, pair count, then key/name pairs, then a default name as the last item. The
        /// first pair whose key equals the key exactly wins. Example: 2, 2, 1, A, 2, B, ? returns
        /// "B", while key 3 returns "?".
        /// </summary>
        public static string getNameFromValue(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string strResult = a_data[a_data.Count-1].Value;
            double dIndex = a_data[0].doubleValue;
            int  nLen = a_data[1].intValue;
            int j = 2;
            for (int i = 0; i < nLen; ++i)
            {
                if (a_data[j].doubleValue == dIndex)
                {
                    strResult = a_data[j + 1].Value;
                    break;
                }               
                j += 2;
            }
            return strResult;
        }

        /// <summary>
        /// Layout: parameter, base offset, pair count, key/id pairs, then a top offset as the last
        /// item. The two offsets are added to the parameter id to index
        /// currentParameterTable.parameters, and the int values found there are the keys searched
        /// for.
        /// </summary>
        public static string getParameterValueWithOffsetAndMapping(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {

            if (!(a_data[0] is IBaseParameter))
            {
                throw new ArgumentException("Das erste Argument muss ein Verweis auf einen Parameter sein!");
            }
            // Example: id 100 with offsets 1 and 2 reads parameters 101 and 102. If these hold 7
            // and 3, pairs (3,30),(7,70) first record 30 for the top match and then return "70"
            // for the base match.
            int paramBaseId = ((IBaseParameter)a_data[0]).id;
            int valBase = ((ITreeItem)a_info.getDatabase().currentParameterTable.parameters[paramBaseId + a_data[1].intValue]).intValue;
            int valTop = ((ITreeItem)a_info.getDatabase().currentParameterTable.parameters[paramBaseId + a_data[a_data.Count - 1].intValue]).intValue;
            int strIDResult = 0;
            
            int iLen = a_data[2].intValue;
            int j = 3;
            // A base match returns at once, while a top match is only remembered. The last top
            // match is kept, so a base match anywhere takes precedence, and "0" is returned when
            // nothing matches.
            for (int i = 0; i < iLen; ++i)
            {
                if (a_data[j].intValue == valBase)
                {
                    return a_data[j + 1].intValue.ToString();
                }
                if (a_data[j].intValue == valTop)
                {
                    strIDResult = a_data[j + 1].intValue;
                }
                j += 2;
            }
            return strIDResult.ToString();
        }
        /// <summary>
        /// Looks up the parameter's own id in key/id pairs. The first match returns its mapped id
        /// as text; otherwise the Value of the last item serves as the default.
        /// </summary>
        public static string getIconID(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {

            // Throws ArgumentException before any lookup when the first item is not an
            // IBaseParameter.
            if (!(a_data[0] is IBaseParameter))
            {
                throw new ArgumentException("Das erste Argument muss ein Verweis auf einen Parameter sein!");
            }
            int paramBaseId = ((IBaseParameter)a_data[0]).id;
            
            int iLen = a_data[1].intValue;
            int j = 2;
            for (int i = 0; i < iLen; ++i)
            {
                if (a_data[j].intValue == paramBaseId)
                {
                    return a_data[j + 1].intValue.ToString();
                }                
                j += 2;
            }
            return a_data[(a_data.Count - 1)].Value;
        }

        #endregion
    }

    /// <summary>
    /// Static members build and evaluate delayed showMessageBox operations. Instances forward
    /// directly to a message box provider taken from the application info.
    /// </summary>
    public class CMessageBox
    {
        #region delayed
        /// called from SSL call ->show Text
        public static CDelayedActionResult showDelayedMessageBox(string a_strText
                                                          , IList<IDelayedOperation> a_delayedOperations
                                                          , int a_nMessageIndex = 0)
        {
            // Shorter overloads fill the gaps with a null description and title, OK button, no
            // icon and Button1 as default. They all end in the eight-argument overload below.
            return showDelayedMessageBox(a_strText, null, null, TV4Interfaces.ProviderMessageBoxButtons.OK
                , TV4Interfaces.ProviderMessageBoxIcon.None, TV4Interfaces.ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, a_nMessageIndex);

        }
        /// called from SSL call ->show Text Caption Button
        public static CDelayedActionResult showDelayedMessageBox(string a_strText
                                                          , string a_strTitle
                                                          , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                                          , IList<IDelayedOperation> a_delayedOperations
                                                          , int a_nMessageIndex = 0)
        {
            return showDelayedMessageBox(a_strText, null, a_strTitle, a_buttons,
                TV4Interfaces.ProviderMessageBoxIcon.None, TV4Interfaces.ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, a_nMessageIndex);
        }
        /// called from SSL call ->show Text Caption Button Icon
        public static CDelayedActionResult showDelayedMessageBox(string a_strText
                                                          , string a_strTitle
                                                          , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                                          , TV4Interfaces.ProviderMessageBoxIcon a_icon
                                                          , IList<IDelayedOperation> a_delayedOperations
                                                          , int a_nMessageIndex = 0)
        {
            return showDelayedMessageBox(a_strText, null, a_strTitle, a_buttons,
                a_icon, TV4Interfaces.ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, a_nMessageIndex);
        }
        /// called from SSL call ->show Text Caption Button Icon DefaultButton
        public static CDelayedActionResult showDelayedMessageBox(string a_strText
                                                          , string a_strTitle
                                                          , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                                          , TV4Interfaces.ProviderMessageBoxIcon a_icon
                                                          , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton
                                                          , IList<IDelayedOperation> a_delayedOperations
                                                          , int a_nMessageIndex = 0)
        {
            // Passes null as the description, since this overload has no parameter for it.
            return showDelayedMessageBox(a_strText, null, a_strTitle, a_buttons,
                a_icon, a_defaultButton, a_delayedOperations, a_nMessageIndex);
        }

        /// Adds a message box to the delayed execution and specifies the result accordingly
        public static void addDelayedMessageBox(string a_strText
                                       , string a_strDescText
                                       , string a_strTitle
                                       , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                       , TV4Interfaces.ProviderMessageBoxIcon a_icon
                                       , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton
                                       , CDelayedActionResult a_result)
        {
            // Unlike showDelayedMessageBox, this does not check for earlier results. It appends
            // another description to the given result and marks it delayed, so repeated calls
            // queue several boxes in one result.
            a_result.delayedPropertyStore.Add(createDelayedMsgBoxDesc(a_strText, a_strDescText, a_strTitle, a_buttons, a_icon, a_defaultButton));
            a_result.result = TResult.delayed;

        }

        /// This method creates a delayed operation
        private static CDelayedOperationDesc createDelayedMsgBoxDesc(string a_strText
                                                                   , string a_strDescText
                                                                   , string a_strTitle
                                                                   , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                                                   , TV4Interfaces.ProviderMessageBoxIcon a_icon
                                                                   , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton)
        {
            CDelayedOperationDesc desc = new CDelayedOperationDesc();

            // The argument array is positional, as the index comments mark, so changing the order
            // changes what each position carries.
            desc.operationName = "showMessageBox";
            desc.operationArguments = new object[]
                {
                      a_strText               //0
                    , a_strDescText           //1
                    , a_strTitle              //2
                    , a_buttons               //3
                    , a_icon                  //4
                    , a_defaultButton         //5
                };
            return desc;
        }

        //internal function that handles data
        public static CDelayedActionResult showDelayedMessageBox(string a_strText
                                                            , string a_strDescText
                                                            , string a_strTitle
                                                            , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                                                            , TV4Interfaces.ProviderMessageBoxIcon a_icon
                                                            , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton
                                                            , IList<IDelayedOperation> a_delayedOperations
                                                            , int a_nMessageIndex = 0)
        {
            // a_delayedOperations holds the operations completed so far. If none exists yet at the
            // index, the box has not been shown, and a new description is queued through
            // CDelayedActionResult.delay. Example: first call with index 0 and an empty list
            // queues the box; the next call, holding Yes at results[0], returns ok(1).
            if (a_delayedOperations.Count <= a_nMessageIndex)
            {
                return CDelayedActionResult.delay(a_delayedOperations
                                                , createDelayedMsgBoxDesc(a_strText, a_strDescText, a_strTitle, a_buttons, a_icon, a_defaultButton));
            }
           
            else if (((TV4Interfaces.ProviderMessageBoxResultEx)a_delayedOperations[a_nMessageIndex].results[0] == TV4Interfaces.ProviderMessageBoxResultEx.OK)
                    || ((TV4Interfaces.ProviderMessageBoxResultEx)a_delayedOperations[a_nMessageIndex].results[0] == TV4Interfaces.ProviderMessageBoxResultEx.Retry)
                    || ((TV4Interfaces.ProviderMessageBoxResultEx)a_delayedOperations[a_nMessageIndex].results[0] == TV4Interfaces.ProviderMessageBoxResultEx.Yes))
            {
                // Passes on the next index, so a following box in the same action can be checked
                // at that position.
                return CDelayedActionResult.ok(a_nMessageIndex + 1);
            }
                
            else
            {
                return CDelayedActionResult.abort();
            }
        }
        
        #endregion
        /// <summary>
        /// Taken from the application info under the key "MessageBoxProvider". A null lookup passes
        /// the cast and only fails at the first Show call.
        /// </summary>
        private TV4Interfaces.IMessageBoxProvider m_provider;

        private CMessageBox(IApplicationInfo a_appInfo)
        {
            m_provider = (TV4Interfaces.IMessageBoxProvider)a_appInfo.getAdditionalValue("MessageBoxProvider");
        }

        /// <summary>
        /// Builds a new instance on every call, so the provider is looked up again each time.
        /// </summary>
        public static CMessageBox get(IApplicationInfo a_appInfo)
        {
            return new CMessageBox(a_appInfo);
        }

        /// <summary>
        /// Each Show overload forwards its arguments unchanged to the provider and returns its
        /// answer.
        /// </summary>
        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText)
        {
            return m_provider.Show(a_strText);
        }

        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
        {
            return m_provider.Show(a_strText, a_strCaption);
        }

        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption
                        , TV4Interfaces.ProviderMessageBoxButtons a_buttons)
        {
            return m_provider.Show(a_strText, a_strCaption, a_buttons);
        }

        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption
                        , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                        , TV4Interfaces.ProviderMessageBoxIcon a_icon)
        {
            return m_provider.Show(a_strText, a_strCaption, a_buttons, a_icon);
        }

        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption
                        , TV4Interfaces.ProviderMessageBoxButtons a_buttons
                        , TV4Interfaces.ProviderMessageBoxIcon a_icon
                        , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return m_provider.Show(a_strText, a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption
            , TV4Interfaces.ProviderMessageBoxButtons a_buttons
            , TV4Interfaces.ProviderMessageBoxIcon a_icon
            , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return m_provider.Show(a_strText, a_strDesc, a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        /// <summary>
        /// The exception overloads return no answer.
        /// </summary>
        public void Show(Exception a_exception)
        {
            m_provider.Show(a_exception);
        }

        public void Show(string a_strError, Exception a_exception)
        {
            m_provider.Show(a_strError, a_exception);
        }

        /// <summary>
        /// Forwards custom button texts, the not-show-again text and the translated descriptions as
        /// given.
        /// </summary>
        public TV4Interfaces.ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption
            , string[] a_strButtonText
            , TV4Interfaces.ProviderMessageBoxIcon a_icon
            , TV4Interfaces.ProviderMessageBoxDefaultButton a_defaultButton
            , string a_strNotShowAgainDesc
            , ICollection<KeyValuePair<string, string>> a_translatedDesc)
        {
            return m_provider.Show(a_strText, a_strDescText, a_strCaption, a_strButtonText, a_icon, a_defaultButton, a_strNotShowAgainDesc, a_translatedDesc);
        }
    }

    /// <summary>
    /// Builds range strings of the form start..end from positional arguments.
    /// </summary>
    public class CRange
    {
        /// <summary>
        /// Layout: current value, pair count, then start/end pairs. The first pair is the default;
        /// if the current value lies outside it, the remaining pairs are searched in order.
        /// Example: 15 with (0,10),(11,20) returns "11..20", and 25 falls back to "0..10".
        /// </summary>
        public static string RangeMultiple(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int j = 0;

            double dCurrentVAlue = 0;
            // A Value of exactly "---" leaves the current value at 0 instead of reading
            // doubleValue.
            if (a_data[j].Value != "---")
            {
                dCurrentVAlue = a_data[j].doubleValue; // actual start value
            }
            
            ++j;
            int nLength = a_data[j].intValue; // list are length
            ++j;
            // A count below 1 skips straight to the ArgumentException at the end.
            if(nLength >= 1)
            {
                //first pair becomes default
                double dDefaultStart = a_data[j].doubleValue; // a range start
                ++j;
                double dDefaultEnd = a_data[j].doubleValue; // a range end
                ++j;

                if ((dCurrentVAlue < dDefaultStart) || (dCurrentVAlue > dDefaultEnd))
                {
                    // find range where currentvalue fits in
                    for (int i = 2; i <= nLength; ++i)
                    {
                        double dRangeStart = a_data[j].doubleValue;
                        ++j;
                        double dRangeEnd = a_data[j].doubleValue;
                        ++j;

                        if ((dCurrentVAlue >= dRangeStart) && (dCurrentVAlue <= dRangeEnd))
                        {
                            dDefaultStart = dRangeStart;
                            dDefaultEnd = dRangeEnd;
                            break;
                        }
                    }
                }
                // return Default range
                return dDefaultStart.ToString("r", CultureInfo.InvariantCulture) + ".." + dDefaultEnd.ToString("r", CultureInfo.InvariantCulture);
            }
            throw new ArgumentException("Es müssen mind. 2 Ranges angegeben werden.");
        }

        /// <summary>
        /// Widens each end by the given percentage of the width. Example: 0..10 with 20 gives
        /// "-2..12". A negative percentage shrinks the range.
        /// </summary>
        public static string RangeExtendInPercent(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            double dRangeStart = a_data[0].doubleValue;
            double dRangeEnd = a_data[1].doubleValue;
            double dPercent = a_data[2].doubleValue;

            // The width is taken from the input values, so both new ends use the same amount.
            double dRangeStartNew = dRangeStart - (dRangeEnd - dRangeStart) * (dPercent / 100);
            double dRangeEndNew = dRangeEnd + (dRangeEnd - dRangeStart) * (dPercent / 100);

            // Restores start <= end when shrinking crosses over. Example: 0..10 with -60 gives 6
            // and 4, returned as "4..6".
            if (dRangeStartNew > dRangeEndNew)
            {
                double dHelp = dRangeEndNew;
                dRangeEndNew = dRangeStartNew;
                dRangeStartNew = dHelp;
            }
            
            // return Range
            return dRangeStartNew.ToString("r").Replace(",", ".") + ".." + dRangeEndNew.ToString("r").Replace(",", "."); ;
        }

        /// <summary>
        /// Grows the range just enough to include the current value. Example: 0..10 with 12 gives
        /// "0..12", and a value already inside leaves the range unchanged.
        /// </summary>
        public static string extendRangeToCurrentValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            double dRangeStart = a_data[0].doubleValue;
            double dRangeEnd = a_data[1].doubleValue;
            double dCurrentVAlue = a_data[2].doubleValue;

            if (dCurrentVAlue < dRangeStart)
            {
                dRangeStart = dCurrentVAlue;
            }
            if (dCurrentVAlue > dRangeEnd)
            {
                dRangeEnd = dCurrentVAlue;
            }

            // return Range
            return dRangeStart.ToString("r").Replace(",", ".") + ".." + dRangeEnd.ToString("r").Replace(",", ".");
        }

        /// <summary>
        /// Accepts only a netmask of leading one bits and returns it as a single-value range
        /// "v..v"; anything else gives "-1..-1". Example: 4294967040 has 24 set bits and equals the
        /// 24-bit mask, so it is returned. uint.Parse throws on text that is not an unsigned
        /// integer.
        /// </summary>
        public static string rangeIPv4NetworkMask(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            uint dVAlue = uint.Parse(a_data[0].Value);
            uint maskBit = dVAlue;
            int iMaskBits = 0;
            // Counts the set bits, regardless of position.
            while (maskBit > 0)
            {
                iMaskBits += ((int)maskBit & 1);
                maskBit = maskBit >> 1;
            }
            // 31 or 32 set bits are rejected here. For 32, 1u << 32 would act as 1u << 0, because
            // C# uses only the low five bits of the shift count.
            if (iMaskBits >= 31)
            {
                return "-1..-1";
            }                
            
            // Builds the expected mask of iMaskBits leading ones. A value with scattered bits,
            // such as one with 16 set bits that are not all at the top, differs from it and is
            // rejected.
            maskBit = (1u << iMaskBits) - 1u;
            // For 0 the shift count is 32, which acts as 0, so the value 0 matches and returns
            // "0..0".
            maskBit = maskBit << (32 - iMaskBits);
            if(dVAlue != maskBit)
            {
                return "-1..-1";
            }
            return dVAlue.ToString() + ".."+ dVAlue.ToString();
        }
    }
}
