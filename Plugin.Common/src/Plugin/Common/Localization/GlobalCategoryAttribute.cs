/*
 * Shows a property grid category under the text that CommonCommandFacade.Plugin.Localize returns
 * for the category key.
 */
using System.ComponentModel;

namespace Plugin.Common.Localization
{
    public class GlobalCategoryAttribute : CategoryAttribute
    {
        public GlobalCategoryAttribute(string categoryKey) : base(categoryKey) { }
        protected override string GetLocalizedString(string value)
        {
            return CommonCommandFacade.Plugin.Localize(value); //wegen localize
        }
    }
}
