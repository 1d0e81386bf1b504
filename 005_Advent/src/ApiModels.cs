using System;

/// <summary>
/// Field names are the serialized keys, so renaming a field changes the payload.
/// </summary>
[Serializable]
public class UserRegistrationCredentials
{
    // THIS CLASS HOLDS REGISTRATION CREDENTIALS TO BE SENT TO JOIN/JANUS
    // THIS DOES NOT REQUIRE ALL FIELDS, ONLY (USER, PASS, EMAIL)
    // OTHER FIELDS MAY BE POPULATED AS ONE WISHES
    public string firstName;
    public string lastName;
    public string email;
    public string password;
    public string zipCode;
    public string country;
    public string birthday;
    public string permissions;
    public string provider;
    public string providerId;
    
}

[Serializable]
public class UserResponse
{
    // THIS CLASS HOLDS ITEMS FROM A RESPONSE RECEIVED FROM JOIN/JANUS
    public JANUSUserData item;

    /// <summary>
    /// Field names have to match the response's JSON keys.
    /// </summary>
    [Serializable]
    public class JANUSUserData
    {
        // THIS CLASS HOLDS DATA THAT HAS BEEN RECEIVED FROM JANUS
        public string id;
        public string email;
    }
}
