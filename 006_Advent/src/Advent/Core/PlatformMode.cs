/*
 * Names three platform choices: both, mobile only, or desktop only.
 */
using UnityEngine;

namespace Advent.Core
{
    public enum PlatformMode
    {
        Both,
        Mobile,
        Desktop
    }
}
