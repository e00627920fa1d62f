using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// One row of a layout table: its id, its kind, its value, the condition under which it counts
    /// and its properties. Derived entries name the classes whose static instances the kind and
    /// property names of the file are looked up in (typeOfLayoutEntryType, typeOfPropertyType).
    /// changedEvent tells of any change to the entry, its value or its properties.
    /// </summary>
    public class CLayoutTableEntry : INotifyPropertyChanged
    {
        private readonly CLayoutTable m_layoutTable;
        private int m_nID;
        private CLayoutEntryType m_layoutEntryType;
        private CLayoutTableEntryValue m_value;
        private string m_strCondition = "";

        public CLayoutTableEntry(CLayoutEntryType a_layoutEntryType, CLayoutTable a_layoutTable)
            : this(a_layoutTable)
        {
            layoutEntryType = a_layoutEntryType;
        }

        /// <summary>
        /// An entry as read from a row: the kind by its name, the value parsed from its text. An
        /// unknown kind throws.
        /// </summary>
        public CLayoutTableEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
            : this(a_layoutTable)
        {
            CLayoutEntryType layoutEntryType = CStaticInstanceNames.find<CLayoutEntryType>(typeOfLayoutEntryType, a_strType ?? "");
            if (layoutEntryType == null)
            {
                throw new InvalidDataException("Unknown entry type '" + a_strType + "' in table " + a_layoutTable.name + ".");
            }
            m_nID = a_nID;
            m_layoutEntryType = layoutEntryType;
            createValue(a_strValue);
        }

        private CLayoutTableEntry(CLayoutTable a_layoutTable)
        {
            m_layoutTable = a_layoutTable;
            properties = new ObservableCollection<CBaseLayoutEngineProperty>();
            properties.CollectionChanged += properties_CollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler changedEvent;

        protected virtual Type typeOfLayoutEntryType
        {
            get { return typeof(CLayoutEntryType); }
        }

        protected virtual Type typeOfPropertyType
        {
            get { return typeof(CPropertyType); }
        }

        public int id
        {
            get { return m_nID; }
            set
            {
                if (m_nID != value)
                {
                    m_nID = value;
                    onPropertyChanged("id");
                }
            }
        }

        /// <summary>
        /// Setting another kind gives the entry a new, empty value when the kind takes another
        /// class of value.
        /// </summary>
        public CLayoutEntryType layoutEntryType
        {
            get { return m_layoutEntryType; }
            set
            {
                if (m_layoutEntryType == value)
                {
                    return;
                }
                m_layoutEntryType = value;
                if (value != null && (m_value == null || m_value.GetType() != value.valueType))
                {
                    if (m_value != null)
                    {
                        m_value.PropertyChanged -= value_PropertyChanged;
                    }
                    createValue("");
                }
                onPropertyChanged("layoutEntryType");
                onPropertyChanged("Value");
            }
        }

        public CLayoutTableEntryValue Value
        {
            get { return m_value; }
        }

        private void createValue(string a_strValue)
        {
            m_value = (CLayoutTableEntryValue)Activator.CreateInstance(m_layoutEntryType.valueType);
            m_value.parse(a_strValue, m_layoutTable);
            m_value.PropertyChanged += value_PropertyChanged;
        }

        /// <summary>
        /// A text with terms in braces whose value (true or a number other than 0) makes the entry
        /// count; empty counts always.
        /// </summary>
        public string condition
        {
            get { return m_strCondition; }
            set
            {
                if (m_strCondition != value)
                {
                    m_strCondition = value ?? "";
                    onPropertyChanged("condition");
                }
            }
        }

        public ObservableCollection<CBaseLayoutEngineProperty> properties { get; private set; }

        public CLayoutTable layoutTable
        {
            get { return m_layoutTable; }
        }

        /// <summary>
        /// A new property of the type, with an empty value (not yet added to the entry).
        /// </summary>
        public CProperty generateNewProperty(CPropertyType a_propertyType)
        {
            CProperty property = (CProperty)Activator.CreateInstance(a_propertyType.propertyClass);
            property.propertyType = a_propertyType;
            return property;
        }

        /// <summary>
        /// The property type of that name, or null when the name is no property type.
        /// </summary>
        internal CPropertyType findPropertyType(string a_strName)
        {
            return CStaticInstanceNames.find<CPropertyType>(typeOfPropertyType, a_strName);
        }

        /// <summary>
        /// Adds the property read from a column; a property the kind does not take throws.
        /// </summary>
        internal void addProperty(CPropertyType a_propertyType, string a_strValue)
        {
            if (!m_layoutEntryType.supportedPropertyTypes.Contains(a_propertyType))
            {
                throw new InvalidDataException("The entry " + m_nID + " (" + m_layoutEntryType + ") of table " + m_layoutTable.name + " takes no property " + a_propertyType + ".");
            }
            CProperty property = generateNewProperty(a_propertyType);
            property.Value = a_strValue;
            properties.Add(property);
        }

        private void properties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CBaseLayoutEngineProperty property in e.NewItems)
                {
                    property.PropertyChanged += value_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CBaseLayoutEngineProperty property in e.OldItems)
                {
                    property.PropertyChanged -= value_PropertyChanged;
                }
            }
            changedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            changedEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void onPropertyChanged(string a_strProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
            changedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
