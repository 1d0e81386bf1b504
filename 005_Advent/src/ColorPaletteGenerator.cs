/*
 * Turns an inspector text list of hex colors, one RRGGBB per line, into swatch buttons created in
 * list order as children of this object.
 */
using System;
using UnityEngine;

public class ColorPaletteGenerator : MonoBehaviour
{
    public SwatchButton buttonPrefab;
    [Multiline]
    public string colorList;

    void Start()
    {
        foreach (string line in colorList.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            var trimmed = line.Trim();
            // Lines must be exactly six characters after trimming; anything else throws.
            if (trimmed.Length != 6)
            {
                throw new ArgumentException("Invalid Color: " + line);
            }

            var btn = Instantiate(buttonPrefab, transform);
            string rs = line.Substring(0, 2);
            string gs = line.Substring(2, 2);
            string bs = line.Substring(4, 2);

            // Each pair is read as hex and divided by 255, e.g. "FF8000" gives (1, 0.502, 0) with
            // full alpha.
            btn.color = new Color(
                int.Parse(rs, System.Globalization.NumberStyles.HexNumber) / 255f,
                int.Parse(gs, System.Globalization.NumberStyles.HexNumber) / 255f,
                int.Parse(bs, System.Globalization.NumberStyles.HexNumber) / 255f,
                1f
            );
        }
    }
}
