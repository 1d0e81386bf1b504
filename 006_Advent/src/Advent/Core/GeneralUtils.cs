/*
 * Map rescales a value linearly from one range to another. The GetRectTransform extensions return
 * a component's or GameObject's transform as a RectTransform and throw on null.
 */
using System;

using UnityEngine;

namespace Advent.Core {
  public static class GeneralUtils {
    /// <summary>
    /// For example, Map(5, 0, 10, 100, 200) gives 150. Values outside the left range extrapolate
    /// rather than clamp.
    /// </summary>
    public static float Map(float value, float leftMin, float leftMax, float rightMin, float rightMax) {
      return rightMin + (value - leftMin) * (rightMax - rightMin) / (leftMax - leftMin);
    }

    public static RectTransform GetRectTransform(this Component component) {
      if (component == null) {
        throw new ArgumentNullException("component");
      }

      // 'as' yields null instead of throwing when the transform is a plain Transform.
      return component.transform as RectTransform;
    }

    public static RectTransform GetRectTransform(this GameObject gameObject) {
      if (gameObject == null) {
        throw new ArgumentNullException("gameObject");
      }

      return gameObject.transform as RectTransform;
    }
  }

} // Advent.Core
