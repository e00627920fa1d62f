/*
 * Lays out a list of printable items (headings, images, parameter rows, separators, line breaks
 * and page breaks) page by page, then draws them into a fixed document. AddItem sets the spacing
 * between neighbouring items as they are appended. PreparePrinting calls checkPage and chkItemSize
 * to measure items against the remaining page height. It moves each cut back so a heading or
 * parent row is not left at the bottom, registers headings with their page number, sizes parameter
 * columns per page through CPrParameterList.CalcSize, and inserts NEW_PAGE items. PrintAllItems
 * then discards the measuring pages and draws the whole list onto fresh pages, while CPrParameter
 * draws one boxed table row from the column widths handed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Globalization;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
/// <summary>
/// One printable entry: a type tag, a payload (a string for headings, a FrameworkElement for
/// images, a CPrParameter for parameter rows), a nesting level, and the size and spacing that
/// pagination measures and stores back into it.
/// </summary>
public class CPrItem
{
	//-------------------------------------------------------------------

    private PrItemTypes m_Type;
    private object m_Obj;
    private int m_Level;	// Ebene, default: 1 (hoehere Ebenen ergeben linken Rand)
    protected double m_vSpace_before;
    protected double m_vSpace_after;

	private Size m_minSize = new Size(double.NaN, double.NaN);  // gewuenschte minimale Groesse in 1/100 inch
	private Size m_maxSize = new Size(double.PositiveInfinity, double.PositiveInfinity); // gewünschte maximale Groesse in 1/100 inch

	private double m_width;  // gewuenschte Groesse in 1/100 inch
	private double m_height; // gewuenschte Groesse in 1/100 inch

	/// <summary>
	/// Counts how many times in a row checkPage found this item too tall for the space left. It
	/// goes back to 0 once the item fits, and PreparePrinting stops when it passes 3.
	/// </summary>
	private int m_nEscalationLevel;
	//-------------------------------------------------------------------

	public CPrItem( PrItemTypes   a_type, 
					object	      a_myObj,
					int		      a_nlevel)
	{
		m_Type = a_type;
		m_Obj = a_myObj;
		m_Level = a_nlevel;
	}

	//-------------------------------------------------------------------

	public PrItemTypes Type
	{
		get { return m_Type; }
	}

	public object Obj
	{
		get { return m_Obj; }
	}

	public int Level
	{
		get { return m_Level; }
	}

	//---------------------------------------
	public double vSpaceAfter
	{
		get { return m_vSpace_after; }
		set { m_vSpace_after = value; }
	}
		
	//---------------------------------------
	public string Text
	{
		// Only a string payload is exposed. For image or parameter items the getter yields an
		// empty string and the setter does nothing.
		get { return (m_Obj is string) ? (string)m_Obj : "";}
		set { if (m_Obj is string) { m_Obj = value; } }
	}
	
	//-------------------------------------------------------------------

	public double Width
	{
		get { return m_width; }
		set { m_width = value; }
	}

	public double Height
	{
		get { return m_height; }
		set { m_height = value; }
	}


	//-------------------------------------------------------------------

	public Size MinSize
	{
		get { return m_minSize; }
		set { m_minSize = value; }
	}

	public Size MaxSize
	{
		get { return m_maxSize; }
		set { m_maxSize = value; }
	}


	public int EscalationLevel
	{
		get { return m_nEscalationLevel; }
		set { m_nEscalationLevel = value; }
	}


	//-------------------------------------------------------------------

	public Size ChkImageSize(CPrFixedDocument a_myDoc)
	{		
		Size size = new Size(0,0);

		// A preset width and height, both nonzero, take priority. Otherwise the current page
		// measures the element, and the cast throws if the payload is not a FrameworkElement.
		if ((Width != 0) &&
			(Height != 0 ))
		{
			size.Width = Width;
			size.Height = Height;
			return size;
		}

		size = a_myDoc.CurrentPage.CheckUIElement((FrameworkElement)this.Obj);			
		return size;
	}

	//-------------------------------------------------------------------

	public void PrintImage(CPrFixedDocument a_myDoc)
	{		
		Size size = new Size(0,0);

		if ((Width != 0) &&
			(Height != 0 ))
		{
			size.Width = Width;
			size.Height = Height;
		}
		else
		{
			size = a_myDoc.CurrentPage.CheckUIElement((FrameworkElement)this.Obj);			
		}

		// A zero height means there is nothing to draw, so the item is skipped without output.
		if (size.Height == 0)
			return;

		// The cast picks the Rectangle overload for rectangles and the FrameworkElement overload
		// for everything else.
		if (this.Obj is Rectangle)
		{
			a_myDoc.CurrentPage.ShowUIElementWithRect((Rectangle)this.Obj, size.Width, size.Height);
		}
		else
		{
			a_myDoc.CurrentPage.ShowUIElementWithRect((FrameworkElement)this.Obj, size.Width, size.Height);
		}
	}



} // CPrItem


//===============================================================================

 public class CPrItemList : List<CPrItem>
{

 	//-------------------------------------------------------------------

	public void AddItem(CPrItem a_item)
	{
		// The item is appended first, and then the spacing after its predecessor is set from the
		// pair of types. A heading that does not follow a page break gives the predecessor 12.
		// Otherwise a heading predecessor gets 8, an image 16, and a separator end or page break
		// 0. For example, IMAGE then DIRECTORY leaves the image with 12, not 16, because the
		// heading branch wins.
		Add(a_item);

		// A single item has no predecessor to adjust.
		if (Count <= 1)
			return;

		CPrItem lastItem = this[Count-2];

		if ((a_item.Type == PrItemTypes.DIRECTORY) && (lastItem.Type != PrItemTypes.NEW_PAGE))
		{
			lastItem.vSpaceAfter = 12;
		}
		else switch (lastItem.Type)
		{
		case PrItemTypes.DIRECTORY:
			lastItem.vSpaceAfter = 8;
			break;

		case PrItemTypes.IMAGE:
			lastItem.vSpaceAfter = 16;  // Abstand zum nächsten Text
			break;

		case PrItemTypes.SEPARATOR_ENDE:
			lastItem.vSpaceAfter = 0;
			break;

		case PrItemTypes.SEPARATOR_TEXT:
			break;

		case PrItemTypes.NEW_LINE:
			break;

		case PrItemTypes.NEW_PAGE:
			lastItem.vSpaceAfter = 0;
			break;
		
		case PrItemTypes.PARAMETER:
			break;

		}

	}


	//-------------------------------------------------------------------

	public int PreparePrinting(CPrintDataObject a_PrintData)
	{
		// Returns the number of pages laid out. It returns 0 when the user cancels or an entry
		// cannot fit on a page.
		CPrFixedDocument myDoc = a_PrintData.myDoc;
		String warningText;

		// Measuring needs a current page, so one is created if none exists yet.
		if (myDoc.PageList.Count == 0)
			myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);
        
		double progress		= 0;
		CPrParameterList currParameterList  = new CPrParameterList();
		int nPageCounter	= 0;
		int index_from		= 0;
		
		// Each pass can insert NEW_PAGE and NEW_LINE items, so the list grows. Pagination stops
		// once it holds more than twice the number of entries in a_PrintData.ItemListe.
		int maxItems = 2*a_PrintData.ItemListe.Count;
		int nResult=0;

		//--------------

		for (int index_to = 0; index_to < this.Count; )
		{
			index_from = index_to;
			nPageCounter++;
			
			bool bDoBreak = false;

			// checkPage returns the index of the first item that does not fit, or Count when
			// everything from index_from fits.
			index_to = checkPage(index_from, myDoc);

			if (index_to >= Count)
			{
				bDoBreak = true;
			}
			else
			{
				// ohne eigene Ausgabe sofort breaken 
				nResult = a_PrintData.ItemListe[index_to].EscalationLevel;

				// More than three failed attempts at the same item leave the loop, and
				// nPageCounter already includes this page.
				if (nResult > 3)
				{
					// problematische Seite mit zuvielen keinbaren Objekten
					bDoBreak = true;
					break;
				}

				if (this.Count > maxItems)
				{
					// zu viele objekte
					bDoBreak = true;
					break;
				}
			}

			if (a_PrintData.PrintDirectly == false)
			{
				// Both operands are ints, so this is integer division. For example, index_to 7 and
				// Count 9 give 700/9 = 77.
				progress = (100*index_to) / this.Count;
				a_PrintData.ProgressValue = progress;

				if (a_PrintData.Stop == true)
					return 0;  // print cancelled	
			}

			switch (nResult)
			{
			// Level 3 means the same entry failed three times in a row, so the user is warned and
			// nothing is printed.
			case 3:  //Eintrag uebersteigt Seitenhoehe
				  warningText = a_PrintData.Translate("TV4Print.SmallPageAdjustMargins");
				  a_PrintData.MsgBox.Show(warningText, "", IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Warning);
				  return 0;

			case 0:  // alle Eintraege passen auf eine Seite
				break;

			case 1:  // es gibt noch keine Seite und der Eintrag hat keinen Platz
				// falls kein Bild: EscalationLevel++ gesetzt
				break;

			case 2:  // reset list, neue Seite dem momentanen Eintrag (index_to) voranstellen
				break;

			} // end switch
			
			//---------------------------------

			bool bRuecksprung = false;

			// After a break, or at escalation level 2, the cut stays where checkPage put it and
			// the back-up loop below is skipped.
			if (bDoBreak || (nResult == 2))
				bRuecksprung = true;
			
			// Moves the cut back so a page does not end on a dangling item. A trailing heading
			// moves one step and stops, and a trailing separator text moves one step and the loop
			// continues. A trailing parameter whose third item back is a separator moves all
			// three, and a trailing NEW_LINE after a heading moves both. For example, with
			// [SEPARATOR_TEXT, X, PARAMETER] at the end, index_to drops by 3, so the separator
			// starts the next page.
			while (!bRuecksprung && (index_to-index_from)>0)
			{
				// letzten testItem des aktuellen Bereich wegstreichen und naechste Seite ab hier
				PrItemTypes typeLastValidItem = this[index_to-1].Type;

				switch (typeLastValidItem)
				{
				case PrItemTypes.DIRECTORY:
					index_to--;  // second chance
					bRuecksprung = true;
					break;

				case PrItemTypes.SEPARATOR_TEXT:  
					index_to--;
					break;

				case PrItemTypes.PARAMETER:  
					if ((index_to-index_from) > 2)
					{
						if (this[index_to-3].Type == PrItemTypes.SEPARATOR_TEXT)
							index_to = index_to - 3;  // auch letztes Item parent-item aus Seite verlieren
						else
							bRuecksprung = true;
					}
					else
						bRuecksprung = true;
					break;

				case PrItemTypes.NEW_LINE:  
					// keine zwei new_lines hintereinander
					if ((index_to-index_from) > 1)
					{
						if (this[index_to-2].Type == PrItemTypes.DIRECTORY)
							index_to = index_to - 2;  // auch letztes Item parent-item aus Seite verliehren
						else
							bRuecksprung = true;
					}
					else
						bRuecksprung = true;
					break;

				default:
					bRuecksprung = true;
					break;

				}
			}

			// Columns are sized from the parameters on this page only, so column widths can differ
			// from page to page.
			currParameterList.Clear();
			for (int i = index_from; i < index_to; i++)
			{
				CPrItem item = this[i];

				if (item.Type == PrItemTypes.PARAMETER)
				{
					currParameterList.Add((CPrParameter)item.Obj);
				}
			}

			if (currParameterList.Count > 0)
			{
				bool bPrintComent = a_PrintData.ChkKommentare;
                currParameterList.CalcSize(myDoc, a_PrintData.UsableWidth, bPrintComent, a_PrintData);
			}

			
			for (int i = index_from; i < index_to; i++)
			{
				 CPrItem item = this[i];

				 if (item.Type == PrItemTypes.DIRECTORY)
				 {
					 // Each heading on this page is registered with the current page number. The
					 // returned string then replaces the heading text that PrintAllItems prints.
					 String number = myDoc.AddDirectory(item.Text, item.Level, nPageCounter);
					 item.Text = number;
				 }
			}

			// No break is inserted once all items fit. A NEW_PAGE already at the end would
			// mean the same item failed again, so pagination stops with a warning rather than
			// inserting breaks without end.
			if (index_to < Count)
			{
				if ((index_to>0) && (this[index_to-1].Type == PrItemTypes.NEW_PAGE))
				{	// kein EinFuegen, kein increment, defekt aber geschuetzt gegen Endlosschleife
					warningText = a_PrintData.Translate("TV4Print.SmallPageAdjustMargins");
                    MessageBox.Show(warningText);
					break;
				}

				// The inserted break becomes item index_to. Stepping past it makes the next page
				// start after the break.
				this.Insert(index_to, new CPrItem(PrItemTypes.NEW_PAGE, null, 0));
				index_to++;
			}
		}

		return nPageCounter;
	}

	//-------------------------------------------------------------------

	public void PrintAllItems(CPrFixedDocument a_myDoc, int a_nfirstPage, int a_nlastPage, CPrintDataObject a_PrintDaten)
    {
        int warningCounter      = 0;

		// Pages created while paginating are discarded, and drawing restarts on a fresh page from
		// the first item.
		a_myDoc.PageList.Clear();

        // The page range only sets the progress step, and every item is still drawn. For example,
        // pages 1 to 5 give 4 steps of 25 each. An empty range gives a step of 1.
        double pagecount    = (a_nlastPage-a_nfirstPage);
        double progressStep = (pagecount > 0) ? 100/pagecount : 1;
        double progressValue= 0;

		a_myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);
        
        foreach (CPrItem printItem in this)
        {
			try
			{
                switch (printItem.Type)
                {
                    case PrItemTypes.DIRECTORY:
                        String strText = (String)printItem.Obj;
                        a_myDoc.CurrentPage.WriteTextUnderlined(strText);
                        a_myDoc.CurrentPage.newLine(printItem.Height + printItem.vSpaceAfter);
                        break;

                    case PrItemTypes.IMAGE:
						printItem.PrintImage(a_myDoc);
                        a_myDoc.CurrentPage.newLine(printItem.Height + printItem.vSpaceAfter);
                        break;

                    case PrItemTypes.PARAMETER:
                        CPrParameter myParam = (CPrParameter)printItem.Obj;
                        myParam.Write(printItem, a_myDoc);
						a_myDoc.CurrentPage.newLine(printItem.Height + printItem.vSpaceAfter);
                        break;

                    case PrItemTypes.SEPARATOR_TEXT:
                    case PrItemTypes.SEPARATOR_ENDE:
                        a_myDoc.WriteSeparator(printItem);
						a_myDoc.CurrentPage.newLine(printItem.Height + printItem.vSpaceAfter);
                        break;

                    case PrItemTypes.NEW_LINE:
						// A NEW_LINE at the top of a page is dropped so the page does not start
						// with blank space.
						if (a_myDoc.CurrentPage.IsFirstLine() == false)
							a_myDoc.CurrentPage.newLine(printItem.Height + printItem.vSpaceAfter);
                        break;

                    case PrItemTypes.NEW_PAGE:
                        a_myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);
                        progressValue += progressStep;
                        a_PrintDaten.ProgressValue = progressValue;
                        break;
                } // end switch
			}
			catch (System.SystemException e)
			{
				// A failing item prints its message in bold red, and drawing continues with the
				// next item. The 50th failure ends the loop.
				string error = "Fehler: " + e.Message;
				a_myDoc.CurrentPage.newLine();
				a_myDoc.CurrentPage.WriteTextWithAttr(error, FontWeights.Bold, Colors.Red);
				a_myDoc.CurrentPage.newLine();

				warningCounter++;

				if (warningCounter < 50)  // limit to avoid oo errors
                    continue;     // do while
				else
					break;  // abort
			}
  
        } // end for each item
    }

	
	//-------------------------------------------------------------------

	private int checkPage(int a_nStartIndex, CPrFixedDocument a_myDoc)
	{
		// Measures items from a_nStartIndex against the remaining height of the current page. Item
		// sizes are written back as a side effect.
		a_myDoc.CurrentPage.Init();

		double needed_Y = 0; 
		double rest_X   = a_myDoc.CurrentPage.RestX;
		double rest_Y   = a_myDoc.CurrentPage.RestY;


		for (int i = a_nStartIndex; i < Count; i++)
		{
			double offsetY = 0; //letzter Bilderieintrag darf, im Unterschied zu den anderen Eintraegen, die Seitenhoehe überschreiten

			CPrItem item = this[i];
			// A NEW_LINE with 16 units of spacing is inserted before each heading. i is then
			// advanced so it points at the heading again. The heading's height is added here and
			// once more below, so a heading only fits when twice its height is still free.
			if (item.Type == PrItemTypes.DIRECTORY) // Überschrift darf nie der letzte Eintrag einer Seite sein,         
			{
				CPrItem lastItem = new CPrItem(PrItemTypes.NEW_LINE, "", item.Level); //Wenn es keine neue Seite sein darf
				lastItem.Height  = 0;
				lastItem.vSpaceAfter = 16;   // extra space befor head
				
				this.Insert(i,  lastItem);
				Size servesize = chkItemSize(item, a_myDoc);
				needed_Y += servesize.Height;
				i++;  // wegen einfuegen
			}

			Size size = chkItemSize(item, a_myDoc);

			// An image that has already failed once may overshoot the page by 20 plus its own
			// spacing. For example, a spacing of 20 allows 40 extra units.
			if (item.Type == PrItemTypes.IMAGE)
			{
				if (item.EscalationLevel == 1)
					offsetY = 20 + item.vSpaceAfter;   // extra y-Abstand nach Bild
				else
					offsetY = 0;
			}

			needed_Y += size.Height;
			
			// On overflow the item's failure count rises and its index becomes the cut, so items
			// before it form the page.
			if(needed_Y > rest_Y+offsetY)
			{
				item.EscalationLevel++;
				return i;  //nur hier wird mittels index_to geprintet, 
			}

			item.EscalationLevel = 0;
		} // end for each index i

		return Count;
	}

	//-------------------------------------------------------------------

	private Size chkItemSize(CPrItem a_item, CPrFixedDocument a_myDoc)
	{
		// Stores the measured width and height on the item. The lines after the switch replace its
		// result, so the return value is the item's Width and Height + vSpaceAfter. For example, a
		// parameter with text height 14 and spacing 0 gets Height 15 and returns 15.
		Size size = new Size(0, 0);
		
		switch (a_item.Type)
        {
			case PrItemTypes.DIRECTORY:
                String strText = a_item.Text;
 				size = a_myDoc.CurrentPage.TextSize(strText);
				a_item.Width = size.Width;
				a_item.Height = size.Height+1;
				break;

			case PrItemTypes.IMAGE:

				// An image with a preset size gets a default spacing of 20 when its spacing is
				// still 0.
				if ((a_item.Width > 0) && (a_item.Height > 0))
				{
					if (a_item.vSpaceAfter == 0)
					{
						a_item.vSpaceAfter = 20;
					}

					size.Width = a_item.Width;
					size.Height = a_item.Height + a_item.vSpaceAfter;

				}
				else
				{
					// An image without a preset size is measured, and its spacing is left as it
					// is.
					Size imageSize = a_item.ChkImageSize(a_myDoc);

					a_item.Width = imageSize.Width;
					a_item.Height = imageSize.Height;
				}
				break;

			case PrItemTypes.PARAMETER:
				// A fixed sample string supplies the row height, and the row width is whatever
				// horizontal space is left.
				size = a_myDoc.CurrentPage.TextSize("ABCDE");
				size.Width = a_myDoc.CurrentPage.RestX;
				a_item.Width = size.Width;;
				a_item.Height = size.Height + 1;
				break;

			case PrItemTypes.SEPARATOR_TEXT:
				size = a_myDoc.CurrentPage.TextSize("ABCDE");
				size.Width = a_myDoc.CurrentPage.RestX;
				a_item.Width = size.Width;;
				a_item.Height = size.Height + 2;
                break;

			case PrItemTypes.SEPARATOR_ENDE: 
				size = a_myDoc.CurrentPage.TextSize("ABCDE");
				size.Width = a_myDoc.CurrentPage.RestX;
				a_item.Width = size.Width;;
				a_item.Height = size.Height + 1;
				break;

			case PrItemTypes.NEW_LINE:
				size.Width = 0;
				size.Height = a_item.Height + a_item.vSpaceAfter;
				break;

			case PrItemTypes.NEW_PAGE:
				size.Width = 0;
				size.Height = 0;
				break;      

			default:
				size.Width = 0;
				size.Height = 0;
				break;
		}

		//Berücksichtigung der Abstände nach den Einträgen
		size.Width = a_item.Width;
		size.Height = a_item.Height + a_item.vSpaceAfter;
		return size;
	
	}

} // class CPrItemList


//================================================================================
//================================================================================

public class CPrParameter
{	//--------------------------------------------------------------------

	/// <summary>
	/// Column indexes into the seven-entry width arrays. SOURCE_ICON and VALUE_ICON both map to
	/// index 3.
	/// </summary>
	public const int NAME_ICON	   = 0; //col1
	public const int NAME_TEXT	   = 1; //col2
	public const int SOURCE_ICON   = 3; //col3
	public const int VALUE_ICON    = 3; //col3
	public const int VALUE_TEXT    = 4; //col4
	public const int VALUE_DIM     = 5; //col5
	public const int STATUS        = 6; //col6

	//--------------------------------------------------------------------

	double[] m_textWidthArray = new double[7];
	/// <summary>
	/// Set by SetWidthArray from CalcSize. While it is still null, Write falls back to 50 units per
	/// column.
	/// </summary>
	double[] usableWidthArray = null;    /// returns computed width

	//--------------------------------------------------------------------

	bool m_IsSeparator = false;

	int    m_ID;			// Gerät    100nnn
							// Speicher 200nnn
							// Messung  300nnn
							// Grenze   301nnn
							// Event    500nnn
					
    int    m_subLevel;  // in Y-baumartiger Parameteranzeige wird subLevel durch Symbole dargestellt		
						// die Verschachtelungsebene muss aber für das Drucken gemerkt sein.

	string m_strName = "";
	string m_strValue = "";
	string m_strUnit = "";
	string m_strComment = "";

	Image m_FirstImg;
    Image m_SrcImg;
    Image m_DataImg;

	int  m_ParentID = 0;
	/// <summary>
	/// Set by CPrParameterList.Add. Write walks this chain upward to draw tree lines.
	/// </summary>
	CPrParameter m_Parent=null;

	bool m_HasSiblings = false;

	//--------------------------------------------------------------------

	public CPrParameter()
	{

	}

	//--------------------------------------------------------------------

	public CPrParameter(int id)
	{
		m_ID = id; 
	}


	//--------------------------------------------------------------------

	public CPrParameter(string strText)
	{
		// A text-only row is marked as a separator, and its text is kept as the name.
		m_IsSeparator = true;
		m_strName = strText; 
	}


	//--------------------------------------------------------------------
	public int Sublevel
	{
		get { return m_subLevel; }
		set { m_subLevel = value; }
	}

	//--------------------------------------------------------------------

	public bool IsSeparator
	{
		get { return m_IsSeparator; }
		set { m_IsSeparator = value; }
	}

	//--------------------------------------------------------------------

	public Image FirstImage
	{
		get { return this.m_FirstImg;}
		set { this.m_FirstImg = value;}
	}

	//--------------------------------------------------------------------

	public Image SourceImage
	{
		get { return this.m_SrcImg;}
		set { this.m_SrcImg = value;}
	}

	//--------------------------------------------------------------------

	public Image DataImage
	{
		get { return this.m_DataImg;}
		set { this.m_DataImg = value;}
	}

	//--------------------------------------------------------------------

	public string Name
	{
		get { return this.m_strName ;}
		set { this.m_strName = value;}
	}

	//--------------------------------------------------------------------

	public string Value
	{
		get { return this.m_strValue; }
		set { this.m_strValue = value; }
	}

	//--------------------------------------------------------------------

	public string Unit
	{
		get { return this.m_strUnit; }
		set { this.m_strUnit = value; }
	}

	//--------------------------------------------------------------------

	public string Comment
	{
		get { return this.m_strComment; }
		set { this.m_strComment = value; }
	}


	//--------------------------------------------------------------------

	public int ID
	{
		get { return this.m_ID; }
		set { this.m_ID = value; }
	}

	//--------------------------------------------------------------------

	public int ParentID
	{
		get { return this.m_ParentID; }
		set { this.m_ParentID = value; }
	}

	//--------------------------------------------------------------------

	public CPrParameter Parent
	{
		get { return this.m_Parent; }
		set { this.m_Parent = value; }
	}

	//--------------------------------------------------------------------

	public bool HasSiblings
	{
		get { return this.m_HasSiblings; }
		set { this.m_HasSiblings = value; }
	}


	//--------------------------------------------------------------------

	public double GetTextWidth(int a_index)
	{
		// An index outside 0 to 6 reads as 0 here, and SetTextWidth ignores it.
		if ((a_index >=0) && (a_index < m_textWidthArray.Length))
		{
			return m_textWidthArray[a_index];
		}

		return 0;
	}

	//--------------------------------------------------------------------

	public void SetTextWidth(int a_index, double a_fValue)
	{
		if ((a_index >=0) && (a_index < m_textWidthArray.Length))
		{
			m_textWidthArray[a_index] = a_fValue;
		}
	}


	//--------------------------------------------------------------------

	public void Write(CPrItem item, CPrFixedDocument myDoc)
	{
		// Draws one row: a box the full usable width and item.Height tall, then each column in
		// turn. currPosX is advanced column by column, and every write is relative to it.
		CPrFixedPage page =  myDoc.CurrentPage;
		page.currPosY -= 1;

		System.Windows.Shapes.Rectangle visul = new System.Windows.Shapes.Rectangle();
		visul.Stroke = Brushes.Black;
		visul.StrokeThickness = 1;   // Linienstaerke
		Rectangle    rect = visul;
		         
		page.CR();
		rect.Width  = page.usableWidth;
		rect.Height = item.Height;

		//ZeichnetrKasten um Eintrag
		page.ShowUIElement(rect, rect.Width, rect.Height); 

		double xWidth;
		double sum_width = 0;
		if (usableWidthArray == null)
			usableWidthArray = new double[7] {50,50,50,50,50,50,50}; //wird sonst von SetWidthArres überschrieben

		int countCellTopLine;
		if (Comment != null)
			countCellTopLine = 6;  // include comment
		else
			countCellTopLine = 5;  // exclude comment
        
		// A vertical line is drawn only at i == 5, and so only when the comment column is
		// included. It sits at the sum of columns 0 to 5. With the default 50s that is x = 300.
		for (int i=0; i< countCellTopLine; i++)
		{
			sum_width += usableWidthArray[i];

			if (i == 5)
			{
				page.WriteLineV(sum_width, page.currPosY+1, rect.Height-2, 1);                    
			}
		}

		page.CR();

		if (FirstImage != null)
		{
			page.AddImage(FirstImage, 2, 2);
		}

        page.currPosX += usableWidthArray[NAME_ICON];
		CPrParameter currParameter = this;
		if ( currParameter != null)
		{
		  // Draws tree lines from the innermost level outwards, 12 units apart. This row gets a
		  // tee if it has siblings, otherwise a corner. Each ancestor with siblings gets a
		  // vertical bar. For example, Sublevel 2 with siblings draws a tee at offset 12, and a
		  // parent without siblings adds nothing at offset 0.
		  for (int i=this.Sublevel; i> 0; i--)
		  {
			 int x_offs = 12*(i-1);
			 if ( i == this.Sublevel )
			 {
				  if (currParameter.HasSiblings == true)
					  this.ShowTreeImage(page, 3, x_offs);
				  else
					  this.ShowTreeImage(page, 1, x_offs);
			 }
			 else
			 {
				 if (currParameter.HasSiblings == true)
					 this.ShowTreeImage(page, 2, x_offs);
				 // else : no image because unused level	
			 }
			 
			 currParameter = currParameter.Parent;  // one level up
			 if (currParameter == null)
				 break;
		  }
		}

        // The name is indented 12 units per sublevel and trimmed when its measured width exceeds
        // the column less 4 and the indent. For example, a column of 200 at sublevel 2 leaves 172.
        int subLevelOffset = (int)this.Sublevel * 12;

		xWidth = usableWidthArray[NAME_TEXT] - 4 - subLevelOffset;
		if(m_textWidthArray[NAME_TEXT]<= xWidth)
		{
			page.WriteTextRaw(this.Name, 2+subLevelOffset, 0);
		}
		else
		{
			page.WriteTextRawTrim(this.Name, 2+subLevelOffset, 0, xWidth);
		}

		page.currPosX += usableWidthArray[NAME_TEXT];
        
		if (this.SourceImage != null)
		{
			page.AddImage(SourceImage, 2, 2);
		}

		page.currPosX += usableWidthArray[VALUE_ICON];

		if (this.DataImage != null)
		{
			page.AddImage(DataImage, 2, 2);
		}

		page.currPosX += usableWidthArray[VALUE_ICON];

		string value = this.Value;
		// The value is written only when it is non-empty and its column is wider than 2 units.
		if ((value != "") && (usableWidthArray[VALUE_TEXT] > 2))
		{
			xWidth = usableWidthArray[VALUE_TEXT]-4;
			if(m_textWidthArray[VALUE_TEXT]<= xWidth)
			{
				page.WriteValueRaw(value, usableWidthArray[VALUE_TEXT]-4, -2, 0.0);
			}
			else
			{
				page.WriteValueRawTrim(value, xWidth, 2, 0.0);
			}
		}

		page.currPosX += usableWidthArray[VALUE_TEXT];

		xWidth = usableWidthArray[VALUE_DIM] - 4 - subLevelOffset;
		if (m_textWidthArray[VALUE_DIM] <= xWidth )
		{
			page.WriteTextRaw(this.Unit, 2, 0);
		}
		else
		{
			page.WriteTextRawTrim(this.Unit, 2, 0, xWidth);
		}

		page.currPosX += usableWidthArray[VALUE_DIM];
		// usableWidthArray[6] == 0  falls nicht gedruckt

		if (Comment != null)
		{
			if (Comment != "") 
			{
				xWidth = usableWidthArray[STATUS] - 4 - subLevelOffset;
				if (m_textWidthArray[STATUS] <= xWidth)
				{
					page.WriteTextRaw(this.Comment, 2, 0);
				}
				else
				{
					page.WriteTextRawTrim(this.Comment, 2, 0, xWidth);
				}
			}
		}

	}

	//-------------------------------------------
	public void ShowTreeImage(CPrFixedPage page, int num, double xOffs)
	{
        // Positions are relative to the current cursor. num 1 draws a corner, 2 a 14-unit vertical
        // bar, 3 a tee, and 0 or any other value draws nothing.
        double x_pos = (double)page.currPosX + xOffs + 6;  //black icon width
		double y_pos = (double)page.currPosY+7;
		
		switch (num)
		{
			case 0: // Leer  
				break;
				
			case 1: // _
				page.WriteLineV(x_pos, y_pos-6, 7, 1);
				page.WriteLineH(x_pos, y_pos, 6, 1);
                break;
				
			case 2: //  |
				page.WriteLineV(x_pos, y_pos-6, 2*7, 1);
                break;

			case 3:				// |-
				page.WriteLineV(x_pos, y_pos-7, 2*7, 1);
				page.WriteLineH(x_pos, y_pos, 6, 1);
				break;
		}
	}


	//-------------------------------------------
	public void SetWidthArray(Array wArray)
	{
		//clon, nicht uebernehmen
		this.usableWidthArray  = (double[])wArray.Clone();
	}


} // class CPrParameter



//================================================================================
//================================================================================

public class CPrParameterList  : List<CPrParameter>
{
	double[] defaultArray;
	double[] usedArray;
	double[] restArray;

	//--------------------------------------------
	public void Add(CPrParameter a_param, int a_parentID)
	{
		int count = this.Count;
		a_param.ParentID = a_parentID;

		if (a_parentID != 0)
		{
			for(int idx = count-1; idx >= 0; idx--)
			{
				if (this[idx].ID == a_parentID)
				{
					a_param.Parent = this[idx];
					break;
				}
			}
		}

		this.Add(a_param);
	}


	//--------------------------------------------
	public void AddSeparator(string a_strText)
	{
		CPrParameter param = new CPrParameter(a_strText);
		this.Add(param);
	}


	/// <summary>
	/// Splits the page width into seven columns and hands the result to every parameter. Three
	/// 14-unit icon columns are taken first. Of the rest, comments get 25%, value 28% and unit 15%
	/// (or value 30% and unit 15% without comments), and the name gets what remains. For example,
	/// width 742 with comments leaves 700, split into comment 175, value 196, unit 105 and name
	/// 224.
	/// </summary>
	public bool CalcSize(CPrFixedDocument a_myDoc, double a_pageWidth, bool a_bPrintComments, CPrintDataObject a_PrintData)
	{
		defaultArray = new double[7] {14, 300, 14, 14, 200, 60, 0};
		usedArray = new double[7];
		restArray = new double[7];

		double portion_sum;
		double H_ortiz;
		
		double hpos = a_pageWidth;

		H_ortiz = (double)0;
		portion_sum = 0;

		//---------------------------------

		hpos = a_pageWidth;
		defaultArray[0] = 14;
		defaultArray[3] = 14;
		defaultArray[3] = 14;

		hpos -= 3*14;  // from total width (icons and underline)

		// Under 200 units left, it returns early and the rows keep their earlier widths.
		if (hpos < 200)
		{
			// break
			return false;
		}

		//---------------------------------

		if (a_bPrintComments)
		{
			defaultArray[6] = 25*hpos/100;
			defaultArray[4] = 28*hpos/100;
			defaultArray[5] = 15*hpos/100;
		}
		else
		{
			defaultArray[6] = 0;
			defaultArray[4] = 30*hpos/100;
			defaultArray[5] = 15*hpos/100;
		}

		hpos -= defaultArray[6];
		hpos -= defaultArray[4];
		hpos -= defaultArray[5];
		defaultArray[1] = hpos;

		//------------------
		restArray[0] = defaultArray[0];
		restArray[1] = defaultArray[1];
		restArray[3] = defaultArray[3];
		restArray[3] = defaultArray[3];
		restArray[4] = defaultArray[4];
		restArray[5] = defaultArray[5];
		restArray[6] = defaultArray[6];

		//------------------

		foreach(CPrParameter param in this)
		{
			// usedArray collects the widest content plus 4 units per column over all parameters.
			// Names also count 12 units per sublevel.
			usedArray[0] = defaultArray[0];

			string tString = param.Name;
			Size tsize = a_myDoc.CurrentPage.TextSize(tString);
			param.SetTextWidth(CPrParameter.NAME_TEXT, tsize.Width); // ohne Einrueckung
			tsize.Width += 4;
			if (param.Sublevel > 0)
			{
				tsize.Width += param.Sublevel*12;
			}
			if (tsize.Width > usedArray[CPrParameter.NAME_TEXT])
			{
				usedArray[CPrParameter.NAME_TEXT] = tsize.Width;
			}

			usedArray[CPrParameter.VALUE_ICON      ] = defaultArray[CPrParameter.VALUE_ICON];
			usedArray[CPrParameter.VALUE_ICON      ] = defaultArray[CPrParameter.VALUE_ICON];

			tString = param.Value;
			tsize = a_myDoc.CurrentPage.TextSize(tString);
			param.SetTextWidth(CPrParameter.VALUE_TEXT, tsize.Width); 
			tsize.Width += 4;
			if (tsize.Width > usedArray[CPrParameter.VALUE_TEXT])
			{
				usedArray[CPrParameter.VALUE_TEXT] = tsize.Width;
			}

			tString = param.Unit;
			tsize = a_myDoc.CurrentPage.TextSize(tString);
			param.SetTextWidth(CPrParameter.VALUE_DIM, tsize.Width); 
			tsize.Width += 4;
			if (tsize.Width > usedArray[CPrParameter.VALUE_DIM])
			{
				usedArray[CPrParameter.VALUE_DIM] = tsize.Width;
			}

			if (a_bPrintComments == true)
			{
				tString = param.Comment;
				tsize = a_myDoc.CurrentPage.TextSize(tString);
				param.SetTextWidth(CPrParameter.STATUS, tsize.Width); 
				tsize.Width += 4;
				if (tsize.Width > usedArray[CPrParameter.STATUS])
				{
					usedArray[CPrParameter.STATUS] = tsize.Width;
				}
			}
			else
			{
				usedArray[CPrParameter.STATUS] = 0;
			}

		} // end foreach

		H_ortiz = 0;
		bool uneven = false;
		
		// Sums the needed widths and turns restArray into slack, the default minus the needed
		// width. A negative slack marks a column as too narrow, and usedArray is reset to the
		// defaults before redistribution.
		for ( int i = 0; i < 7; i++)
		{
			H_ortiz += this.usedArray[i];
			this.restArray[i] -= this.usedArray[i];

			if (this.restArray[i] < 0)
				uneven = true;

			this.usedArray[i] = this.defaultArray[i];
		}
		
		//---------------------------------
		// gleiche rest-breite auf einzelne spalten verteilen, falls einzelne spalten zu breit
		if (uneven)
		{
			// Each too-narrow text column takes 1 unit at a time from the column with the most
			// positive slack until it fits or no slack is left. For example, value needing 14 more
			// while name has 100 spare moves 14 units, giving both 210.
			for (int i = 0; i < 7; i++)
			{
				if ((i==CPrParameter.NAME_ICON) || (i==CPrParameter.SOURCE_ICON) || (i==CPrParameter.VALUE_ICON))
					continue;

				while (this.restArray[i] < 0)
				{
					int maxIndex = GetMaxRestIndex();
					if (maxIndex < 0)
						break;

					this.restArray[maxIndex] -= 1;
					this.usedArray[maxIndex] -= 1;

					this.restArray[i] += 1;
					this.usedArray[i] += 1;
				}
			}
		}

		// Every row receives its own copy of the same final widths.
		foreach(CPrParameter param in this)
		{
			param.SetWidthArray(this.usedArray);
		}
	
		// Returns true only when the total needed width reaches the page width.
		if ( H_ortiz < a_pageWidth )
		{
			return false;
		}

		return true;
		
	} // end compute diff


	//----------------------
	private int GetMaxRestIndex()
	{
		// Returns the index with the largest positive slack, or -1 when none is positive. Ties go
		// to the lowest index.
		double maxRest = 0;
		int nMaxIndex = -1;

		for (int i = 0; i < 7; i++)
		{
			if (this.restArray[i]  > maxRest)
			{
				maxRest = this.restArray[i];
				nMaxIndex = i;
			}
		}

		return nMaxIndex;
	}



}  // end class CPrParameterList
}


namespace IXRIRIO.PrUtils
{
public static class CPrintUtils
{
	public static bool EqualPageSettings(System.Drawing.Printing.PageSettings a_dest, System.Drawing.Printing.PageSettings a_source)
	{
		// Compares paper size, bounds, hard margins, orientation and margins, and returns false at
		// the first difference.
		if (!a_dest.PaperSize.Equals(a_source.PaperSize))
			return false;
		if (!a_dest.Bounds.Equals(a_source.Bounds))
			return false;
		if (a_dest.HardMarginX != a_source.HardMarginX)
			return false;
		if (a_dest.HardMarginY != a_source.HardMarginY)
			return false;
		if (a_dest.Landscape != a_source.Landscape)
			return false;
		if (!a_dest.Margins.Equals(a_source.Margins))
			return false;
		return true;
	}


	public static bool EqualPrinterSettings(System.Drawing.Printing.PrinterSettings a_dest, System.Drawing.Printing.PrinterSettings a_source)
	{
		// Printers count as equal when their names match. No other printer setting is compared.
		if (a_dest.PrinterName != a_source.PrinterName)
			return false;
		return true;
	}

}
}

namespace IXRIRIO.PrUtils
{

	//-------------------------------------------------------------------

	public static class CTextUtils
	{

		// for custom print dialog
		public static TextBlock Clone(TextBlock a_source)
		{
			// Only font size, weight and wrapping are copied. The text and all other properties
			// start at their defaults.
			TextBlock destText;

			destText = new TextBlock();
			destText.FontSize   = a_source.FontSize;
			destText.FontWeight = a_source.FontWeight;
			destText.TextWrapping = a_source.TextWrapping;

			return destText;
		}


		//--------------------------------------------------------------------
		
		static string[] ValueListe = new string[] {"keine meldung"};

		public static string SubstiteValueString(string a_strText)
		{
			if (CTextUtils.ContainsStringInList(a_strText, ValueListe))
				return "---";
			else
				return a_strText;
        }


		//--------------------------------------------------------------------

		public static bool ContainsStringInList(string a_strMsg, string[] a_Liste)
		{
			// An empty message never matches. The message is lowercased with the invariant
			// culture, but list entries are compared as given, so only lowercase entries can
			// match.
			if (a_strMsg == "")
				return false;

			foreach (string strElem in a_Liste)
			{
				if (a_strMsg.ToLowerInvariant().Contains(strElem) == true)
					return true;
			}
			return false;
		}


		//--------------------------------------------------------------------

		public static string GetDateTimeString(DateTime a_date , String a_lang)
		{
			// a_lang is not used. The "g" format gives the short date and short time of the
			// current culture.
			return a_date.ToString("g", CultureInfo.CurrentCulture);
		}

	} // end CTextUtils

} // end namespace IXRIRIO.PrUtils


namespace IXRIRIO.TV4DatabasePrinter
{ 
	/// <summary>
	/// Wraps a single Visual in a FrameworkElement so it can be placed where an element is
	/// required. VisualCollection(this) makes the host its parent, and the overrides below report
	/// that one child.
	/// </summary>
	class CMyVisualHost : FrameworkElement
	{
		VisualCollection m_children;

		public CMyVisualHost(Visual a_visual)
		{
			m_children = new VisualCollection(this);

			m_children.Add(a_visual);
		}

		protected override int VisualChildrenCount 
		{
			get { return m_children.Count; }
		}

		protected override Visual GetVisualChild(int index) 
		{
			if (index < 0 || index >= m_children.Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			return m_children[index];
		}
	} 
	
} //end namespace
