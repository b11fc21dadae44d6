/*
 * Compiles C# source with the given namespaces, references, parameters and return type, either to
 * an assembly file in a directory (returning a string) or to a Delegate.
 */
using System;
using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Helpers
{
	internal interface ICompiler
	{
		string CompileAssemblyFile(string sourceCode, IEnumerable<string> usingNamespaces, Type returnType, IEnumerable<string> referencedAssemblies, IEnumerable<CodeParameter> parameters, string assemblyDirectory);
		Delegate CompileDelegate(string sourceCode, IEnumerable<string> usingNamespaces, Type returnType, IEnumerable<string> referencedAssemblies, IEnumerable<CodeParameter> parameters);
	}
}
