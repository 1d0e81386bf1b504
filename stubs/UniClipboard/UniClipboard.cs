// Stand-in for the UniClipboard plugin (the device clipboard): the text goes to the engine
// stand-in's clipboard.
using UnityEngine;

public static class UniClipboard
{
    public static void SetText(string str) => GUIUtility.systemCopyBuffer = str;
}
