/*
 * Holds the DAO dbUpdateRegular update type, matched to the library's enum by scope and name.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [TypeIdentifier("4ac9e1da-5bad-4ac7-86e3-24f4cdceca28", "Microsoft.Office.Interop.Access.Dao.UpdateTypeEnum")]
    public enum UpdateTypeEnum
    {
        dbUpdateRegular = 1
    }
}
