/*
 * Turns a source snippet into a loaded assembly with Roslyn. A subclass-supplied formatter wraps
 * the snippet with usings, return type and parameters. The code is then parsed, referenced against
 * the runtime core library plus caller-given paths, and emitted as a library. CompileDelegate
 * compiles in memory and hands the result to DynamicAssembly to build a delegate, while
 * CompileAssemblyFile emits to a directory and returns the file path. Every emit goes through
 * CheckResult, so a failed compilation surfaces as an InvalidOperationException rather than a null
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aras.Tools.TallaRia.Extensions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// Subclasses decide only how the user code is wrapped into a full compilation unit;
    /// compilation, referencing and loading are fixed here.
    /// </summary>
    public abstract class BaseCompiler
    {
        #region Fields
        #endregion

        #region Public methods

        /// <summary>
        /// Emits to assemblyDirectory as &lt;guid&gt;.dll and returns that path; a null directory
        /// selects the in-memory path instead, where the assembly is loaded from bytes and so has
        /// no file location.
        /// </summary>
        public string CompileAssemblyFile(string sourceCode, IEnumerable<string> usingNamespaces, Type returnType,
            IEnumerable<string> referencedAssemblies, IEnumerable<CodeParameter> codeParameters, string assemblyDirectory)
        {
            var assemblyCode = FormatAssemblySourceCode(sourceCode, usingNamespaces, returnType, codeParameters);
            return CompileAssemblyFile(assemblyCode, referencedAssemblies, assemblyDirectory);
        }

        public Delegate CompileDelegate(string sourceCode, IEnumerable<string> usingNamespaces, Type returnType,
            IEnumerable<string> referencedAssemblies, IEnumerable<CodeParameter> parameters)
        {
            var assemblyCode = FormatAssemblySourceCode(sourceCode, usingNamespaces, returnType, parameters);
            // The compile step is passed as a callback with a null directory, so compilation
            // happens in memory and only when DynamicAssembly invokes it.
            var dynamicAssembly = DynamicAssembly.CompileDynamicAssembly(assemblyCode,
                () => CompileAssembly(assemblyCode, referencedAssemblies, null));
            return DynamicAssembly.CreateDelegate(dynamicAssembly);
        }

        #endregion

        #region Abstract

        protected abstract string FormatAssemblySourceCode(string sourceCode, IEnumerable<string> usingNamespaces,
            Type returnType, IEnumerable<CodeParameter> parameters);

        protected abstract int CodeHeaderHeight { get; }

        #endregion

        #region Private methods

        private void CheckResult(Microsoft.CodeAnalysis.Emit.EmitResult compileResult)
        {
            if (!compileResult.Success)
            {
                // Only errors and warnings promoted to errors are reported; plain warnings never
                // cause a throw, since this check runs only when Success is false.
                var failures = compileResult.Diagnostics.Where(diagnostic =>
                    diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);
                var errorDescription = string.Empty;
                foreach (var diagnostic in failures)
                {
                    // Each failure is appended as a tab, its id and its message, for example
                    // "\tCS1002: ; expected", all on one line.
                    errorDescription += "\t" + diagnostic.Id + ": " + diagnostic.GetMessage();
                }
                throw new InvalidOperationException(errorDescription);
            }
        }

        private Assembly CompileAssembly(string assemblySourceCode, IEnumerable<string> referencedAssemblies, string assemblyDirectory)
        {
            return CompileAssemblyWithRoslynAPI(assemblySourceCode, referencedAssemblies, assemblyDirectory);
        }

        private List<PortableExecutableReference> GetTrustedPlatformAssemblies(IEnumerable<string> referencedAssemblies)
        {
            var sourceReferences = new List<PortableExecutableReference>();
            // FrameworkDescription contains "Framework" on .NET Framework, which selects
            // mscorlib.dll; other runtimes get System.Private.CoreLib.dll from the same directory
            // as the assembly of the object type.
            var runtimeType = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
            var runtimeDir = System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location);

            // Added .NET Framework mscore.dll reference for .NET Framework compatibility
            if (runtimeType.Contains("Framework"))
            {
                sourceReferences.Add(MetadataReference.CreateFromFile(
                    System.IO.Path.Combine(runtimeDir, "mscorlib.dll")));
            }
            else
            {
                sourceReferences.Add(MetadataReference.CreateFromFile(
                    System.IO.Path.Combine(runtimeDir, "System.Private.CoreLib.dll")));
            }
            
            if (referencedAssemblies != null)
            {
                foreach (var referencedAssembly in referencedAssemblies)
                {
                    // Entries are file paths read as metadata, so a missing path throws here,
                    // before any compilation starts.
                    sourceReferences.Add(MetadataReference.CreateFromFile(referencedAssembly));
                }
            }

            return sourceReferences;
        }

        private Assembly CompileAssemblyInFile(CSharpCompilation compilation, string fileName)
        {
            // Emit writes the .dll to this path and LoadFrom then loads it from disk, which is
            // what gives the assembly its Location.
            fileName = fileName + ".dll";
            var compileResult = compilation.Emit(fileName);
            CheckResult(compileResult);
            return Assembly.LoadFrom(fileName);
        }

        private Assembly CompileAssemblyInMemory(CSharpCompilation compilation)
        {
            using (var ms = new System.IO.MemoryStream() )
            {
                var compileResult = compilation.Emit(ms);
                CheckResult(compileResult);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                // The loaded assembly is built from a copy of the emitted bytes, so disposing the
                // stream afterwards does not affect it.
                return Assembly.Load(ms.ToArray());
            }
        }

        private Assembly CompileAssemblyWithRoslynAPI(string assemblySourceCode, IEnumerable<string> referencedAssemblies, string assemblyDirectory)
        {
            var syntaxTree = CSharpSyntaxTree.ParseText(assemblySourceCode);
            var sourceReferences = GetTrustedPlatformAssemblies(referencedAssemblies);

            var inMemory = assemblyDirectory == null;

            /*Each compilation must have a unique output name*/
            var outputName = $"{Guid.NewGuid()}";
            // The GUID is both the assembly name and the base of the output file name, for example
            // <dir>/<guid>.dll.
            var compilation = CSharpCompilation.Create(outputName)
                .WithOptions(
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                )
                .AddReferences(sourceReferences)
                .AddSyntaxTrees(syntaxTree);

            if (!inMemory)
            {
                return CompileAssemblyInFile(compilation, System.IO.Path.Combine(assemblyDirectory, outputName));   
            }

            return CompileAssemblyInMemory(compilation);
        }

        private string CompileAssemblyFile(string assemblySourceCode, IEnumerable<string> referencedAssemblies, string assemblyDirectory)
        {
            var assembly = CompileAssembly(assemblySourceCode, referencedAssemblies, assemblyDirectory);
            return assembly.Location;
        }
        #endregion
    }
}
