/*
 * isPhone returns false unconditionally, so callers fall back on other checks.
 */
namespace Advent.Core {
  public static class iOSUtils {
    public static bool isPhone() {
      return false;
    }
  }
}
