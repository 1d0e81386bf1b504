/*
 * Holds editable status text for each update step, with defaults kept until other values are
 * assigned.
 */
using System;
using UnityEngine;
using TMPro;

[Serializable]
public class UpdateOperatorDisplayStatusMessages
{
    public string downloadingFileList = "Downloading file list...";

    public string detectedChecksumCancel = "Override detected. Validating files...";

    public string checkingForOutdatedFiles = "Checking for outdated files...";

    /// <summary>
    /// Formatted with 3 and 10, this reads "Downloading file 3 of 10..."; the D specifier needs
    /// integer arguments.
    /// </summary>
    public string downloadingFileXOfTotal = "Downloading file {0:D} of {1:D}...";

    public string updateDownloaded = "Update downloaded successfully!";

    public string gameUpToDate = "Everything is up to date!";

    public string errorDetectedDuringUpdate = "Error detected. Update cancelled.";
}
