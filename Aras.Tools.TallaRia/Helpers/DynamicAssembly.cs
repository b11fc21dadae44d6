/*
 * Caches compiled assemblies for the life of the process, keyed by their full source text, so
 * identical source is compiled once. It then finds the fixed class and method in an assembly by
 * reflection and binds them to a delegate whose type matches the method's signature. Callers
 * either compile and then call CreateDelegate, or load a built assembly from disk in a single
 * step.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// Compiled code of the ${...} expressions: the same source is compiled once per run, and the
    /// compiled method is reached through a delegate.
    /// </summary>
    internal static class DynamicAssembly
    {
        /// <summary>
        /// CS splits this name at its last dot into namespace and class, so the generated source
        /// and the lookup below always agree.
        /// </summary>
        internal const string ClassName = "Aras.Tools.TallaRia.DynamicCode.DynamicClass";
        internal const string MethodName = "Execute";

        private static readonly ConcurrentDictionary<string, Assembly> CompiledAssemblies = new ConcurrentDictionary<string, Assembly>();

        internal static Assembly CompileDynamicAssembly(string assemblySourceCode, Func<Assembly> compileAssembly)
        {
            // Under concurrent calls with the same source the factory may run more than once, but
            // only one assembly is stored and every caller gets that one.
            return CompiledAssemblies.GetOrAdd(assemblySourceCode, _ => compileAssembly());
        }

        internal static Delegate CreateDelegate(Assembly assembly)
        {
            var type = assembly.GetType(ClassName) ?? throw new InvalidOperationException(CommonResources.ErrorMsgDynamicClassName);
            var method = type.GetMethod(MethodName, BindingFlags.Public | BindingFlags.Static) ?? throw new InvalidOperationException(CommonResources.ErrorMsgDynamicMethodName);
            // The return type goes last; GetDelegateType picks Func or Action when it can, e.g.
            // (int, string) returning bool gives Func<int, string, bool>, and a void method gives
            // an Action.
            var delegateType = Expression.GetDelegateType(method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray());
            return method.CreateDelegate(delegateType);
        }

        internal static Delegate LoadAndCreateDynamicDelegate(string assemblyLocation)
        {
            // An assembly loaded this way is not added to the cache.
            return CreateDelegate(Assembly.LoadFrom(assemblyLocation));
        }
    }
}
