/*
 * The editor of a table's field collection in a property grid: the fields are only shown, so it
 * offers no drop-down or dialog and hands the value back unchanged.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace Plugin.Common
{
    public class CustomUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }
}
