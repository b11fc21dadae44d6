/*
 * Adds a typed Result to OperationResult; it holds default(T) until set.
 */
namespace Aras.Tools.TallaRia.Models
{
    public class OperationResult<T> : OperationResult
    {
        public T Result { get; set; }
    }
}
