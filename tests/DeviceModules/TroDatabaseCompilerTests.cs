using System.Linq;
using IXRIRIO.TroDatabaseCompiler;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace IXRIRIO.Tests.DeviceModules
{
	public class TroDatabaseCompilerTests
	{
		/// <summary>033: a failed compile of a database function is reported with the lines around the first error.</summary>
		[Fact]
		public void compileErrorShowsTheSource()
		{
			string strSource = "class CFunctions\r\n{\r\n  int m_n = ;\r\n}";
			CCompileErrorException e = new CCompileErrorException(strSource, CSharpSyntaxTree.ParseText(strSource).GetDiagnostics().ToList());
			Assert.StartsWith("1 Error(s) during Compilation.", e.Message);
			Assert.Contains("(3,13): error CS1525", e.Message);
			Assert.Contains("3:   int m_n = ;" + System.Environment.NewLine + "4: }", e.Message);
		}
	}
}
