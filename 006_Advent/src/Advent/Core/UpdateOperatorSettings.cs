/*
 * A serializable holder for update settings: a file-list URL, the game and patcher executable
 * names, a dead-version-list URL and the build's operating system. updateOperatorSettings copies
 * all five onto the given UpdateOperator and overwrites its values.
 */
using UnityEngine;
using System;

namespace Advent.Core {

  [Serializable]
  public class UpdateOperatorSettings {
    public string serverFileListURL = "";

    [Tooltip("Full application name for your Game including the .exe i.e. Game.exe. For Mac, use the app's name without the .app extension.")]
    public string gameFullExe = "";

    [Tooltip("Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on Unity 2017+, otherwise just Patcher.exe")]
    public string patcherFullExe = "";

    [Tooltip("Full URL for the dead.json for this platform build")]
    public string serverDeadVersionListURL = "";

    public UpdateOperator.OperatingSystem buildOperatingSystem;

    /// <summary>
    /// A null argument throws a NullReferenceException at the first assignment.
    /// </summary>
    public void updateOperatorSettings(UpdateOperator updateOperator) {
      updateOperator.serverFileListURL = this.serverFileListURL;
      updateOperator.gameFullExe = this.gameFullExe;
      updateOperator.patcherFullExe = this.patcherFullExe;
      updateOperator.buildOperatingSystem = this.buildOperatingSystem;
      updateOperator.serverDeadVersionListURL = this.serverDeadVersionListURL;
    }
  }

} // Advent.Core
