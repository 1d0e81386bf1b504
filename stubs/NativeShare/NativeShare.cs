// Stand-in for the NativeShare plugin: the mobile share sheet. Nothing is shown; each Share() is
// kept in Shared so the host or a test can see what the user was offered.
using System.Collections.Generic;

public class NativeShare
{
    public static readonly List<NativeShare> Shared = new List<NativeShare>();
    static NativeShare() => StandIn.StandInHooks.OnReset += Shared.Clear;
    public readonly List<string> files = new List<string>();
    public string subject, text;

    public NativeShare AddFile(string filePath, string mime = null) { files.Add(filePath); return this; }
    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
    public NativeShare SetText(string text) { this.text = text; return this; }
    public void Share() => Shared.Add(this);
}

// Imported by files that take nothing from it; a namespace exists in a built assembly only through a type.
namespace NativeShareNamespace { internal static class Marker { } }
