// Stand-in for the NativeShare plugin (the system share sheet): a share is recorded in Shared,
// nothing is shown.
using System.Collections.Generic;

public class NativeShare
{
    /// <summary>What each Share() handed to the system: text, subject and files.</summary>
    public static readonly List<NativeShare> Shared = new List<NativeShare>();
    static NativeShare() { StandIn.StandInHooks.OnReset += () => Shared.Clear(); }
    public string Text { get; private set; }
    public string Subject { get; private set; }
    public readonly List<string> Files = new List<string>();
    public NativeShare SetText(string text) { Text = text; return this; }
    public NativeShare SetSubject(string subject) { Subject = subject; return this; }
    public NativeShare AddFile(string filePath, string mime = null) { Files.Add(filePath); return this; }
    public void Share() => Shared.Add(this);
}
