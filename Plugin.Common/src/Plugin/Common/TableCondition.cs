/*
 * Groups field conditions under one DeviceTable. The list starts empty so conditions can be added
 * at once, while DeviceTable stays null until set.
 */
using System.Collections.Generic;

namespace Plugin.Common
{
    public class TableCondition
    {

        private DeviceTable _deviceTable;
        private List<FieldCondition> _fieldConditions;

        public DeviceTable DeviceTable
        {
            get { return _deviceTable; }
            set { _deviceTable = value; }
        }

        public List<FieldCondition> FieldConditions
        {
            get { return _fieldConditions; }
            set { _fieldConditions = value; }
        }



        public TableCondition()
        {
            this.FieldConditions = new List<FieldCondition>();
        }
    }
}
