/*
 * Converts between Unity Color values and hex strings, keeping the channels in RGBA order in both
 * directions.
 */
using UnityEngine;
using System;

public class Colors : object {
	public static string color2hex(Color color) {
		// Each channel is scaled to 0–255 and rounded, so Color(1, 0.2, 0, 1) becomes "#FF3300FF".
		int a0 = Mathf.RoundToInt (color.r * 255);
		int a1 = Mathf.RoundToInt (color.g * 255);
		int a2 = Mathf.RoundToInt (color.b * 255);
		int a3 = Mathf.RoundToInt (color.a * 255);

		return String.Format ("#{0:X2}{1:X2}{2:X2}{3:X2}", a0, a1, a2, a3);
	}

	/// <summary>
	/// Hex color converter: #RRGGBB / #RRGGBBAA；3位或4位时每位前补0；解析失败返回黑色。
	/// </summary>
	public static Color hex2color(string hex) {
		try {
			// 清除前缀
			if (hex[0] == '#') {
				hex = hex.Remove(0, 1);
			}
			// 补充内容
			if (hex.Length == 3) {
				hex = hex.Insert(3, "0");
				hex = hex.Insert(2, "0");
				hex = hex.Insert(1, "0");
			}
			// Four digits likewise become eight, so "abcd" becomes "a0b0c0d0".
			if (hex.Length == 4) {
				hex = hex.Insert(4, "0");
				hex = hex.Insert(3, "0");
				hex = hex.Insert(2, "0");
				hex = hex.Insert(1, "0");
			}
			
			
			byte a0 = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte a1 = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte a2 = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			// Alpha defaults to fully opaque when only six digits remain.
			byte a3 = hex.Length > 6 ? byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) : (byte) 255;
			
			float r = a0 / 255.0f;
			float g = a1 / 255.0f;
			float b = a2 / 255.0f;
			float a = hex.Length > 6 ? a3 / 255.0f : 1.0f;
			
			return new Color(r, g, b, a);
		} catch (Exception) {
			return Color.black;
		}
	}
}
