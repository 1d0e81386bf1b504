/*
 * A serializable record of a present's name, sprite and point value.
 */
using UnityEngine;

[System.Serializable]
public class PresentTypeData
{
    public string name;
    public Sprite sprite;
    public int pointValue;
}
