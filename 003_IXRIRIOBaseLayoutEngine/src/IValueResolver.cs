/*
 * Contract for expanding raw text and reporting whether its links make it volatile.
 */
namespace IXRIRIO.BaseLayoutEngine
  {
  public interface IValueResolver
    {
    string parseText(string a_strRawText, bool a_bResolveLinks);

    bool isVolatile(string a_strRawText);
    }
  }
