/// <summary>
/// Third-party sign-in providers; the name fills the provider slot of the sign-in page URL.
/// </summary>
public enum SignInProvider
{
    Apple
}
