/*
 * Moves a group of items within a FullyObservableCollection so they end up next to each other, in
 * list order, starting at a target index.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;

public static class FullyObservableCollectionExtensions
{
    public static void Reorder<T>(this FullyObservableCollection<T> a_Source, IList<T> a_Items, int a_nTargetIndex)
        where T : INotifyPropertyChanged
    {
        int target = a_nTargetIndex;

        // An exception stops the loop without any notice and keeps the moves already made.
        try
        {
            foreach (T source in a_Items)
            {
                int cur = a_Source.IndexOf(source);

                if (cur == target)
                    target++;
                else if (cur < target)
                {
                    if (target - 1 >= 0)
                    {
                        if (cur != (target - 1))
                            a_Source.Move(cur, target - 1);
                    }
                    else
                        target++;
                }
                else if (cur > target)
                {
                    a_Source.Move(cur, target);
                    target++;
                }
                else
                    target++;
            }
        }
        catch (Exception)
        {
        }
    }
}
