/*
 * Describes one named, typed argument for generated code, optionally carrying the value to pass
 * when the code runs.
 */
using System;

namespace Aras.Tools.TallaRia.Helpers
{
  public class CodeParameter
  {
    public CodeParameter(string name, Type type) : this(name, type, null)
    { }

    internal CodeParameter(string name, Type type, object value)
    {
      // A null or empty name is reported as out of range rather than as null.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentOutOfRangeException(nameof(name));
      }

      if (type == null)
      {
        throw new ArgumentNullException(nameof(type));
      }

      Name = name;
      ParameterType = type;
      Value = value;
    }

    /// <summary>
    /// The type comes from T as inferred at the call site, not from the runtime value, so a null
    /// string value still records string.
    /// </summary>
    internal static CodeParameter Create<T>(string name, T value)
    {
      return new CodeParameter(name, typeof(T), value);
    }

    internal string Name
    { get; private set; }

    internal Type ParameterType
    { get; private set; }

    internal object Value
    { get; private set; }
  }
}
