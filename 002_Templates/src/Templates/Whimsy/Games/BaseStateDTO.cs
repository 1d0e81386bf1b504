/*
 * Empty base type for the data objects that states take.
 */
namespace Templates.Whimsy.Games
{
    public class BaseStateDTO
    {

    }
}
