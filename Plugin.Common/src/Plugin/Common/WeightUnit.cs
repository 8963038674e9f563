/*
 * Units that a weight or quantity can be shown in, each mapped through its Description attribute
 * to the short symbol printed beside a value; NONE maps to an empty symbol and UNKNOWN to question
 * marks.
 */
using System.ComponentModel;


namespace Plugin.Common
{
    public enum WeightUnit
    {
        [Description("")]
        NONE,
        [Description("mg")]
        MG,
        [Description("g")]
        G,
        [Description("kg")]
        KG,
        [Description("t")]
        T,
        [Description("lb")]
        LB,
        [Description("l")]
        L,
        [Description("s")]
        S,
        [Description("pcs")]
        PCS,
        [Description("oz")]
        OZ,
        [Description("ct")]
        CT,
        [Description("ml")]
        ML,
        /// <summary>
        /// U5 and U6 use their own names as symbols.
        /// </summary>
        [Description("u5")]
        U5,
        [Description("u6")]
        U6,
        [Description("??")]
        UNKNOWN,
        [Description("%")]
        PERCENT
    }
}
