/*
 * Writes random values into every testable parameter, reads them back (optionally after the user
 * power-cycles the device) and compares. A state machine with Write, Verify and Finish advances in
 * nextStep; each write or read completes in communicationDone, which queues nextStep through
 * m_invokeObject, so the steps run one after another. m_workingEntries holds the entries still
 * under test and loses any that get an error, while m_randomValues keeps the raw value set for
 * each entry for the final comparison. A seeded Random gives the same number sequence for the same
 * seed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    internal class CRandomWriteTest : CBaseTest
    {
        //------------------------------------------------------------------------------
        private enum TState
        {
            /// <summary>
            /// Order matters: nextStep advances with m_state++, so Write is followed by Verify,
            /// then Finish.
            /// </summary>
            Write,
            Verify,
            Finish
        }

        //------------------------------------------------------------------------------
        private int m_nRandomSeed;
        //------------------------------------------------------------------------------
        private Random m_rand;
        //------------------------------------------------------------------------------
        private List<CTreeNodeTestEntry> m_workingEntries = new List<CTreeNodeTestEntry>();
        //------------------------------------------------------------------------------
        private Dictionary<CTreeNodeTestEntry, string> m_randomValues = new Dictionary<CTreeNodeTestEntry, string>();
        //------------------------------------------------------------------------------
        private bool m_bRestartMessage;
        //------------------------------------------------------------------------------
        private TState m_state;

        //------------------------------------------------------------------------------
        public CRandomWriteTest(int a_nRandomSeed, IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database, bool a_bRestartMessage) : 
            base(a_treeNodeList, a_database)
        {
            m_nRandomSeed = a_nRandomSeed;
            // Random with a fixed seed returns the same sequence each time it is created with that
            // seed.
            m_rand = new Random(m_nRandomSeed);
            // Decides whether the Verify step asks the user to power-cycle the device before
            // reading back.
            m_bRestartMessage = a_bRestartMessage;
        }

        //------------------------------------------------------------------------------
        public override void execute()
        {
            m_state = TState.Write;

            foreach (CTreeNodeTestEntry testEntry in m_treeNodeList)
            {
                // Only readable and writeable parameters without execute or action flags are
                // tested; the rest get "Nicht testbar." and are never sent to the device.
                if (testEntry.treeNode.isItemReadable &&
                    testEntry.treeNode.isItemWriteable &&
                    !testEntry.treeNode.treeItemParameter.executeFlag &&
                    !testEntry.treeNode.treeItemParameter.actionFlag)
                {
                    m_workingEntries.Add(testEntry);
                    testEntry.treeNode.treeItemParameter.errorMessage = null;
                    testEntry.testResult = "Warten...";
                    testEntry.treeNode.treeItemParameter.parameterSource = TParameterDataSource.constant;
                }
                else
                {
                    testEntry.testResult = "Nicht testbar.";
                }
            }

            // m_state is Write here, so this starts the write.
            nextStep();
        }

        //------------------------------------------------------------------------------
        private void nextStep()
        {
            // Each call runs the step for the current state and then advances the state; after
            // Finish it holds a value with no case, so a further call does nothing but increment
            // it.
            switch (m_state)
            {
                case TState.Write:
                    onProgress("Schreiben von Zufallswerten...");
                    foreach (CTreeNodeTestEntry testEntry in m_workingEntries)
                    {
                        // On failure setRandomParameterValue writes an error text into the entry's
                        // testResult instead of throwing.
                        setRandomParameterValue(testEntry);
                    }
                    // Entries flagged isError are dropped before the write starts.
                    removeErrorsFromWorking();
                    // On success communicationDone queues nextStep, which then runs Verify.
                    m_applicationRemoteControl.beginWriteTreeNodes(getCommuncationTreeNodes(), false, true, true, true,
                        new asyncCommunicationDelegate(communicationDone), true, true, false, null);
                    break;
                case TState.Verify:
                    // Entries that failed to write get the error text and leave the working list,
                    // so they are not read back.
                    checkCommErrors();
                    onProgress("Lesen zur Kontrolle der Zufallswerte...");
                    // If the user declines the restart, the method returns before m_state++, no
                    // read is started and the test stops in Verify.
                    if (m_bRestartMessage && m_msgProvider.Show(
                        "Neustart ausführen.",
                        "Bitte führen Sie einen Geräte-Neustart (Strom aus/an) aus.",
                        "Persistenztest-Test",
                        ProviderMessageBoxButtons.OKCancel,
                        ProviderMessageBoxIcon.Information,
                        ProviderMessageBoxDefaultButton.Button1) != ProviderMessageBoxResultEx.OK)
                    {
                        onProgress(null);
                        return;
                    }
                    // Reads back the same working nodes; the next nextStep runs Finish.
                    m_applicationRemoteControl.beginReadTreeNodes(getCommuncationTreeNodes(), false, true, false, true,
                        new asyncCommunicationDelegate(communicationDone), null);
                    break;
                case TState.Finish:
                    checkCommErrors();
                    foreach (CTreeNodeTestEntry testEntry in m_workingEntries)
                    {
                        // Compares processed forms: the value now read from the device against the
                        // processed form of the raw value stored before writing.
                        if (testEntry.treeNode.treeItemParameter.getProcessed() == (string)testEntry.treeNode.treeItemParameter.getProcessedFromRaw(m_randomValues[testEntry]))
                        {
                            testEntry.testResult = "OK";
                        }
                        else
                        {
                            testEntry.testResult = "Fehler: Der Wert hat sich verändert bzw. ist nicht gespeichert worden. (Rohwert-Soll: "
                                + m_randomValues[testEntry] + " Rohwert-Ist: " + testEntry.treeNode.treeItemParameter.Value + ")";
                        }
                    }
                    onProgress(null);
                    break;
            }

            // Advances to the state the next communicationDone will run.
            m_state++;
        }

        //------------------------------------------------------------------------------
        private void setRandomParameterValue(CTreeNodeTestEntry a_entry)
        {
            IBaseTreeNode treeNode = a_entry.treeNode;
            // Any exception from a setter becomes an error text, but the parameter's current Value
            // is still recorded below.
            try
            {
                // These are separate ifs, not else-ifs, so a parameter implementing more than one
                // interface gets each setter in turn and the last one wins.
                if (treeNode.treeItemParameter is IBaseValueParameter)
                {
                    setRandomValueParameterValue(treeNode.treeItemParameter as IBaseValueParameter);
                }

                if (treeNode.treeItemParameter is IBaseStringParameter)
                {
                    setRandomStringParameterValue(treeNode.treeItemParameter as IBaseStringParameter);
                }

                if (treeNode.treeItemParameter is IBaseComboParameter)
                {
                    setRandomComboParameterValue(treeNode.treeItemParameter as IBaseComboParameter);
                }
            }
            catch (Exception)
            {
                a_entry.testResult = "Fehler: Es konnte kein zufülliger Wert gesetzt werden.";
            }

            // The raw value after the setters is the expected value for the Finish comparison.
            m_randomValues[a_entry] = treeNode.treeItemParameter.Value;
        }

        //------------------------------------------------------------------------------
        private void setRandomComboParameterValue(IBaseComboParameter a_ComboParameter)
        {
            IBaseUserTable usertable = a_ComboParameter.getLinkedTable();
            string valueColumn = a_ComboParameter.getValueColumn();
            string nameColumn = a_ComboParameter.getNameColumn();
            string[] values = usertable.getCurrentNameColumn(a_ComboParameter.id, valueColumn, nameColumn, a_ComboParameter.rangeString);

            // Picks a random start index and walks forward, wrapping to 0, until it finds a
            // non-null entry: with [null, "a", null] and start 2 it checks 2, wraps to 0, then
            // takes 1. An empty array makes values[0] throw, which the caller catches.
            int n = m_rand.Next(values.Length);
            while (values[n] == null)
            {
                n++;
                if (n >= values.Length)
                {
                    n = 0;
                }
            }
            // The chosen index is used as the row for the value column of the linked table.
            a_ComboParameter.doubleValue = usertable.getValueForIndex(a_ComboParameter.id, valueColumn, n);
        }

        //------------------------------------------------------------------------------
        private void setRandomStringParameterValue(IBaseStringParameter a_StringParameter)
        {
            // Next(max) returns 0 to max-1, so the length stays below maxStringByteLength and is
            // capped at 512; a maximum of 0 gives an empty string.
            int length = m_rand.Next(a_StringParameter.maxStringByteLength);

            if (length > 512)
            {
                length = 512;
            }

            string result = "";
            // The counter advances only when a character is accepted, so exactly length characters
            // are appended.
            for (int i = 0; i < length; )
            {
                // Characters are drawn from code points 0 to 127.
                char c = (char)m_rand.Next(128);
                // A rejected character is simply drawn again.
                if (!a_StringParameter.isCharInRange(c))
                    continue;

                result += c;
                i++;
            }

            a_StringParameter.setProcessed(result);
        }

        //------------------------------------------------------------------------------
        private void setRandomValueParameterValue(IBaseValueParameter a_ValueParameter)
        {
            // Raw limits are turned into processed form, so the random value is chosen in
            // processed units.
            string processedMinValue = (string)a_ValueParameter.getProcessedFromRaw(a_ValueParameter.minValue.ToString(CultureInfo.InvariantCulture));
            string processedMaxValue = (string)a_ValueParameter.getProcessedFromRaw(a_ValueParameter.maxValue.ToString(CultureInfo.InvariantCulture));

            double min = double.Parse(processedMinValue, CultureInfo.InvariantCulture);
            double range = double.Parse(processedMaxValue, CultureInfo.InvariantCulture) - min;

            // NextDouble is in [0, 1): with processed min 0 and max 10, a draw of 0.25 gives 2.5.
            double rndNum = min + m_rand.NextDouble() * range;
            a_ValueParameter.setProcessed(rndNum.ToString(CultureInfo.InvariantCulture));

            // Sets the processed value the parameter now reports a second time, so the value
            // passes through the parameter's processed conversion again.
            a_ValueParameter.setProcessed(a_ValueParameter.getProcessed());
        }

        //------------------------------------------------------------------------------
        private void removeErrorsFromWorking()
        {
            // The index advances only when an entry is kept, because RemoveAt shifts the following
            // entries down.
            for (int i = 0; i < m_workingEntries.Count; )
            {
                if (m_workingEntries[i].isError)
                {
                    m_workingEntries.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        //------------------------------------------------------------------------------
        private void checkCommErrors()
        {
            foreach (CTreeNodeTestEntry testEntry in m_workingEntries)
            {
                if (!string.IsNullOrEmpty(testEntry.treeNode.treeItemParameter.errorMessage))
                {
                    // The error text goes into testResult before removeErrorsFromWorking drops
                    // entries flagged isError.
                    testEntry.testResult = "Fehler: " + testEntry.treeNode.treeItemParameter.errorMessage;
                }
            }

            removeErrorsFromWorking();
        }

        //------------------------------------------------------------------------------
        private IList<IBaseTreeNode> getCommuncationTreeNodes()
        {
            // The query is deferred and runs when AddRange enumerates it.
            var communicationEntries = from entry in m_workingEntries
                                       where !entry.isError
                                       select entry.treeNode;

            // The working count is an upper bound for the capacity, since entries flagged isError
            // are filtered out.
            List<IBaseTreeNode> communicationEntryList = new List<IBaseTreeNode>(m_workingEntries.Count);
            communicationEntryList.AddRange(communicationEntries);

            return communicationEntryList;
        }

        //------------------------------------------------------------------------------
        private void communicationDone(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // On failure the error is shown synchronously and nextStep is not queued, so the state
            // machine stops here.
            if (a_result != AsyncCommResult.OK)
            {
                m_invokeObject.invoke(new MethodInvoker(() =>
                    {
                        m_msgProvider.Show(
                            "Test abgebrochen.",
                            "Die Parameter konnten nicht gelesen/geschrieben werden. Der Random-Test wird abgebrochen.",
                            "Range-Test",
                            ProviderMessageBoxButtons.OK,
                            ProviderMessageBoxIcon.Error,
                            ProviderMessageBoxDefaultButton.Button1);
                    }));
            }
            else
            {
                // Success queues the next step asynchronously.
                m_invokeObject.beginInvoke(new MethodInvoker(nextStep));
            }
        }
    }
}
