/*
 * Holds one record as a list of DeviceRecordValue entries; the list starts empty, so values can be
 * added without a null check.
 */
using System.Collections.Generic;

namespace Plugin.Common
{
    public class DeviceRecord
    {

        private List<DeviceRecordValue> _recordValues;

        public List<DeviceRecordValue> RecordValues
        {
            get { return _recordValues; }
            set { _recordValues = value; }
        }

        public DeviceRecord()
        {

            this.RecordValues = new List<DeviceRecordValue>();
        }

    }

}
