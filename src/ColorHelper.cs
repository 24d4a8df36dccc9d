using UnityEngine;

/// <summary>
/// Color Helper
/// </summary>
public static class ColorHelper
{

	/// <summary>
	/// Converts a hex string (rrggbb or rrggbbaa) to a color.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		// Prefixes "0x", "x" and "#" are stripped, so "#FF8000" and "0xff8000" both give r 255, g
		// 128, b 0, alpha 255.
		hex = hex.ToLower();
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("x", string.Empty);
		hex = hex.Replace("#", string.Empty);
		byte r = System.Convert.ToByte(hex.Substring(0, 2), 16);
		byte g = System.Convert.ToByte(hex.Substring(2, 2), 16);
		byte b = System.Convert.ToByte(hex.Substring(4, 2), 16);
		byte a = 255;

		// Only the seventh and eighth digits are read as alpha, and anything after them is
		// ignored.
		if (hex.Length > 6)
			a = System.Convert.ToByte(hex.Substring(6, 2), 16);

		return new Color32(r, g, b, a);
	}

	public static uint HexToUint(string hex)
	{
		hex = hex.ToLower();
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("x", string.Empty);
		hex = hex.Replace("#", string.Empty);
		// "ff8000" gives 16744448, and more than eight digits overflow the uint.
		uint color = System.Convert.ToUInt32(hex, 16);
		return color;
	}

	/// <summary>
	/// Wraps the text in a color tag.
	/// </summary>
	/// <returns>The colored text.</returns>
	/// <param name="originalText">Original text.</param>
	/// <param name="colorOfText">Color of text.</param>
	public static string ColoredText(string originalText, Color colorOfText)
	{
		string hexEquivalent = ColorToHex(colorOfText);
		string beginning = "<color=" + hexEquivalent + ">";
		string end = "</color>";
		return beginning + originalText + end;
	}

	/// <summary>
	/// Converts a color to a hex string.
	/// </summary>
	public static string ColorToHex(Color32 c)
	{
		// Alpha is dropped, so Color.red gives "#ff0000".
		string hex = "#" + c.r.ToString("x2") + c.g.ToString("x2") + c.b.ToString("x2");
		return hex;
	}

	/// <summary>
	/// Converts a color to an RGB string.
	/// </summary>
	public static string ColorToRGB(Color32 c)
	{
		return "RGB(" + c.r + "," + c.g + "," + c.b + ")";
	}
}
