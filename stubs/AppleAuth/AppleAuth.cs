// Stand-in for the Sign in with Apple plugin: this machine is not an Apple platform, so the
// manager says unsupported and every request answers with an error.
using System;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;

namespace AppleAuth.Enums
{
    [Flags] public enum LoginOptions { None = 0, IncludeFullName = 1, IncludeEmail = 2 }
    public enum CredentialState { Revoked = 0, Authorized = 1, NotFound = 2, Transferred = 3 }
    public enum AuthorizationErrorCode { Unknown = 1000, Canceled = 1001, InvalidResponse = 1002, NotHandled = 1003, Failed = 1004 }
}

namespace AppleAuth.Interfaces
{
    public interface ICredential { string User { get; } }
    public interface IPersonName { string GivenName { get; } string FamilyName { get; } }
    public interface IAppleIDCredential : ICredential
    {
        byte[] IdentityToken { get; }
        string Email { get; }
        IPersonName FullName { get; }
    }
    public interface IPasswordCredential : ICredential { string Password { get; } }
    public interface IAppleError { int Code { get; } string LocalizedDescription { get; } }
    public interface IAppleAuthManager
    {
        void Update();
        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer { }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error) => (AuthorizationErrorCode)error.Code;
    }
    public static class PersonNameExtensions
    {
        public static string ToLocalizedString(this IPersonName name) => (name.GivenName + " " + name.FamilyName).Trim();
    }
}

namespace AppleAuth
{
    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;
        public AppleAuthLoginArgs(LoginOptions options) { Options = options; }
    }

    public class AppleAuthManager : IAppleAuthManager
    {
        class Unsupported : IAppleError
        {
            public int Code => (int)AuthorizationErrorCode.NotHandled;
            public string LocalizedDescription => "Sign in with Apple is not available on this platform.";
            public override string ToString() => LocalizedDescription;
        }
        /// <summary>False: not an Apple platform.</summary>
        public static bool IsCurrentPlatformSupported => false;
        public AppleAuthManager(PayloadDeserializer payloadDeserializer) { }
        public void Update() { }
        public void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback) { }
        /// <summary>
        /// The error callback runs at once, inside this call, with a NotHandled code, and so does
        /// the one in GetCredentialState below; the Apple plugin queues native results and hands
        /// them out from Update, which does nothing here, and the revoked callback passed above is
        /// dropped.
        /// </summary>
        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback) => errorCallback(new Unsupported());
        public void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback) => errorCallback(new Unsupported());
    }
}
