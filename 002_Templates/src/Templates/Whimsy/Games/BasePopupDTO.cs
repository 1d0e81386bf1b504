/*
 * Empty base type that constrains the data popups accept.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

    public class BasePopupDTO
    {

    }
}
