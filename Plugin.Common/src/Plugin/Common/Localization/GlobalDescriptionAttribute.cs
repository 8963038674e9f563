/*
 * Gives DescriptionAttribute a localized text, looked up by key when the attribute is created.
 */
using System.ComponentModel;

namespace Plugin.Common.Localization
{
  public class GlobalDescriptionAttribute : DescriptionAttribute
  {
    public GlobalDescriptionAttribute(string descriptionKey)
    {
      DescriptionValue = CommonCommandFacade.Plugin.Localize(descriptionKey);
    }
  }
}
