/*
 * Logs the player in under one fixed account name when this scene helper wakes, and logs out when
 * it is destroyed, each step running after the base class's own handling.
 */
using StorageInterface;

/// <summary>
/// Sets the account that the player is using.
/// </summary>
public class AdventStorageInterfaceSceneHelper : StorageInterface.Storage.StorageInterfaceSceneHelper
{
    public override void Awake()
    {
        base.Awake();
        Login(null);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Logout(null);
    }

    private void Login(object e)
    {
        // Any current user is logged out first, so the fixed account replaces whichever account
        // was active.
        StorageInterface.Storage.LogoutUser();
        StorageInterface.Storage.LoginUser("Advent Player");
    }

    private void Logout(object e)
    {
        StorageInterface.Storage.LogoutUser();
    }
}
