/*
 * Loads a static country list from the Resources text asset countrycodes, one entry per line,
 * rebuilding the list on each load; the dropdown lookup returns an empty string for an
 * out-of-range index or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoginCountryCode
{
    public string country;
}

public static class LoginCountryCodeLookup
{
    public static List<CountryCodeListing> countryCodeListings = new List<CountryCodeListing>();

    public struct CountryCodeListing
    {
        public string countryName;
        public string countryCode;
    }

    public static void LoadCountryCodes()
    {
        var data = Resources.Load<TextAsset>("countrycodes").text;
        string[] lines = data.Split('\n');
        countryCodeListings = new List<CountryCodeListing>();

        foreach(var line in lines)
        {
            var splitIndex = line.LastIndexOf(',');
            // Blank lines and lines without a comma are skipped; splitting at the last comma keeps
            // any commas inside the name.
            if (splitIndex < 0) continue;

            var name = line.Substring(0, splitIndex).Trim();

            var code = line.Substring(splitIndex + 1).Trim();

            // Drops one character at each end, such as the quotes in "Name","XX"; a part shorter
            // than two characters makes Substring throw.
            name = name.Substring(1, name.Length - 2);
            code = code.Substring(1, code.Length - 2);

            CountryCodeListing listing = new()
            {
                countryName = name,
                countryCode = code
            };

            countryCodeListings.Add(listing);    
        }
    }

    public static string GetCountryCode(int dropDownValue)
    {
        var result = "";

        if(0 <= dropDownValue && dropDownValue < countryCodeListings.Count)
        {
            result = countryCodeListings[dropDownValue].countryName;
        }

        return result;
    }
}
