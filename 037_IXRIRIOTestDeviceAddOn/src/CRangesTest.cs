/*
 * Runs a range test over device parameters as a chain of asynchronous steps: execute picks the
 * readable and writeable value parameters, nextStep connects to the device, and each completion
 * callback re-enters nextStep to drive the next read or write. For a selected parameter,
 * currentParameterTestStep writes the midpoint, then writes and reads back the minimum, then
 * writes and reads back the maximum. It then writes one step below the minimum and one step above
 * the maximum, and expects both of those writes to end with an error message. The outcome for a
 * parameter is stored in its entry's testResult. A failed communication stops the whole chain with
 * a message box.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using System.Globalization;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// Progress is kept in fields rather than on the stack, because each step ends by starting an
    /// asynchronous call and resumes only when communicationDone fires.
    /// </summary>
    class CRangesTest : CBaseTest
    {

        /// <summary>
        /// Outer stage: connecting, testing parameters, or finished. It is advanced only inside
        /// nextStep.
        /// </summary>
        private TTestStep m_testStep=TTestStep.ConnectToDevice;
        /// <summary>
        /// The stage to run on the next callback. Each stage first checks the result of the
        /// operation started by the previous stage, then starts its own.
        /// </summary>
        private TParameterTestStep m_currentParameterTestStep;
        /// <summary>
        /// Index into m_workingEntries of the parameter under test. A value equal to the list's
        /// Count means every working entry has been handled.
        /// </summary>
        private int m_nCurrentParameter;

        /// <summary>
        /// One identifier per test instance, passed to both the connect call and the disconnect
        /// call.
        /// </summary>
        private Guid m_guid=Guid.NewGuid();
        
        /// <summary>
        /// Holds only the entries that passed the filter in execute. m_nCurrentParameter indexes
        /// this list, not m_treeNodeList.
        /// </summary>
        private List<CTreeNodeTestEntry> m_workingEntries=new List<CTreeNodeTestEntry>();

        public CRangesTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database)
            : base(a_treeNodeList, a_database)
        {
        }

        /// <summary>
        /// Resets both stage fields, sorts the tree entries into testable and untestable ones, and
        /// starts the chain. It returns before any device communication completes.
        /// </summary>
        public override void execute()
        {
            m_testStep=TTestStep.ConnectToDevice;
            m_nCurrentParameter=0;
            m_currentParameterTestStep = TParameterTestStep.WriteInitValues;


            foreach (CTreeNodeTestEntry entry in m_treeNodeList)
            {
                // A parameter is tested only if it can be both read and written, is a value
                // parameter (its stepWidth is needed later), and is neither an execute item nor an
                // action item.
                if (entry.treeNode.isItemReadable && entry.treeNode.isItemWriteable && entry.treeNode.treeItemParameter is IBaseValueParameter && !entry.treeNode.treeItemParameter.executeFlag && !entry.treeNode.treeItemParameter.actionFlag)
                {
                    m_workingEntries.Add(entry);
                    entry.treeNode.treeItemParameter.errorMessage = null;

                    // The null error message and constant source set here are what
                    // checkCommunicationError later inspects, so they must be cleared before the
                    // first write.
                    entry.testResult = "Warten...";

                    entry.treeNode.treeItemParameter.parameterSource = TParameterDataSource.constant;
                }
                else
                {
                    // Untestable entries get their final result here and are not visited by the
                    // later steps.
                    entry.testResult= "Nicht testbar.";
                }
            }

            // With no testable entries the chain still connects, and then disconnects on the first
            // callback.
            nextStep();
        }

        /// <summary>
        /// Completion callback for the connect call and for every read and write started by this
        /// class. The disconnect passes no callback.
        /// </summary>
        private void communicationDone(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // On failure nothing calls nextStep again, so the test stops where it is, and entries
            // not yet reached keep their waiting result.
            if(a_result!=AsyncCommResult.OK)
            {
                MethodInvoker code=delegate()
                    {
                        m_msgProvider.Show("Test abgebrochen.", "Die Parameter konnten nicht gelesen/geschrieben werden. Der Range-Test wird abgebrochen.", "Range-Test", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                    };
                m_invokeObject.invoke(code);
                return;
            }

            MethodInvoker nextStepCode = delegate()
                {
                    nextStep();
                };
            // nextStep is handed to m_invokeObject.beginInvoke instead of being called directly
            // from the callback. This is the same object that shows the failure message.
            m_invokeObject.beginInvoke(nextStepCode);
        }


        /// <summary>
        /// Outer state machine. It is called once from execute, once per successful callback, and
        /// from switchToNextParameter.
        /// </summary>
        private void nextStep()
        {
            switch(m_testStep)
            {
                case TTestStep.ConnectToDevice:
                    // The stage is advanced before the connect starts, so that its callback lands
                    // in the TestParameters branch.
                    m_testStep++;
                    m_applicationRemoteControl.beginConnectToDevice(m_guid, communicationDone, true, true, null);
                    break;
                case TTestStep.TestParameters:
                            // When all parameters are done, it disconnects without a callback,
                            // clears the progress text and moves to Finish, where further calls do
                            // nothing.
                            if(m_nCurrentParameter==m_workingEntries.Count)
                            {
                                m_applicationRemoteControl.beginDisconnectFromDevice(m_guid, null, true, null);
                                onProgress(null);
                                m_testStep++;
                            }
                            else
                            {
                                currentParameterTestStep();
                            }
                    break;
                case TTestStep.Finish:
                    break;
                default:
                    throw new Exception("Unknown m_testStep");


            }
        }

        enum TTestStep
        {
            ConnectToDevice,
            TestParameters,
            Finish
        }

        /// <summary>
        /// Per-parameter stages in execution order; the ++ on the field depends on this order.
        /// Finish starts no operation and only judges the last write.
        /// </summary>
        enum TParameterTestStep
        {
            WriteInitValues,
            WriteMinValues,
            VerifyMinValues,
            WriteMaxValues,
            VerifyMaxValues,
            WriteOutOfRangeMin,
            WriteOutOfRangeMax,
            Finish
        }

        /// <summary>
        /// Runs one stage for the current parameter. Every stage except WriteInitValues first
        /// judges the operation the previous stage started. On failure it records the result and
        /// moves to the next parameter; otherwise it starts the next read or write and advances the
        /// stage.
        /// </summary>
        private void currentParameterTestStep()
        {
            CTreeNodeTestEntry entry=m_workingEntries[m_nCurrentParameter];
            IBaseTreeNode node = entry.treeNode;

            switch (m_currentParameterTestStep)
            {
                case TParameterTestStep.WriteInitValues:
                    // The midpoint write gives a known starting value before the minimum is
                    // tested.
                    resetTreeNode(node);

                    onProgress(node.treeItemParameter.name + ": Schreiben des Mittelwertes min+(max-min)/2 : " + node.treeItemParameter.Value + " ...");
                    
                    m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, true, true, false, null);
                    
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.WriteMinValues:
                    if(!checkCommunicationError() )
                    {
                        switchToNextParameter();
                        break;
                    }

                    resetTreeNode(node);
                    
                    // The invariant culture keeps a decimal point regardless of the machine
                    // locale, so 0.5 stays "0.5".
                    node.treeItemParameter.Value = node.treeItemParameter.minValue.ToString(CultureInfo.InvariantCulture);
                    
                    onProgress(node.treeItemParameter.name + ": Schreiben des Min-Wertes : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, true, true, false, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.VerifyMinValues:
                    if(!checkCommunicationError() )
                    {
                        switchToNextParameter();
                        break;
                    }

                    // The node goes back to the midpoint and a constant source before the read, so
                    // the next stage's source check fails unless the read sets the source to
                    // device.
                    resetTreeNode(node);
                    
                    onProgress(node.treeItemParameter.name + ": Lesen des Min-Wertes zur Kontrolle...");
                    m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.WriteMaxValues:
                    if(!checkCommunicationError() )
                    {
                        switchToNextParameter();
                        break;
                    }

                    // This is an exact double comparison: the read-back value must equal minValue,
                    // so a minimum of 0 read back as 0.1 fails here.
                    if (entry.treeNode.treeItemParameter.doubleValue!=entry.treeNode.treeItemParameter.minValue)
                    {
                        entry.testResult = "Fehler: Der Min-Wert wurde von Gerät nicht angenommen oder verändert. (Ist:" + entry.treeNode.treeItemParameter.Value + ", Soll:"+entry.treeNode.treeItemParameter.minValue.ToString()+")";
                        switchToNextParameter();
                        break;
                    }

                    resetTreeNode(node);

                    node.treeItemParameter.Value = node.treeItemParameter.maxValue.ToString(CultureInfo.InvariantCulture);

                    onProgress(node.treeItemParameter.name + ": Schreiben des Max-Wertes : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, true, true, false, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.VerifyMaxValues:
                    if(!checkCommunicationError() )
                    {
                        switchToNextParameter();
                        break;
                    }

                    resetTreeNode(node);

                    onProgress(node.treeItemParameter.name + ":Lesen der Max-Werte zur Kontrolle...");
                    m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.WriteOutOfRangeMin:
                    if (!checkCommunicationError())
                    {
                        switchToNextParameter();
                        break;
                    }

                    // The same exact comparison as for the minimum, now against maxValue after the
                    // second read.
                    if (entry.treeNode.treeItemParameter.doubleValue!=entry.treeNode.treeItemParameter.maxValue)
                    {
                        entry.testResult = "Fehler: Der Max-Wert wurde von Gerät nicht angenommen oder verändert. (Ist:" + entry.treeNode.treeItemParameter.Value + ", Soll:"+entry.treeNode.treeItemParameter.maxValue.ToString()+")";
                        switchToNextParameter();
                        break;
                    }

                    resetTreeNode(node);

                    // getInvalidMinValue throws if the conversion output is not numeric text. That
                    // ends only this parameter, with a conversion error, and the rest of the test
                    // continues.
                    try
                    {
                        node.treeItemParameter.Value = getInvalidMinValue(node);
                    }
                    catch (Exception)
                    {
                        entry.testResult = "Fehler: Es konnte kein Wert <min erzeugt werden (Konvertierungsfuktion liefert vermutlich keinen Float-Wert)";
                        switchToNextParameter();
                        break;
                    }
                    onProgress(node.treeItemParameter.name + ":Schreiben der Werte < min : " + node.treeItemParameter.Value + " ...");
                    // Unlike the in-range writes, the seventh argument here is false.
                    m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, false, true, false, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.WriteOutOfRangeMax:
                    // From here the expectation flips: the out-of-range minimum write must have
                    // produced an error message, and an empty one records the given failure text.
                    if (!checkNoCommunicationError("Fehler: Es wurde ein zu kleiner Wert geschrieben und dieser Fehler wurde nicht erkannt."))
                    {                       
                        switchToNextParameter();
                        break;
                    }
                    // The node is reset before this write, so the error message from the
                    // rejected min write is cleared when the max write starts.
                    resetTreeNode(node);

                    try
                    {
                        node.treeItemParameter.Value = getInvalidMaxValue(node);
                    }
                    catch (Exception)
                    {
                        entry.testResult = "Fehler: Es konnte kein Wert >max erzeugt werden (Konvertierungsfuktion liefert vermutlich keinen Float-Wert)";
                        switchToNextParameter();
                        break;
                    }
                    onProgress(node.treeItemParameter.name + ":Schreiben der Werte > max : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { node }, false, true, false, true, communicationDone, false, true, false, null);
                    m_currentParameterTestStep++;
                    break;

                case TParameterTestStep.Finish:
                    // The out-of-range maximum write must likewise have left an error message for
                    // the parameter to pass.
                    if (!checkNoCommunicationError("Fehler: Es wurde ein zu großer Wert geschrieben und dieser Fehler wurde nicht erkannt."))
                    {
                        switchToNextParameter();
                        break;
                    }
                    // Only a parameter that passed every check reaches this line.
                    entry.testResult = "OK";
                    switchToNextParameter();
                    break;
                default:
                    throw new Exception("Unknown m_currentParameterTestStep");


            }
        }

        /// <summary>
        /// Resets the sub-stage and runs nextStep at once, so a failing parameter moves on without
        /// waiting for a callback. After the last parameter, nextStep disconnects.
        /// </summary>
        private void switchToNextParameter()
        {
            m_nCurrentParameter++;
            m_currentParameterTestStep=TParameterTestStep.WriteInitValues;
            nextStep();
        }

        /// <summary>
        /// Inverse of checkCommunicationError: it returns true only when an error message is
        /// present, and the source is not checked.
        /// </summary>
        private bool checkNoCommunicationError(string a_strErrorMessage)
        {
            CTreeNodeTestEntry entry = m_workingEntries[m_nCurrentParameter];
            if (string.IsNullOrEmpty(entry.treeNode.treeItemParameter.errorMessage))
            {
                entry.testResult = a_strErrorMessage;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Success requires both an empty error message and a device source. resetTreeNode sets the
        /// constant source before each operation, so a device source left over from an earlier step
        /// cannot pass.
        /// </summary>
        private bool checkCommunicationError()
        {
            CTreeNodeTestEntry entry = m_workingEntries[m_nCurrentParameter];
            if (!string.IsNullOrEmpty(entry.treeNode.treeItemParameter.errorMessage))
            {
                entry.testResult = "Fehler: " + entry.treeNode.treeItemParameter.errorMessage;
                return false;
            }
            if (entry.treeNode.treeItemParameter.parameterSource != TParameterDataSource.device)
            {
                entry.testResult = "Datenpunkt wurde nicht geschrieben.";
                return false;
            }
            return true;
        }

        private void resetTreeNode(IBaseTreeNode a_treeNode)
        {
            // Midpoint min+(max-min)/2: for example, min 1 and max 4 give 2.5, written as "2.5".
            a_treeNode.treeItemParameter.Value = (a_treeNode.treeItemParameter.minValue + (a_treeNode.treeItemParameter.maxValue - a_treeNode.treeItemParameter.minValue) / 2).ToString(CultureInfo.InvariantCulture);
            // An empty string counts as no error for both checks.
            a_treeNode.treeItemParameter.errorMessage = "";
            a_treeNode.treeItemParameter.parameterSource = TParameterDataSource.constant;
        }

        private string getInvalidMinValue(IBaseTreeNode a_node)
        {
            // The raw minimum is converted to processed units, where stepWidth applies, and then
            // parsed. A non-string result fails the cast, and non-numeric text fails Parse.
            double dVal = double.Parse((string)a_node.treeItemParameter.getProcessedFromRaw(a_node.treeItemParameter.minValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            dVal-=((IBaseValueParameter)a_node.treeItemParameter).stepWidth;
            // For example, a processed minimum of 0 with stepWidth 0.5 gives -0.5, which is
            // converted back to raw form for writing.
            return a_node.treeItemParameter.getRawFromProcessed(dVal.ToString(CultureInfo.InvariantCulture));
        }

        private string getInvalidMaxValue(IBaseTreeNode a_node)
        {
            // The same round trip as getInvalidMinValue but one step above the maximum: a
            // processed maximum of 100 with stepWidth 1 gives 101.
            double dVal = double.Parse((string)a_node.treeItemParameter.getProcessedFromRaw(a_node.treeItemParameter.maxValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            dVal += ((IBaseValueParameter)a_node.treeItemParameter).stepWidth;
            return a_node.treeItemParameter.getRawFromProcessed(dVal.ToString(CultureInfo.InvariantCulture));
        }
    }
}
