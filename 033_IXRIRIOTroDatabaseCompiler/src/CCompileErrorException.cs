/*
 * Builds an exception from Roslyn compile diagnostics; the message gives the failure count and the
 * first diagnostic and, when that diagnostic has a valid source location, lists up to 100 source
 * lines on each side of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.CodeAnalysis;

namespace IXRIRIO.TroDatabaseCompiler
{
    public class CCompileErrorException : Exception
    {
        public IEnumerable<Diagnostic> failures { get; private set; }
        public CCompileErrorException(string a_strSourceCode, IEnumerable<Diagnostic> a_failures)
            : base(getMessage(a_strSourceCode, a_failures))
        {
            this.failures = a_failures;
        }

        private static string getMessage(string a_strSourceCode, IEnumerable<Diagnostic> a_failures)
        {
            // First() throws on an empty sequence, so callers must pass at least one diagnostic.
            var first = a_failures.First();
            string strMessage = "";

            // Stripping '\r' before splitting on '\n' yields one entry per line for both CRLF and
            // LF text.
            String[] strSource = a_strSourceCode.Replace("\r", "").Split('\n');
            strMessage = String.Format("{0} Error(s) during Compilation. Showing first one:{1}{1}", a_failures.Count(), Environment.NewLine);
            
            strMessage += first.ToString();
            if (first.Location != Location.None && first.Location.IsInSource)
                if (first.Location.GetLineSpan().IsValid)
                {
                    int nLine = first.Location.GetLineSpan().StartLinePosition.Line;
                    strMessage += Environment.NewLine + "SourceCode:" + Environment.NewLine;
                    for (int i = Math.Max(0, nLine - 100); i <= Math.Min(strSource.Length - 1, nLine + 100); ++i)
                        strMessage += (i + 1).ToString() + ": " + strSource[i] + Environment.NewLine;
                }

            strMessage += Environment.NewLine;
            return strMessage;
        }
    }
}
