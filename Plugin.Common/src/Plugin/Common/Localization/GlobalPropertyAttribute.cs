/*
 * Marks a property with the resource key for its localized display name: at most one per property,
 * inherited by overrides, and an empty key when none is given.
 */
using System;

namespace Plugin.Common.Localization
{
  [AttributeUsage(
AttributeTargets.Property,
AllowMultiple = false,
Inherited = true)]
  public class GlobalPropertyAttribute : Attribute
  {
    private string _resourceKey = "";
  
    public GlobalPropertyAttribute() { _resourceKey = string.Empty; }

    public GlobalPropertyAttribute(string nameKey) 
    { 
      _resourceKey = nameKey; 
    }

    public string NameKey
    {
      get { return _resourceKey; }
      set { _resourceKey = value; }
    }

  }
}
