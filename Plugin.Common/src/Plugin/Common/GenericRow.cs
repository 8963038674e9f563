/*
 * Serializable row holding a column and a list of cells, which the constructor starts empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace Plugin.Common
{
    [Serializable]
    public class GenericRow
    {
        public GenericColumn Column { get; set; }
        public List<GenericCell> Cells { get; set; }

        public GenericRow()
        {
            Cells = new List<GenericCell>();
        }
    }
}
