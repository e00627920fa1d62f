/*
 * Checks that the device holds the database default for each parameter after a factory reset.
 * execute asks the user to reset the device, clears each entry's error and marks its source
 * constant, then starts one asynchronous read of all nodes. communicationDone goes through
 * m_invokeObject: on failure it shows an error, on success it queues checkEntries, which writes a
 * result text into every entry. Marking sources constant before the read lets checkEntry tell
 * which parameters the device really answered.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    internal class CDefaultValuesTest : CBaseTest
    {
        //------------------------------------------------------------------------------
        internal CDefaultValuesTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database) : base(a_treeNodeList, a_database)
        {
        }

        //------------------------------------------------------------------------------
        public override void execute()
        {
            // Any answer other than OK ends the test before entries are touched or anything is
            // read.
            if (m_msgProvider.Show(
                "Reset ausführen.",
                "Bitte führen Sie einen Geräte-Reset (laden der Werkseinstellungen) aus.",
                "Defaultwertte-Test",
                ProviderMessageBoxButtons.OKCancel,
                ProviderMessageBoxIcon.Information,
                ProviderMessageBoxDefaultButton.Button1) != ProviderMessageBoxResultEx.OK)
            {
                return;
            }

            List<IBaseTreeNode> treeNodes = new List<IBaseTreeNode>(m_treeNodeList.Count);
            foreach (CTreeNodeTestEntry testEntry in m_treeNodeList)
            {
                treeNodes.Add(testEntry.treeNode);
                testEntry.treeNode.treeItemParameter.errorMessage = null;
                // After the read, only parameters whose source became device count as read; see
                // checkEntry.
                testEntry.treeNode.treeItemParameter.parameterSource = TParameterDataSource.constant;
            }

            onProgress("Lesen der Parameter...");

            // Completion arrives in communicationDone with a null tag.
            m_applicationRemoteControl.beginReadTreeNodes(treeNodes, false, true, true, true,
                new asyncCommunicationDelegate(communicationDone), null);
        }

        //------------------------------------------------------------------------------
        private void communicationDone(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.OK)
            {
                // The failure path runs synchronously, clears the progress text and leaves every
                // entry's testResult as it was.
                m_invokeObject.invoke(new MethodInvoker(() =>
                {
                    onProgress(null);
                    m_msgProvider.Show(
                        "Test abgebrochen.",
                        "Die Parameter konnten nicht gelesen werden. Der Defaultwerte-Test wird abgebrochen.",
                        "Defaultwertte-Test",
                        ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Error,
                        ProviderMessageBoxDefaultButton.Button1);
                }));
            }
            else
            {
                // Success queues checkEntries without waiting for it.
                m_invokeObject.beginInvoke(new MethodInvoker(checkEntries));
            }
        }

        //------------------------------------------------------------------------------
        private void checkEntries()
        {
            // A null text is passed to clear the progress display.
            onProgress(null);

            foreach (CTreeNodeTestEntry testEntry in m_treeNodeList)
            {
                checkEntry(testEntry);
            }
        }

        //------------------------------------------------------------------------------
        private void checkEntry(CTreeNodeTestEntry a_entry)
        {
            ITV4Parameter parameter = a_entry.treeNode.treeItemParameter as ITV4Parameter;
            // Order of checks: a communication error wins, then an unread parameter, and only then
            // the value comparison.
            if (!string.IsNullOrEmpty(parameter.errorMessage))
            {
                a_entry.testResult = "Komm. Fehler: " + parameter.errorMessage;
                return;
            }

            // A parameter still marked constant was not filled by the read started in execute.
            if (parameter.parameterSource != TParameterDataSource.device)
            {
                a_entry.testResult = "Nicht getestet (wurde nicht gelesen)";
                return;
            }

            // Compares the raw value read from the device with the database default; the message
            // quotes both.
            if (parameter.Value != parameter.defaultValue)
            {
                a_entry.testResult = "Fehler: Defaultwert (Rohwert) im Gerät ist: " 
                    + parameter.Value + " aber in der Datenbank ist es:" + parameter.defaultValue;
                return;
            }

            a_entry.testResult = "OK";
        }
    }
}
