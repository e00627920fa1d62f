using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

//Print multiple pages:
//http://msdn.microsoft.com/en-us/library/ms750429.aspx

namespace IXRIRIO.TV4DatabasePrinter
{
    public static class PrT2
    {
        public static void Print2P(PrintDialog pd)
        {
            // Create a FixedDocument
            FixedDocument doc = new FixedDocument();
            // The printable area comes from the dialog, so the page size follows the chosen
            // printer and paper.
            doc.DocumentPaginator.PageSize = new Size( pd.PrintableAreaWidth, pd.PrintableAreaHeight );

            //PAGE 1
            // Create a FixedPage
            FixedPage firstPage = new FixedPage();
            // Each FixedPage has to get the paginator size itself, or it will not fill the printed
            // sheet.
            firstPage.Width = doc.DocumentPaginator.PageSize.Width;
            firstPage.Height = doc.DocumentPaginator.PageSize.Height;

            // Add a TextBlock to the FixedPage
            TextBlock firstPageText = new TextBlock();
            firstPageText.Text = "This is the first page";
            firstPageText.FontSize = 40;
            // WPF units are 1/96 inch, so a margin of 96 is one inch on every side.
            firstPageText.Margin = new Thickness( 96 );

            firstPage.Children.Add( firstPageText );

            // Add the first page to the document
            PageContent firstPageContent = new PageContent();
            ((IAddChild)firstPageContent).AddChild( firstPage );
            // Pages print in the order they are added, so this page comes first.
            doc.Pages.Add( firstPageContent );

            //PAGE 2
            // Create a FixedPage
            FixedPage secondPage = new FixedPage();
            secondPage.Width = doc.DocumentPaginator.PageSize.Width;
            secondPage.Height = doc.DocumentPaginator.PageSize.Height;

            // Add a TextBlock to the FixedPage
            TextBlock secondPageText = new TextBlock();
            secondPageText.Text = "This is NOT the first page";
            secondPageText.FontSize = 40;
            secondPageText.Margin = new Thickness( 96 );

            secondPage.Children.Add( secondPageText );

            // Add the second page to the document
            PageContent secondPageContent = new PageContent();
            ((IAddChild)secondPageContent).AddChild( secondPage );
            doc.Pages.Add( secondPageContent );

            // The string is the job name shown in the print queue and is not printed on the page.
            pd.PrintDocument( doc.DocumentPaginator, "My first document" );
        }

        /// <summary>
        /// Both blocks sit at the top left of one page, so only their margins separate them. The
        /// title starts 80 units in and the text starts 140 units in.
        /// </summary>
        public static void SamplePage(PrintDialog pd, string strTitle, string strText)
        {
            // Create a FixedDocument
            FixedDocument doc = new FixedDocument();
            doc.DocumentPaginator.PageSize = new Size( pd.PrintableAreaWidth, pd.PrintableAreaHeight );

            // Create a FixedPage
            FixedPage page = new FixedPage();
            page.Width = doc.DocumentPaginator.PageSize.Width;
            page.Height = doc.DocumentPaginator.PageSize.Height;

            // Add a Title TextBlock to the FixedPage
            TextBlock titleText = new TextBlock();
            titleText.Text = strTitle;
            titleText.FontSize = 40;
            titleText.Margin = new Thickness( 80 );

            page.Children.Add( titleText );

            // Add a Text TextBlock to the FixedPage
            TextBlock text = new TextBlock();
            text.Text = strText;
            text.FontSize = 20;
            text.Margin = new Thickness( 140 );

            page.Children.Add( text );

            // Add the page to the document
            PageContent pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild( page );
            doc.Pages.Add( pageContent );

            // Empty or null title and text still print a page, with those blocks left blank.
            pd.PrintDocument( doc.DocumentPaginator, "My first document" );
        }
    }
}
