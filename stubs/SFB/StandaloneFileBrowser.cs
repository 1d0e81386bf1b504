// Stand-in for the StandaloneFileBrowser plugin (SFB): the native save dialog. No dialog opens; the
// path the user would pick is set beforehand by the host or a test (none picked = cancel, "").
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>The path the next save dialog answers with; null answers as a cancelled dialog.</summary>
        public static string NextSavePath;
        static StandaloneFileBrowser() => StandIn.StandInHooks.OnReset += () => NextSavePath = null;

        public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
        {
            string path = NextSavePath ?? "";
            NextSavePath = null;
            cb?.Invoke(path);
        }
    }
}
