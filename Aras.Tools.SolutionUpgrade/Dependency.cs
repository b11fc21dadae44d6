/*
 * Value types for the dependency graph. DependencyCustomization pairs a source key with a
 * dependency key and an add or remove action. Dependency wraps a target key and the reference it
 * came from, and it compares and hashes by key alone, so a set holds one per (type, id).
 */
using System;

namespace Aras.Tools.SolutionUpgrade
{
  public class DependencyCustomization
  {
    public DependencyCustomization(string sourceItemType, string sourceItemId, string dependencyItemType, string dependencyItemId, CustomizationAction action)
    {
      this.SourceKey = (sourceItemType, sourceItemId);
      this.DependencyKey = (dependencyItemType, dependencyItemId);
      this.Action = action;
    }

    public (string type, string id) SourceKey { get; }

    public (string type, string id) DependencyKey { get; }

    public CustomizationAction Action { get; }
  }

  public class Dependency
  {
    public Dependency((string type, string id) key, ReferencedItem referencedItem)
    {
      this.Key = key;
      this.ReferencedItem = referencedItem;
    }

    public ReferencedItem ReferencedItem { get; }

    /// <summary>
    /// Without a referenced item the dependency counts as custom, and Strength falls back to
    /// Mandatory.
    /// </summary>
    public bool IsCustom => this.ReferencedItem == null;

    public ReferenceStrength Strength => this.ReferencedItem?.ReferenceStrength ?? ReferenceStrength.Mandatory;

    public (string type, string id) Key { get; }

    public override bool Equals(object obj)
    {
      // Tuple equality compares type and id ordinally and with case, so ids that differ only in
      // case are different keys.
      return obj is Dependency dependency && Key.Equals(dependency.Key);
    }

    public override int GetHashCode()
    {
      return Key.GetHashCode();
    }
  }
}
