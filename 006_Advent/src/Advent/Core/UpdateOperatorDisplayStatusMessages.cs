/*
 * A serializable set of update status texts with defaults. downloadingFileXOfTotal is a composite
 * format string whose {0:D} and {1:D} each take an integer.
 */
using System;

namespace Advent.Core {

  [Serializable]
  public class UpdateOperatorDisplayStatusMessages {
    public string downloadingFileList = "Downloading file list...";
    public string detectedChecksumCancel = "Override detected. Validating files...";
    public string checkingForOutdatedFiles = "Checking for outdated files...";
    public string downloadingFileXOfTotal = "Downloading file {0:D} of {1:D}...";
    public string updateDownloaded = "Update downloaded successfully!";
    public string gameUpToDate = "Everything is up to date!";
    public string errorDetectedDuringUpdate = "Error detected. Update cancelled.";
  }

} // Advent.Core
