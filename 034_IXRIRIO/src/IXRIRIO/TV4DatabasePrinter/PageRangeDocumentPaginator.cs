using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXRIRIO.TV4DatabasePrinter
{
  /// <summary>Hands the printer only the pages of a range (1-based, inclusive) of another paginator's document.</summary>
  public class PageRangeDocumentPaginator : DocumentPaginator
  {
    private DocumentPaginator m_paginator;
    private int m_nStartIndex;
    private int m_nEndIndex;

    public PageRangeDocumentPaginator(DocumentPaginator a_paginator, PageRange a_pageRange, CPrintDataObject a_PrintDaten)
    {
      m_paginator = a_paginator;
      m_nStartIndex = a_pageRange.PageFrom - 1;
      m_nEndIndex = a_pageRange.PageTo - 1;
      // The range never reaches past the pages that were built.
      if (m_nEndIndex > a_PrintDaten.maxSeiten - 1)
      {
        m_nEndIndex = a_PrintDaten.maxSeiten - 1;
      }
    }

    public override DocumentPage GetPage(int a_nPageNumber)
    {
      return m_paginator.GetPage(a_nPageNumber + m_nStartIndex);
    }

    public override bool IsPageCountValid { get { return true; } }

    public override int PageCount
    {
      get { return m_nStartIndex > m_nEndIndex ? 0 : m_nEndIndex - m_nStartIndex + 1; }
    }

    public override Size PageSize
    {
      get { return m_paginator.PageSize; }
      set { m_paginator.PageSize = value; }
    }

    public override IDocumentPaginatorSource Source { get { return m_paginator.Source; } }
  }
}
