namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Available export fileformats.
    /// </summary>
    public enum TExportFileFormat { 
      /// <summary>
      /// XML_ONE_TABLE is the first member and therefore the default export format.
      /// </summary>
      XML_ONE_TABLE,
      XML_MANY_TABLES,
      CSV_COMMA,
      CSV_SEMICOLON,
      CSV_TAB
    }
}
