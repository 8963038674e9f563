/*
 * A column whose cells edit DateTime values with a date/time picker (DataGridViewTimePickerBoxCell).
 */
using System.Windows.Forms;
using Plugin.Common;

namespace Plugin.GenericEditor
{
    public class DataGridViewTimePickerColumn : DataGridViewColumn
    {
        public DataGridViewTimePickerColumn() : base(new DataGridViewTimePickerBoxCell())
        {
        }
    }
}
