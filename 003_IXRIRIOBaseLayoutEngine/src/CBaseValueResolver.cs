/*
 * Expands display text: a leading '$' swaps the whole string for a language resource, and each
 * '{...}' span is evaluated as a link expression through CValueEvaluator and spliced back in, with
 * '{{' giving a literal brace. parseText returns the expanded text, while isVolatile runs the same
 * expansion only to report whether any link was substituted.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.BaseLayoutEngine
  {
  public class CBaseValueResolver : IValueResolver
    {
    private CWPFLanguageResourceManager m_rm;
    private ILinkResolver m_linkResolver;

    public CBaseValueResolver(CWPFLanguageResourceManager a_rm, ILinkResolver a_linkResolver)
      {
      m_rm = a_rm;
      m_linkResolver = a_linkResolver;
      }

    /// <summary>
    /// Rewrites strText from left to right; a_bVolatile ends true once any link span has been
    /// replaced, which tells callers that the text depends on values supplied by the link resolver.
    /// </summary>
    private string parseTextInternal(string a_strText, bool a_bResolveLinksAndTerms, out bool a_bVolatile)
      {
      a_bVolatile = false;

      string strText = a_strText;

      // resolve terms
      if (a_strText.StartsWith("$"))
        {
        // Terms are resolved even when link resolution is off; when it is on, the resource string
        // is then scanned for links below.
        strText = m_rm.getString(a_strText.Substring(1));
        }

      // resolve links
      if (a_bResolveLinksAndTerms)
        {
        int i = 0;

        while (true)
          {
          // find the first opening {
          i = strText.IndexOf("{", i);

          // A '{' that is the last character has no following character to inspect and is kept as
          // it is.
          if (i < 0 || i + 1 >= strText.Length)
            {
            break;
            }

          // '{' - special characters
          else if (strText[i + 1] == '{')
            {
            // '{{' as substitute for {
            // remove the first {
            strText = strText.Remove(i, 1);

            // Steps past the remaining brace so it is not read as a link start; e.g. "a{{b"
            // becomes "a{b" and the search resumes after that '{'.
            i++;
            }

          // '{' <- link start
          else
            {
            int j = i + 1;
            int nBC = 1; // how many closing brackets needed
            // Counts nested braces so that in "{f({b})}" the span ends at the outer '}', not at
            // the first one.
            while (true)
              {
              if (j >= strText.Length)
                {
                throw new Exception("Missing closing '}'");
                }
              if (strText[j] == '{')
                {
                nBC++;
                }
              if (strText[j] == '}')
                {
                nBC--;
                if (nBC == 0)
                  {
                  break;
                  }
                }

              j++;
              }

            // substitute link with it's evaluated value
            string strRawLink = strText.Substring(i + 1, j - i - 1);

            // For "x={a+1}", i=2 and j=6, so the link text is "a+1" and the five characters
            // "{a+1}" are replaced by its value.
            CValueEvaluator x = new CValueEvaluator(strRawLink, m_linkResolver, null);
            x.updateResult();

            var val = x.currentValue.ToString();

            if (x.currentValue is double)
              {
              val = val.Replace(',', '.'); // to prevent problems, when double tries to interpret the , separator
              }

            // The evaluated value is expanded again, so any terms and links it contains are
            // resolved as well.
            val = parseText(val, true);

            // substitute
            strText = strText.Remove(i, j - i + 1);
            strText = strText.Insert(i, val);

            // volatile definition...
            a_bVolatile = true;
            }
          }
        }

      return strText;
      }

    private bool isValidLinkChar(char a_char)
      {
      if (char.IsDigit(a_char))
        {
        return true;
        }
      if (char.IsLetter(a_char))
        {
        return true;
        }
      if (a_char == '_')
        {
        return true;
        }
      if (a_char == '.')
        {
        return true;
        }

      return false;
      }

    public string parseText(string a_strRawText, bool a_bResolveLinks)
      {
      bool v = false;
      // The volatility flag is discarded here; isVolatile is the way to obtain it.
      return this.parseTextInternal(a_strRawText, a_bResolveLinks, out v);
      }

    public bool isVolatile(string a_strRawText)
      {
      bool v = false;

      // Links are always resolved here, because volatility is only known once a substitution
      // happens; the expanded text is discarded.
      parseTextInternal(a_strRawText, true, out v);

      return v;
      }
   }
  }
