using System;
using System.ComponentModel;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// <para>
  /// Entries which are shown in the list box on the right side of the trend viewer. Note that you need to implement the
  /// INotifyPropertyChanged interface in order to get responsive data binding. Otherwise you will not notice any changes
  /// in values regarding unit or value.
  /// </para>
  /// </summary>
  public class CTrendViewerEntry : INotifyPropertyChanged
  {
    /*
     * CONSTANTS
    */
    private const string LOCKED_AND_UNCHANGED_PARAMETER_VALUE = "---";


    /*
     * EVENTS
    */
    public event PropertyChangedEventHandler PropertyChanged;


    /*
     * MEMBERS
    */
    private Dictionary<string, object> m_propertyValueCacheDict = new Dictionary<string, object>();
    /// <summary>
    /// Set just before a cached property's getter is read for comparison, so that one read leaves
    /// the old cached value in place.
    /// </summary>
    private bool m_bCacheCheck = false;
    private string m_strUnit = "";

    /*
     * PROPERTIES
    */
    internal IBaseTreeNode treeNode { get; set; }


    /// <summary>
    /// The graph's legend item.
    /// </summary>
    public CPointLineGraphSimpleLegendItem legendItem { get; set; }


    /// <summary>
    /// The unit of the trend viewer entry.
    /// </summary>
    public string unit
    {
      // Without a tree node the unit comes from the value set through the internal setter.
      get
      {
        string strUnit;
        if (treeNode is not null)
        {
          strUnit = ((ITreeItem)treeNode.treeItemParameter).unit;
        }
        else
        {
          strUnit = m_strUnit;
        }

        updateCache("unit", strUnit);
        return strUnit;
      }
      internal set
      {
        m_strUnit = value;
      }
    }


    /// <summary>
    /// The value to be shown on the list box item.
    /// </summary>
    public string Value
    {
      // Without a tree node the value is shown as "---".
      get
      {
        string strValue;
        if (treeNode is not null)
        {
          strValue = getProcessedValue();
        }
        else
        {
          strValue = LOCKED_AND_UNCHANGED_PARAMETER_VALUE;
        }

        updateCache("Value", strValue);
        return strValue;
      }
    }


    /// <summary>
    /// Returns "---" for a locked, read-only, readable parameter with neither execute nor action
    /// flag whose source is CALCULATED_VALUE or 128. Action parameters always show an empty string.
    /// </summary>
    private string getProcessedValue()
    {
      IBaseParameter parameter = treeNode.treeItemParameter;
      ITV4Parameter tv4Parameter = (ITV4Parameter)parameter;
      string strValue = treeNode.treeItemParameter.getProcessed();

      if (treeNode.isItemLocked && !treeNode.isItemWriteable && treeNode.isItemReadable && !parameter.executeFlag && !parameter.actionFlag)
      {
        if (tv4Parameter.parameterSource == TParameterDataSource.calculatedValue || (int)tv4Parameter.parameterSource == 128)
        {
          return LOCKED_AND_UNCHANGED_PARAMETER_VALUE;
        }
      }

      if (parameter.actionFlag)
      {
        return "";
      }

      return strValue;
    }


    private static readonly string[] CACHED_PROPERTY_NAMES = new string[]
    {
      "unit",
      "Value"
    };

    /// <summary>
    /// Raises PropertyChanged for each cached property whose current value differs from the cached
    /// one. Properties never read through their getter have no cache entry and are skipped. The out
    /// value is true only if the unit changed.
    /// </summary>
    internal void fireEventsOfCachedProperties(out bool m_bUnitUpdated)
    {
      m_bUnitUpdated = false;
      foreach (string propertyName in CACHED_PROPERTY_NAMES)
      {
        // Setting the flag here makes the getter below skip its cache write. The cache still holds
        // the previous value, and checkCache compares it with the new one. A binding that re-reads
        // after the event then stores the new value, so one change raises one event.
        if (m_propertyValueCacheDict.ContainsKey(propertyName))
        {
          // "Break" the loop if one cache check fires one event. The execution path
          // for forcing events in the list box might lead to the check call from the infinite
          // loop condition. The check will then be done twice. Anyhow the "get" should already
          // have forced an event check.
          m_bCacheCheck = true;

          switch (propertyName)
          {
            case "unit":
              m_bUnitUpdated = checkCache(propertyName, unit);
              break;

            case "Value":
              checkCache(propertyName, Value);
              break;

            default:
              // Only names from CACHED_PROPERTY_NAMES reach this switch; a new name added there
              // needs its own case here.
              throw new Exception("Error in fireEventsOfCachedProperties()! Unknown propertiy!");
          }
        }
      }
    }


    /// <summary>
    /// A read under m_bCacheCheck consumes the flag and is not cached; every other read overwrites
    /// the entry.
    /// </summary>
    private void updateCache(string a_strPropertyName, object a_Value)
    {
      if (m_bCacheCheck)
      {
        m_bCacheCheck = false;
        return;
      }

      m_propertyValueCacheDict[a_strPropertyName] = a_Value;
    }


    /// <summary>
    /// The cast to string makes != compare text, not references. Returns true when the values
    /// differ, even if no handler is attached.
    /// </summary>
    private bool checkCache(string a_strKey, string a_strValue)
    {
      if ((string)m_propertyValueCacheDict[a_strKey] != a_strValue)
      {
        if (PropertyChanged is not null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs(a_strKey));
        }
        return true;
      }

      return false;
    }
  }
}
