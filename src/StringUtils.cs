using System.Linq;
using UnityEngine;

public static class StringUtils {
	/// <summary>
	/// Extension method allowing for easy chaining of Left string names for safety. Same results as using String.Substring(0, ..) but won't throw
	/// exceptions on invalid length or null strings.
	/// </summary>
	public static string Left(this string s, int length) {
		return (s == null || s.Length < length ? s : s.Substring(0, length));
	}

	/// <summary>
	/// Extension method allowing for easy chaining of Right string names for safety. Same results as using String.Substring(s.Length - .., ..) but won't throw
	/// exceptions on invalid length or null strings.
	/// </summary>
	public static string Right(this string s, int length) {
		return (s == null || s.Length < length ? s : s.Substring(s.Length - length, length));
	}

	/// <summary>
	/// Extension method allowing for easy chaining of Substring names for safety, emulates Visual Basic's handy Mid() function.
	/// </summary>
	public static string Mid(this string s, int start, int length = -1) {
		if (string.IsNullOrEmpty(s)) {
			return s;
		}

		if (length < 0 || length > s.Length - start) {
			length = s.Length - start;
		}

		return (length <= 0 ? string.Empty : s.Substring(start, length));
	}

	private static readonly char[] _hexNibbles = createHexNibbles();

	private static char[] createHexNibbles() {
		char[] result = new char[16];

		for (int nibbleVal = 0; nibbleVal < 16; ++nibbleVal) {
			result[nibbleVal] = nibbleVal.ToString("X1")[0];
		}

		return result;
	}

	public static string ByteArrayToHex(this byte[] bytes) {
		char[] nibbles = _hexNibbles;

		int count = bytes.Length;
		var result = new char[count * 2];

		int indexIn = 0;
		int indexOut = 0;

		for (int byteIndex = 0; byteIndex < count; ++byteIndex) {
			byte v = bytes[indexIn++];
			result[indexOut++] = nibbles[v >> 4];
			result[indexOut++] = nibbles[v & 0xF];
		}
		return new string(result);
	}

	public static byte HexCharToByte(char c) {
		if (c >= '0' && c <= '9') {
			return (byte)((byte)c - '0');
		}
		if (c >= 'A' && c <= 'F') {
			return (byte)((byte)10 + (byte)c - 'A');
		}
		if (c >= 'a' && c <= 'f') {
			return (byte)((byte)10 + (byte)c - 'a');
		}

		return 0;       // Play nice, don't throw! We'll never know it was there.
	}

	public static byte[] HexToByteArray(this string hex) {
		int count = hex.Length;
		int byteCount = count / 2;

		var result = new byte[byteCount];

		int indexOut = 0;

		for (int b = 0; b < byteCount; ++b) {
			char h = hex[indexOut++];
			char l = hex[indexOut++];

			result[b] = (byte)((HexCharToByte(h) << 4) + HexCharToByte(l));
		}

		return result;
	}

	/// <summary>
	/// Turns "HereIsATest" into "Here Is A Test".
	/// </summary>
	public static string CamelCaseToWords(string s) {
		return string.Join("", s.Select((x, i) => char.IsUpper(x) && i > 0 && (char.IsLower(s[i - 1]) || (i < s.Count() - 1 && char.IsLower(s[i + 1]))) ? " " + x : x.ToString()).ToArray());
	}

	public static void RunUnitTests() {
		// ByteArrayToHex
		var bytes = new byte[] { 0xDE, 0xAD, 0xBE, 0xEF, 0x00, 0x0B, 0x42 };
		string hex = ByteArrayToHex(bytes);
		if (hex != "DEADBEEF000B42") {
			Debug.LogError("Unit test failed on ByteArrayToHex");
		}

		// HextoByteArray
		hex = "DeadBeef000b42";
		var bytes2 = HexToByteArray(hex);
		for (int i = 0; i < bytes.Length || i < bytes2.Length; i++) {
			if (bytes[i] != bytes2[i]) {
				Debug.LogError("Unit test failed on HexToByteArray");
			}
		}

		// CamelCaseToWords
		hex = CamelCaseToWords("ThisCourseIDMoreXYeahY");
		if (hex != "This Course ID More X Yeah Y") {
			Debug.LogError("Unit test failed on CamelCaseToWords");
		}
	}
}
