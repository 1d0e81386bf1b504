/*
 * Bundles the updater's configuration as serializable fields; updateOperatorSettings copies every
 * one of them onto the matching fields of an UpdateOperator, so it must be called before that
 * operator reads them.
 */
using System;
using UnityEngine;

//This is a data object that holds all the necessary settings to configure the UpdateOperator
[Serializable]
public class UpdateOperatorSettings
{
    public string serverFileListURL = "";


    [Tooltip("Full application name for your Game including the .exe i.e. Game.exe. For Mac, use the app's name without the .app extension.")]
    public string gameFullExe = "";
    [Tooltip("Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on Unity 2017+, otherwise just Patcher.exe")]
    public string patcherFullExe = "";
    public UpdateOperator.OperatingSystem buildOperatingSystem;

    [Tooltip("Full URL for the dead.json for this platform build")]
    public string serverDeadVersionListURL = "";

    /// <summary>
    /// Overwrites the operator's matching fields with this object's values; a null argument throws
    /// NullReferenceException at the first assignment.
    /// </summary>
    public void updateOperatorSettings(UpdateOperator updateOperator)
    {
        updateOperator.serverFileListURL = serverFileListURL;
        updateOperator.gameFullExe = gameFullExe;
        updateOperator.patcherFullExe = patcherFullExe;
        updateOperator.buildOperatingSystem = buildOperatingSystem;
        updateOperator.serverDeadVersionListURL = serverDeadVersionListURL;
    }
}
