/*
 * Serializable shapes for a list of owned digital gifts, each with a status and an item id.
 */
using System;

[Serializable]
public class DGsOwned
{
    public string status;
    public string item_id;
}

[Serializable]
public class OwnedDigitalGifts
{
    public DGsOwned[] owned_digital_gifts;
}
