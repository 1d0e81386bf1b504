/*
 * Serializable data for the permissions field sent at registration.
 */
using System;

[System.Serializable]
public class LoginPermissionsArray {
    public LoginPermissions[] loginPermissionsList;
}

[System.Serializable]
public class LoginPermissions {
    public int permission_number;
    public string result;
    /// <summary>
    /// Sent as "pre-checked" because the built JSON has DASH replaced with a hyphen.
    /// </summary>
    public int preDASHchecked;
    public int page_number;
    public int page_question_status_number;
    public string source;
}
