using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class OpenFolder : MonoBehaviour
{

    /// <summary>
    /// Opens the given path in the mac Finder
    /// </summary>
    /// <param name="path"></param>
    public static void OpenInMacFileBrowser(string path)
    {
        bool openInsidesOfFolder = false;

        // try mac
        string macPath = path.Replace("\\", "/"); // mac finder doesn't like backward slashes

        if (Directory.Exists(macPath)) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }

        if (!macPath.StartsWith("\""))
        {
            macPath = "\"" + macPath;
        }

        if (!macPath.EndsWith("\""))
        {
            macPath = macPath + "\"";
        }

        string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;

        try
        {
            Process.Start("open", arguments);
        }
        catch (Win32Exception e)
        {
            // tried to open mac finder in windows
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        }

    }

    /// <summary>
    /// I'll assume that people will be using Windows Explorer to debug the Advent Calendar
    /// </summary>
    /// <param name="path"></param>
    public static void OpenInWinFileBrowser(string path)
    {
        bool openInsidesOfFolder = false;

        // try windows
        string winPath = path.Replace("/", "\\"); // windows explorer doesn't like forward slashes

        if (Directory.Exists(winPath)) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }
        try
        {
            Process.Start("explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + winPath);
        }
        catch (Win32Exception e)
        {
            // tried to open win explorer in mac
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        }
    }

    public static void OpenInFileBrowser(string path)
    {
#if UNITY_EDITOR_WIN
        OpenInWinFileBrowser(path);
#else
        OpenInWinFileBrowser(path);

        OpenInMacFileBrowser(path);
#endif
    }

    public void OpenLog()
    {
        OpenInFileBrowser(Application.consoleLogPath);
    }
    public void OpenTempFolder()
    {
        OpenInFileBrowser(Application.temporaryCachePath);
    }
}
