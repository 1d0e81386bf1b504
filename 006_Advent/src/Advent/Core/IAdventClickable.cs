using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// This class is meant to be an interface for interactable objects that will be generic to all objects in the same category.
    /// </summary>
    public interface IAdventClickable : InteractiveObject
    {
        void Interact();
    }

    /// <summary>
    /// This is a extension of the Interactable interface, purely to handle Easter Egg sounds or animations
    /// </summary>
    /// 
    public interface IAdventEEClickToPlay : InteractiveObject
    {
        void playEE();
    }

    /// <summary>
    /// playEE returns the expected run time.
    /// </summary>
    public interface IAdventEEToggle : InteractiveObject
    {
        void applyCurrentState(int apply);
        int playEE(); //returns the amount of time this method is expected to need to run
    }

    /// <summary>
    /// cycleDecor returns the expected run time.
    /// </summary>
    public interface IAdventEECycle : InteractiveObject
    {
        void applyCurrentState(int apply);
        int cycleDecor(); //returns the amount of time this method is expected to need to run
    }
}
