/*
 * Builds runnable code objects from source text. The shorter overloads pass no namespaces or
 * references and use a CS compiler, which turns the source, the result type and the parameter list
 * into a delegate that Code wraps. ExecuteCode compiles and runs in one call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Aras.Tools.TallaRia.Helpers
{
  internal static class CodeGenerator
  {
    internal static IDynamicCode<TResult> CreateCode<TResult>(string sourceCode, params CodeParameter[] parameters)
    {
      return CreateCode<TResult>(sourceCode, null, null, parameters);
    }

    internal static IDynamicCode<TResult> CreateCode<TResult>(string sourceCode, IEnumerable<string> usingNamespaces,
      IEnumerable<string> referencedAssemblies, params CodeParameter[] parameters)
    {
      return CreateCode<TResult>(new CS(), sourceCode, usingNamespaces, referencedAssemblies, parameters);
    }

    internal static IDynamicCode<TResult> CreateCode<TResult>(ICompiler compiler, string sourceCode,
      IEnumerable<string> usingNamespaces, IEnumerable<string> referencedAssemblies, params CodeParameter[] parameters)
    {
      return new Code<TResult>(compiler.CompileDelegate(sourceCode, usingNamespaces, typeof(TResult),
        referencedAssemblies, parameters));
    }

    internal static TResult ExecuteCode<TResult>(string sourceCode, params CodeParameter[] parameters)
    {
      // Each parameter's Value is passed in the same order as the parameters array given to the
      // compiler.
      return CreateCode<TResult>(sourceCode, parameters).Execute(parameters.Select(p => p.Value).ToArray());
    }
  }
}
