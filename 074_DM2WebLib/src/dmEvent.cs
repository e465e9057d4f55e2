
/*
 * Declares dmEvent, an internal class with no fields, properties or methods.
 */
namespace DM2WebLib
{

    class dmEvent
    {
    }
}
