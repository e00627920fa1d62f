/*
 * Builds a dialog that lists user-event names read from a UserEvents.xml file under the
 * application directory, grouped by department in a list view. The constructor sets the public
 * results, loads the XAML, then fills the list; Button_Click only closes the window. Callers can
 * read checkedProtocolItems afterwards, which holds every listed item from construction on. They
 * can also read UserEventID, which this class leaves empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    ///     Interaction logic for CUserEventLogEntryDialog.xaml
    /// </summary>
    public partial class CUserEventLogEntryDialog : Window
    {
        public CUserEventLogEntryDialog(List<ItemTestParameterUserEvent> a_protocolEventItems,
                                        List<ItemTestParameterUserEvent> a_protocolTypeItems,
                                        List<ItemTestParameterUserEvent> a_protocolTimeItems)
        {
            // The results get their defaults before the list is filled, because
            // addDynamicCheckBoxes appends to checkedProtocolItems and a null list would throw
            // there.
            UserEventID = "";
            checkedProtocolItems = new List<ItemTestParameterUserEvent>();

            InitializeComponent();

            addDynamicCheckBoxes(a_protocolEventItems, a_protocolTypeItems, a_protocolTimeItems);
        }

        public string UserEventID { get; private set; }
        public List<ItemTestParameterUserEvent> checkedProtocolItems { get; private set; }

        private void addDynamicCheckBoxes(List<ItemTestParameterUserEvent> a_protocolEventItems,
                                          List<ItemTestParameterUserEvent> a_protocolTypeItems,
                                          List<ItemTestParameterUserEvent> a_protocolTimeItems)
        {
            List<ItemTestParameterUserEvent> employees = new List<ItemTestParameterUserEvent>();
            List<string> items = new List<string>();
            Department currentDepartment = Department.UserEventProtocolPage1;

            // The path is resolved against the application base directory, so the XML must be
            // deployed under TestCreation\Controls; if the file is missing, XmlReader.Create
            // throws and the dialog cannot be constructed.
            using (var reader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"TestCreation\Controls\UserEvents.xml")))
            {
                var currentElement = string.Empty;

                while (reader.Read())
                {
                    // ReadString consumes the text of ID elements so it is skipped; only the text
                    // of each NameD element is collected, in document order.
                    if (reader.Name.ToString().Equals("ID")) reader.ReadString();

                    if (reader.Name.ToString().Equals("NameD"))
                    {
                        currentElement = reader.ReadString();
                        items.Add(currentElement);
                    }
                }
            }

            // Each name gets one CheckBox in stackPanel1 and its list index as ID, so the third
            // name gets ID 2. Convert.ToUInt16 throws an OverflowException past 65536 names. Every
            // item goes into UserEventProtocolPage1 and into checkedProtocolItems.
            for (var i = 0; i < items.Count; i++)
            {
                var chk = new CheckBox();
                stackPanel1.Children.Add(chk);
                employees.Add(new ItemTestParameterUserEvent {ID = Convert.ToUInt16(i), Event = items[i], dept = currentDepartment});
                checkedProtocolItems.Add(employees[i]);
            }

            lvEmps.ItemsSource = employees;
            // Grouping the default collection view by the dept property makes the list view show a
            // group header for each Department value.
            var view = (CollectionView) CollectionViewSource.GetDefaultView(lvEmps.ItemsSource);
            var groupDescription = new PropertyGroupDescription("dept");
            view.GroupDescriptions.Add(groupDescription);
        }


        public class Employee
        {
            public string Type { get; set; }
            public int Time { get; set; }
            public string Event { get; set; }
            public Department dept { get; set; }
        }

        public class ItemTestParameterUserEvent
        {
            public string Event { get; set; }
            public string Type { get; set; }
            public string Time { get; set; }
            public Department dept { get; set; }


            #region parameter

            public uint treeID { get; set; }
            public string Name { get; set; }
            public uint ID { get; set; }
            public int Index { get; set; }
            public string RawValue { get; set; }
            public int DecimalStellen { get; set; }
            public string FString { get; set; }
            public string FValue { get; set; }

            #endregion parameter

            #region Getter Only

            /// <summary>
            /// Shows the ID in decimal and then as eight-digit uppercase hex; for ID 26 this yields
            /// "26 (0x0000001A)".
            /// </summary>
            public string STR_ID =>
                ID.ToString() + " (0x" + ID.ToString("X8") + ")";


            public string STR_Index

            {
                get
                {
                    // An Index of -1 means no index and is shown as empty text.
                    if (Index != -1)
                        return Index.ToString();
                    return "";
                }
            }

            #endregion Getter Only
        }

        public enum Department
        {
            UserEventProtocolPage1,
            UserEventProtocolPage2,
            UserEventProtocolPage3,
            UserEventProtocolPage4,
            UserEventProtocolPage5,
            UserEventProtocolPage6,
            UserEventProtocolPage7,
            UserEventProtocolPage8,
            UserEventProtocolPage9,
            UserEventProtocolPage10
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without setting DialogResult or any result beyond what the
            // constructor prepared.
            Close();
        }
    }
}
