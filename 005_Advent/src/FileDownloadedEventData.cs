public class FileDownloadedEventData
{
    //this class is used to send the Event data for when each file is successfully downloaded and updates the UpdateOperatorDisplay message

    public int currentFile;
    public int totalFiles;

    /// <summary>
    /// Both values are stored as given with no range check.
    /// </summary>
    public FileDownloadedEventData(int currentFile, int totalFiles)
    {
        this.currentFile = currentFile;
        this.totalFiles = totalFiles;
    }
}
