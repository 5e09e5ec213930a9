/*
 * Copies a game object, optionally shifted by a cell offset.
 */
namespace MainComponents
{
    interface IClonable
    {
        BaseObject Clone();
        BaseObject Clone(Cell pos_offset);
    }
}
