/*
 * Wraps a CodeProxy so that dynamic code runs through it and its untyped result is cast to
 * TResult.
 */
using Aras.Tools.TallaRia.Implementations;

namespace Aras.Tools.TallaRia.Helpers
{
    internal class SandboxedCode<TResult> : IDynamicCode<TResult>
    {
        #region Fields

        private readonly CodeProxy _codeProxy;

        #endregion

        #region Constructors

        internal SandboxedCode(CodeProxy codeProxy)
        {
            _codeProxy = codeProxy;
        }
        #endregion

        #region Public methods

        public TResult Execute(params object[] parameterValues)
        {
            // A result of another type throws InvalidCastException at this cast.
            return (TResult) _codeProxy.Execute(parameterValues);
        }
        #endregion
    }
}
