/*
 * Pairs a DeviceField with a condition type and a value to test it against. A new condition starts
 * with ConditionType.NONE and a null value, and its field stays null until set.
 */
namespace Plugin.Common
{
    public class FieldCondition
    {

        private DeviceField _deviceField;
        private ConditionType _conditionType;
        /// <summary>
        /// Typed as object, so any value is stored as given and is never checked against the
        /// field's type.
        /// </summary>
        private object _conditionValue;

        public DeviceField DeviceField
        {
            get { return _deviceField; }
            set { _deviceField = value; }
        }

        public ConditionType ConditionType
        {
            get { return _conditionType; }
            set { _conditionType = value; }
        }

        public object ConditionValue
        {
            get { return _conditionValue; }
            set { _conditionValue = value; }
        }



        public FieldCondition()
        {
            this.ConditionValue = null;
            this.ConditionType = Plugin.Common.ConditionType.NONE;
        }
    }
}
