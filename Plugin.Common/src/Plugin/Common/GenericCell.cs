/*
 * One cell of a generic table: an untyped value plus links to its row and column, which are
 * serialized along with the cell.
 */
using System;

namespace Plugin.Common
{
    [Serializable]
    public class GenericCell
    {
        private object _Value;
        public object Value { get { return _Value; } set { _Value = value; } }

        private GenericRow _Row;
        public GenericRow Row { get { return _Row; } set { _Row = value; } }

        private GenericColumn _Column;
        public GenericColumn Column { get { return _Column; } set { _Column = value; } }
    }
}
