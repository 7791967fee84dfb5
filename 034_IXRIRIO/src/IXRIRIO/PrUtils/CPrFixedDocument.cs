/*
 * Builds a printable document from pages kept in four lists (single, cover, contents and body),
 * then numbers the pages and hands them over in print order. GetNewPage creates a page, makes it
 * the current page and appends it to the chosen list, and callers then write onto CurrentPage.
 * AddDirectory collects contents entries while body pages are produced. CombinePages then lays out
 * the contents pages, fills in their page numbers and adds footer pagination to every page.
 * RemovePages empties the body and single lists afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Windows;
using System.Windows.Documents;
using IXRIRIO.TV4DatabasePrinter;
using TroDatabasePrinter;
using System.Linq;


namespace IXRIRIO.PrUtils
{
  public class CPrFixedDocument
  {
    /// <summary>
    /// Selects which list GetNewPage appends the new page to.
    /// </summary>
    public enum ListTyp { SINGLELIST, COVERLIST, CONTENTLIST, PAGELIST };
    /// <summary>
    /// Value for the a_bInitialize argument of GetNewPage: the page gets only Init and TextDefault.
    /// </summary>
    public const bool RAW_PAGE = false;
    public const bool INITIALIZE_PAGE = true;

    private CPrintDataObject m_PrintDaten;
    private FixedDocument m_FixedDocument = null;

    private CPrFixedPage m_currPage = null;
    /// <summary>
    /// Points at one of the four page lists, as chosen by the last GetNewPage call.
    /// </summary>
    private List<CPrFixedPage> m_currList = null;

    private List<CPrFixedPage> m_SingleList = new List<CPrFixedPage>();
    private List<CPrFixedPage> m_CoverList = new List<CPrFixedPage>();
    private List<CPrFixedPage> m_ContentList = new List<CPrFixedPage>();
    private List<CPrFixedPage> m_PageList = new List<CPrFixedPage>();

    private CContentItemList m_ContentItems = new CContentItemList();

    private string m_strLevel = "";

    /// <summary>
    /// Translated legend texts, built when the first body page is created and reused for later body
    /// pages.
    /// </summary>
    private List<string> legTexte = null;

    // CPrFixedDocument:
    public CPrFixedDocument( CPrintDataObject a_PrintDaten )
    {
      m_PrintDaten = a_PrintDaten;

      // Create a FixedDocument
      m_FixedDocument = new FixedDocument();
    }

    public PageContentCollection Pages { get { return m_FixedDocument.Pages; } }
    public DocumentPaginator DocumentPaginator { get { return m_FixedDocument.DocumentPaginator; } }
    public FixedDocument fixedDocument { get { return m_FixedDocument; } set { m_FixedDocument = value; } }
    public CPrFixedPage CurrentPage { get { return m_currPage; } }
    public List<CPrFixedPage> CoverList { get { return m_CoverList; } }
    public List<CPrFixedPage> ContentList { get { return m_ContentList; } }
    public List<CPrFixedPage> PageList { get { return m_PageList; } }
    public string UserLevel { get { return m_strLevel; } set { m_strLevel = value; } }

    /// <summary>
    /// An initialized page shows the header. A body page also reserves bottom margin for the legend
    /// (its height plus 18) and shows the legend as a caption. A contents page gets its tab stops.
    /// The page is appended to its list only after this setup.
    /// </summary>
    public CPrFixedPage GetNewPage( ListTyp a_typ, bool a_bInitialize )
    {
      switch( a_typ )
      {
        case ListTyp.SINGLELIST: { m_currList = m_SingleList; } break;
        case ListTyp.COVERLIST: { m_currList = m_CoverList; } break;
        case ListTyp.CONTENTLIST: { m_currList = m_ContentList; } break;
        case ListTyp.PAGELIST: { m_currList = m_PageList; } break;
      }

      m_currPage = new CPrFixedPage( m_PrintDaten );
      if( a_bInitialize )
      {
        m_currPage.ShowHeader();
        if( a_typ == ListTyp.PAGELIST )
        {
          CPrLegende legend = new CPrLegende();
          // Translation happens only while the body list is still empty, and legTexte holds the
          // translated entries in place.
          if( m_PageList.Count == 0 )
          {
            legTexte = legend.Texte;
            for( int i = 0; i < legTexte.Count; i++ )
            {
              string k = legTexte[i];
              string ttt = m_PrintDaten.Translate( k );
              legTexte[i] = ttt;
            }
          }
          if( legTexte != null ) legend.Texte = legTexte;
          m_currPage.BottomTextMargin += legend.Height + 18.0;
          m_currPage.ShowCaption( legend );
        }

        m_currPage.Init();
        m_currPage.TextDefault();
        if( a_typ == ListTyp.CONTENTLIST ) m_currPage.SetContentTabs();
      }
      else
      {
        m_currPage.Init();
        m_currPage.TextDefault();
      }

      m_currList.Add( m_currPage );

      return m_currPage;
    }

    /// <summary>
    /// Passes the entry to the contents item list and returns that list's string.
    /// </summary>
    public string AddDirectory( string a_strText, int a_nlevel, int a_nPageNo )
    {
      string str = m_ContentItems.AddItem( a_strText, a_nlevel, a_nPageNo );
      return str;
    }

    /// <summary>
    /// Whether or not the text is empty, the position moves up by 1 and the text is written with a
    /// border.
    /// </summary>
    public void WriteSeparator( CPrItem a_item )
    {
      string str = a_item.Text;
      if( str != "" )
      {
        CurrentPage.currPosY -= 1.0;
        CurrentPage.WriteTextWithBorder( str, a_item.Height );
      }
      else
      {
        CurrentPage.currPosY -= 1.0;
        CurrentPage.WriteTextWithBorder( str, a_item.Height );
      }
    }

    /// <summary>
    /// Makes two passes over the contents entries with the same line-breaking rules (new page below
    /// 20 remaining, 30 per line, 8 extra when returning to level 1). The first pass writes the
    /// texts and creates the contents pages. The second pass revisits those pages to write page
    /// numbers, which depend on how many contents pages exist. Returns the size of fullPageList, or
    /// 0 when stopped.
    /// </summary>
    public int CombinePages()
    {
      int numCover = 0;
      int numTotal = 0;
      int num = 0;

      string strDate = DateTime.Now.ToString( "g", CultureInfo.CurrentCulture );//General date short time pattern
      string strHeader = m_PrintDaten.Translate( "TV4Print.DatumUhrzeit" ) + ": " + strDate;
      string strHeaderAndPageCount = strHeader + "       " + m_PrintDaten.Translate( "TV4Print.Seite" ) + " ";
      // The last 80 units of the usable width are reserved for the page-number column.
      double TabMax = m_PrintDaten.UsableWidth - 80;
      double TabSeitenzahl = TabMax;
      m_currList = m_ContentList;
      GetNewPage( ListTyp.CONTENTLIST, true );
      CurrentPage.currPosY = 100;
      CurrentPage.Title1("" );
      CurrentPage.currPosY = 180;

      int nOldLevel = 0;
      foreach( CContentItem item in m_ContentItems.List )
      {
        if( CurrentPage.RestY < 20 )
        {
          GetNewPage( ListTyp.CONTENTLIST, true );
        }
        else
        {
          // Adds a gap when the level drops back to 1, for example after a level 2 entry.
          if( (item.Level == 1) && (item.Level < nOldLevel) ) CurrentPage.newLine( 8 );
        }

        // Tab einstellen:
        nOldLevel = item.Level;
        CurrentPage.Tab_Goto( item.Level - 1 );

        // Text - Ebene beachten!!!! und Strich!!!
        if( nOldLevel > 0 )
        {
          // Level 0 entries write no text but still use a line.
          CurrentPage.WriteTextWithLine( item.Text, TabSeitenzahl, TextTrimming.CharacterEllipsis );
        }
        CurrentPage.newLine( 30 );
      }
      // With no entries, the empty contents page is dropped so it is not counted or printed.
      if( m_ContentItems.List.Count == 0 )
      {
        m_ContentList.Clear();
      }

      // Example: 1 cover page, 2 contents pages and 10 body pages with contents printed give
      // numCover 3 and numTotal 13, so the first body page is number 4.
      numCover = CoverList.Count + ( m_PrintDaten.ChkInhaltsverzeichnis ? ContentList.Count : 0 ); // contents pages count only when printed
      numTotal = numCover + PageList.Count;
      num = 0;

      m_ContentItems.AddPageOffset( numCover );

      // Seitenzahlen fuellen:
      if( ContentList.Count > 0 )
      {
        int i = 0; nOldLevel = 0;
        m_currList = m_ContentList;
        m_currPage = m_ContentList[i];
        m_currPage.Init();
        // Matches the start position used in the first pass so the numbers line up with their
        // texts.
        m_currPage.currPosY = 180;
        foreach( CContentItem item in m_ContentItems.List )
        {
          if( m_currPage.RestY < 20 )
          {
            // Stops if the entries need more pages than the first pass created.
            if( ( ++i ) >= m_ContentList.Count ) break;
            m_currPage = m_ContentList[i];
            m_currPage.Init();
          }
          else
          {
            if( ( item.Level == 1 ) && ( item.Level < nOldLevel ) ) CurrentPage.newLine( 8 );
          }

          // Schreiben der Seitenzahl:
          nOldLevel = item.Level;

          // Seite einstellen:
          if( nOldLevel > 0 )
          {
            CurrentPage.currPosX = TabMax;
            CurrentPage.WriteValueRaw( item.PageNo.ToString(), 80);
          }
          CurrentPage.newLine( 30 );
        }
      }

      // Foot Pagination:
      foreach( CPrFixedPage page in CoverList )
      {
        // num runs on across all lists, and pages are appended to fullPageList in print order:
        // cover, contents (if enabled), then body.
        page.FootPagination( strHeaderAndPageCount, ++num, numTotal, UserLevel);
        m_PrintDaten.fullPageList.Add( page ); // fuer Druck auf Seitenreihenfolge bringen
      }
      if( m_PrintDaten.ChkInhaltsverzeichnis ) foreach( CPrFixedPage page in ContentList )
      {
        page.FootPagination( strHeaderAndPageCount, ++num, numTotal, UserLevel );
        m_PrintDaten.fullPageList.Add( page ); // fuer Druck auf Seitenreihenfolge bringen
      }
      foreach( CPrFixedPage page in PageList )
      {
        page.FootPagination( strHeaderAndPageCount, ++num, numTotal, UserLevel );
        m_PrintDaten.fullPageList.Add( page ); // fuer Druck auf Seitenreihenfolge bringen

        if( !m_PrintDaten.PrintDirectly )
        {
          m_PrintDaten.ProgressValue = 100 * num / PageList.Count();
          // Progress is reported only when not printing directly, and a stop request returns 0.
          if( m_PrintDaten.Stop ) return 0;
        }
      }

      return m_PrintDaten.fullPageList.Count;
    }

    /// <summary>
    /// Only the body and single pages are cleared, and the cover and contents lists keep their
    /// pages.
    /// </summary>
    public void RemovePages()
    {
      foreach( CPrFixedPage page in m_PageList )
      {
        page.RemoveItems();
      }
      m_PageList.Clear();
      foreach( CPrFixedPage page in m_SingleList )
      {
        page.RemoveItems();
      }
      m_SingleList.Clear();
    }
  }
}
