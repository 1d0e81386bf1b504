using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Overlay behaviour while a mode is active.
    /// </summary>
    public enum OverlayMode
    {
        None, //the image/color will never show
        Invisible, //the scene will stay "frozen" with the interactives active and a "click to dismiss" icon. there is no color/image overlay, just the opacity & after the mode is disabled, the overlay 
        Opaque,  //a color solid
        NoOverlay //no color/image overlay; only the invisible overlay blocks input
    }
}
