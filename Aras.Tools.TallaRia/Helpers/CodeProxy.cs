/*
 * Loads a delegate from an assembly file and invokes it. Deriving from MarshalByRefObject lets a
 * caller in another application domain hold it by reference.
 */
using System;

namespace Aras.Tools.TallaRia.Helpers
{
  internal class CodeProxy : MarshalByRefObject
  {
    private readonly Delegate _delegate;

    public CodeProxy(string assemblyLocation)
    {
      _delegate = DynamicAssembly.LoadAndCreateDynamicDelegate(assemblyLocation);
    }

    public object Execute(params object[] parameterValues)
    {
      try
      {
        return _delegate.DynamicInvoke(parameterValues);
      }
      catch (System.Reflection.TargetInvocationException ex)
      {
        throw ex.InnerException;
      }      
    }
  }
}
