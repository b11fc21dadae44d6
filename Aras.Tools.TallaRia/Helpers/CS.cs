/*
 * Builds the complete C# source for one snippet: using lines, then a namespace and static class
 * split from DynamicAssembly.ClassName, then a public static method named
 * DynamicAssembly.MethodName whose return and parameter types are written as global-qualified
 * names. The snippet follows as the method body. The number of header lines is kept in instance
 * state and exposed through CodeHeaderHeight, so it matches the most recent formatting call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// C# compiler of the code generator: the snippet becomes the body of a static method whose
    /// parameters are the code parameters.
    /// </summary>
    internal class CS : BaseCompiler, ICompiler
    {
        private static readonly string[] DefaultNamespaces = { "System", "System.IO", "System.Collections.Generic" };

        /// <summary>
        /// Zero until FormatAssemblySourceCode runs; each call overwrites it.
        /// </summary>
        private int _codeHeaderHeight;

        protected override int CodeHeaderHeight => _codeHeaderHeight;

        protected override string FormatAssemblySourceCode(string sourceCode, IEnumerable<string> usingNamespaces, Type returnType,
            IEnumerable<CodeParameter> parameters)
        {
            var className = DynamicAssembly.ClassName;
            // Takes the text before the last dot, e.g.
            // "Aras.Tools.TallaRia.DynamicCode.DynamicClass" gives
            // "Aras.Tools.TallaRia.DynamicCode", and the class line below gets "DynamicClass".
            var namespaceName = className.Substring(0, className.LastIndexOf('.'));
            var header = new StringBuilder();
            // A null list falls back to the defaults, while an empty list writes no using lines at
            // all.
            foreach (var usingNamespace in usingNamespaces ?? DefaultNamespaces)
            {
                header.AppendLine("using " + usingNamespace + ";");
            }

            header.AppendLine("namespace " + namespaceName + " {");
            header.AppendLine("public static class " + className.Substring(namespaceName.Length + 1) + " {");
            header.AppendLine("public static " + TypeName(returnType) + " " + DynamicAssembly.MethodName + "(" +
                string.Join(", ", (parameters ?? Enumerable.Empty<CodeParameter>()).Select(p => TypeName(p.ParameterType) + " " + p.Name)) + ") {");
            _codeHeaderHeight = header.ToString().Count(c => c == '\n');

            // The snippet is followed by a newline so that a trailing line comment cannot swallow
            // the braces that close the method, class and namespace.
            return header + sourceCode + Environment.NewLine + "}}}";
        }

        private static string TypeName(Type type)
        {
            // Nested types have '+' in FullName, which C# source writes as '.'; the global::
            // prefix keeps the names from resolving against the generated namespace.
            return "global::" + type.FullName.Replace('+', '.');
        }
    }
}
