/*
 * Holds four arrays of version strings, for game and launcher on Windows and Mac, plus one link
 * string, all empty by default.
 */
using System;

namespace Advent.Core {
  [Serializable]
  public class DeadVersionData {
    public string[] windowsGameDeadVersions = new string[] { };
    public string[] windowsLauncherDeadVersions = new string[] { };
    public string[] macGameDeadVersions = new string[] { };
    public string[] macLauncherDeadVersions = new string[] { };
    public string downloadLink = "";
  }

} // Advent.Core
