using System;

/// <summary>
/// Raised by the deep-link handlers when a sign-in link arrives: the whole URL, the token from its
/// response parameter and the provider. A plain delegate field, since the handlers invoke it from
/// outside this class.
/// </summary>
public static class DeepLinkHandlerEvent
{
    public static Action<string, string, string> OnDeepLinkReceived;
}
