/// <summary>
/// What the sign-in, register and activation pages call on the manager they are given (the
/// sign-in LoginManager, the video-greeting Smashup_LoginManager or the UpsellManager).
/// </summary>
public interface ILoginable
{
    void Login(string email, string password);
}

public interface IRegisterable
{
    void Register(string firstName, string lastName, string email, string password, bool policy, bool newsletter);
}

public interface IActivatable
{
    void Activate(string code);
}
