/*
 * Names the change kinds an entity can carry in memory.
 */
namespace VaultDbModel
{
    public enum ObjectState
    {
        Unchanged,
        Added,
        Modified,
        InsertNew
    }
}
