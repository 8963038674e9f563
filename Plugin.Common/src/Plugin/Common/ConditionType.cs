/*
 * Comparison operators for a condition, each carrying its display symbol in a Description
 * attribute; NONE displays as dashes.
 */
using System.ComponentModel;

namespace Plugin.Common
{
    public enum ConditionType
    {
        [Description("---")]
        NONE,
        [Description(">")]
        GT,
        [Description("=")]
        EQ,
        [Description(">=")]
        GE,
        [Description("<")]
        LT,
        [Description("<=")]
        LE,
        [Description("!=")]
        NE
    }
}
