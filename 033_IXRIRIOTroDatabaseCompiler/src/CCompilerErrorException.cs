/*
 * Exception that carries a CodeDom compiler error collection next to its message, so a handler can
 * read the individual compiler errors through the errors property.
 */
using System;
using System.CodeDom.Compiler;

namespace IXRIRIO.TroDatabaseCompiler
{
    public class CCompilerErrorException : Exception
    {
        CompilerErrorCollection m_errors;
        public System.CodeDom.Compiler.CompilerErrorCollection errors
        {
            get { return m_errors; }
        }

        public CCompilerErrorException(string a_strMessage, System.CodeDom.Compiler.CompilerErrorCollection a_errorCollection)
            : base(a_strMessage)
        {
            // The collection is kept as passed, without a copy or null check, so errors returns
            // whatever reference the caller supplied.
            m_errors = a_errorCollection;
        }
    }
}
