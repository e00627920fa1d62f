/*
 * A placeholder device-communication GUI class built on CSdcBaseGUI that performs no device I/O.
 * Most members only announce that they were called, either with a modal MessageBox or with
 * Trace.WriteLine, and then return an empty string, null or false. The connection, read, write and
 * dispose members keep no state, so calls can come in any order. The only fields are dialog-name
 * strings that nothing here assigns.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;


using System.Windows;
using System.Windows.Controls;


using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.SdcBaseGUI;


namespace BRANEREL.MibeTor_CS
{
    public class EvteRia : CSdcBaseGUI
    {
        public EvteRia()
        {
            // MessageBox.Show is modal, so constructing an instance blocks the calling thread
            // until the user closes the box.
            MessageBox.Show("EvteRia constructor");
        }

        public string connection { get; set; }

        public ILogging log { get; set; }

        /// <summary>
        /// The getter always returns an empty string, and the setter shows the value and then drops
        /// it, so a name written here never reads back.
        /// </summary>
        public string moduleName
        {
            get
            {
                MessageBox.Show("get moduleName");
                return "";
            }

            set
            {
                MessageBox.Show("set moduleName: " + value);
            }
        }

        public void connectToDevice()
        {
            MessageBox.Show("connectToDevice");
        }

        public void disconnectFromDevice()
        {
            MessageBox.Show("disconnectFromDevice");
        }

        /// <summary>
        /// The parameter name is ignored, and every name yields an empty string.
        /// </summary>
        public override string getCommunicationParameter(string a_strParameterName)
        {
            MessageBox.Show("getCommunicationParameter");
            return "";
        }

        /// <summary>
        /// This returns null rather than an empty list, so a caller that enumerates the result must
        /// check for null first.
        /// </summary>
        public IList<string> getPossibleConnections()
        {
            MessageBox.Show("getPossibleConnections");
            return null;
        }

        /// <summary>
        /// The set is never inspected, and false is returned for any input, including null.
        /// </summary>
        public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
        {
            MessageBox.Show("isCommunicationParameterSetCompatible");
            return false;
        }

        /// <summary>
        /// Always reports disconnected, even right after connectToDevice.
        /// </summary>
        public bool isDeviceConnected()
        {
            MessageBox.Show("isDeviceConnected");
            return false;
        }

        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {

        }

        public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
        }

        public void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
        {
            MessageBox.Show("setCommunicationParameter");
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
        }


        public void Dispose()
        {

        }

        /// <summary>
        /// Nothing in this class assigns this field, so otherDialogNames returns null.
        /// </summary>
        string[] m_otherDialogNames;
        public override string[] otherDialogNames
        {
            get
            {
                return m_otherDialogNames;
            }
        }

        /// <summary>
        /// Unlike the device members, these overrides log through Trace without interrupting the
        /// user, and they return empty text for any error.
        /// </summary>
        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            Trace.WriteLine("getParameterErrorenumText");
            return "";
        }

        public override string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            Trace.WriteLine("getParameterErrorText");
            return "";
        }

        /// <summary>
        /// Each pair is traced on its own line behind a CR LF, so Port=COM1 traces "Port ==&gt;
        /// COM1". Nothing is stored, and a null list throws in the foreach.
        /// </summary>
        public override void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            Trace.WriteLine("setCommunicationParameters");
            foreach (KeyValuePair<string, string> kvpParameter in a_communicationParameters)
            {
                Trace.WriteLine("\r\n" + kvpParameter.Key + " ==> " + kvpParameter.Value);
            }
        }

        public override void showConnectionDialog()
        {
            Trace.WriteLine("showConnectionDialog");
        }

        public override void showOtherDeviceDialog(int a_nIndex)
        {
            Trace.WriteLine("showOtherDeviceDialog");
        }

        string m_stringServerDialogName;
        string m_strConnectionDialogName;
        string m_strAddressingDialogName;

        /// <summary>
        /// This reports that a connection dialog exists, although showConnectionDialog only traces
        /// and connectionDialogName returns null.
        /// </summary>
        public override bool hasConnectionDialog
        {
            get
            {
                return true;
            }
        }

        public override string connectionDialogName
        {
            get
            {
                return m_strConnectionDialogName;
            }
        }

        public override string addressingDialogName
        {
            get
            {
                return m_strAddressingDialogName;
            }
        }
        /// <summary>
        /// Only traces and opens no connection.
        /// </summary>
        protected override void setupConnection()
        {
            Trace.WriteLine("setupConnection");
        }

    }
}
