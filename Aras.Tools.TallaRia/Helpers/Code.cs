/*
 * Wraps a delegate so callers run it with loosely typed arguments and get a TResult back,
 * rethrowing the delegate's own exception instead of the reflection wrapper.
 */
using System;

namespace Aras.Tools.TallaRia.Helpers
{
  internal class Code<TResult> : IDynamicCode<TResult>
  {
    private readonly Delegate _delegate;

    internal Code(Delegate aDelegate)
    {
      _delegate = aDelegate;
    }

    public TResult Execute(params object[] parameterValues)
    {
      try
      {
        return (TResult) _delegate.DynamicInvoke(parameterValues);
      }
      catch (System.Reflection.TargetInvocationException ex)
      {
        throw ex.InnerException;
      }
    }
  }
}
