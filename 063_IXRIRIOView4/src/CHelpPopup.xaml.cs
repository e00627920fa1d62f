/*
 * Code-behind for a help popup that shows a list view entry through its data context and handles
 * link clicks in its markdown text. Links starting with "&" are read as comma-separated references
 * to parameters or tree nodes. The first reference that resolves to a visible node is opened in
 * the tree, and the popup closes. Other links go to the shell.
 */
namespace IXRIRIO.View4
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using IXRIRIO.CommonWPFControls;
  using View4;

  /// <summary>
  /// Interaction logic for CHelpPopup.xaml
  /// </summary>
  public partial class CHelpPopup 
  {
    public CHelpPopup()
    {
      this.InitializeComponent();
    }

    internal void setLVE(CListViewEntry a_listViewEntry)
    {
      this.DataContext = a_listViewEntry;
    }

    private void CMarkDownTextBlock_hyperlinkClicked(object sender, CMarkDownTextBlock.CHyperlinkClickedEventArgs e)
    {
      if (e.url.StartsWith("&", StringComparison.Ordinal))
      {
        try
        {
          // Every item, not only the first, loses its first character below. Example: "&0x1A,&T7"
          // is tried in order as parameter UID 26, then tag UID 7.
          var param = e.url.Split(',');

          foreach (var paramName in param)
          {
            // & neuer DTAC-Style
            // 0x hex für Parameter und Tags
            // T tag
            string currentEntry = paramName.Substring(1);
            bool bTag = false;

            if (currentEntry.StartsWith("T", StringComparison.Ordinal))
            {
              currentEntry = currentEntry.Substring(1); 
              bTag = true;
            }

            int iUID;
                
            // A malformed number throws into the catch, which also abandons any items after it.
            if (currentEntry.StartsWith("0x", StringComparison.Ordinal))
            {
              iUID = Convert.ToInt32(currentEntry.Substring(2), 16);
            }
            else
            {
              iUID = Convert.ToInt32(currentEntry, 10);
            }

                    
            IXRIRIO.CoreObjects.IBaseTreeNode tn;

            if (!bTag)
            {
              // A parameter can sit at several tree nodes; the first visible one is taken, or null
              // when there is none.
              tn = CProgramm.database.currentTreeTable.getParameterTreeNodes(CProgramm.database.currentParameterTable.parameters[iUID]).FirstOrDefault((tn) => tn.isItemVisible);
            }
            else
            {
              tn = CProgramm.database.currentTreeTable.nodeDictionary[iUID];
            }

            // A missing or hidden node is skipped and the next item is tried; if no item
            // qualifies, the popup stays open.
            if (tn != null && tn.isItemVisible)
            {
              if (tn.treeItemType == IXRIRIO.CoreObjects.TTreeItemTypes.cDirectory)
              {
                CProgramm.applicationControlManager.openDirectory(tn as IXRIRIO.CoreObjects.IBaseDirectoryTreeNode);
              }
              else
              {
                CProgramm.applicationControlManager.openDirectory(tn.parentDirectoryTreeNode);
                CProgramm.applicationControlManager.currentSelectedTreeNodes.Clear();
                CProgramm.applicationControlManager.currentSelectedTreeNodes.Add(tn);
                CProgramm.applicationControlManager.ensureVisibilityOfTreeNode(tn);
              }

              this.IsOpen = false;

              break;
            }
          }
        }
        catch (Exception eu)
        {
          CHandledExceptionDlg.show(eu);
        }
      }
      else 
      {
        // UseShellExecute lets the system open the link with its default handler.
        Process.Start(new ProcessStartInfo(e.url) {UseShellExecute = true});
      }
    }
  }
}
