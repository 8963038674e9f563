/*
 * Three editor kinds; None is zero, so it is the default value.
 */
namespace Plugin.Common
{
    public enum EditorType
    {
        None,
        Generic,
        Application
    }
}
