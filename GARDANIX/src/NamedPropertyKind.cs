/*
 * Tells whether a named property is identified by string name or numeric id.
 */
namespace GARDANIX
{
    public enum NamedPropertyKind
    {
        ByName = 1,
        ById = 0
    }
}
