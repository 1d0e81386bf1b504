using System;

[Serializable]
public class DeadVersionData
{
    //this assumes you have a separate dead version list for both the game and patcher for mac and windows
    public string[] windowsGameDeadVersions = new string[0];
    /// <summary>
    /// Each list starts empty rather than null, so code can iterate these without a null check when
    /// the JSON omits a field.
    /// </summary>
    public string[] windowsLauncherDeadVersions = new string[0];
    public string[] macGameDeadVersions = new string[0];
    public string[] macLauncherDeadVersions = new string[0];

    //this tells users where they can download the most current patcher files
    public string downloadLink = "";
}
