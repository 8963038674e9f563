/*
 * Supplies a module's name as a read-only string.
 */
using System;


namespace Plugin.Common.Interfaces
{
    public interface IModuleAttribute
    {
        String ModuleName { get; }
    }
}
