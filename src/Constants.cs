/*
 * Holds game-wide constants and builds the displayed version label from the version number. A
 * self-check routine compares labels for sample numbers against expected text and logs an error
 * for each mismatch.
 */
using UnityEngine;

// A container for basic game constants.
public static class Constants
{
	public const bool isDemo = true;

    public const float version = 27;


    public static string VersionString()
    {
        return VersionStringFor(version);
    }

    /// <summary>
    /// Whole numbers are padded to two digits, so 27 gives "0.27 demo". A fractional part larger
    /// than 0.001 switches to a format with one decimal, so 10.1 gives "0.10.1". The " demo" suffix
    /// is added in every case.
    /// </summary>
    public static string VersionStringFor(float versionNum)
    {
        string s = string.Format("0.{0:00}", versionNum);            // Pad to 2 digits.
        if (Mathf.Abs(versionNum - Mathf.Floor(versionNum)) > 0.001f)   // Fractional version number?
            s = string.Format("0.{0:00.0}", versionNum);             // Add a third digit.
        s += " demo";
        return s;
    }

    // Unit test
    static private void TestVersionString(float version, string expected)
    {
        // Appends the suffix that VersionStringFor always adds, so the expected labels are listed
        // without it.
        expected += " demo";
        if (VersionStringFor(version) != expected)
            Debug.LogError("Constants unit test failed: expected " + expected + ", got " + VersionStringFor(version));
    }

    public static void RunUnitTests()
    {
        TestVersionString(1.0f, "0.01");
        TestVersionString(9.0f, "0.09");
        TestVersionString(10.0f, "0.10");
        TestVersionString(10.1f, "0.10.1");
        TestVersionString(99.9f, "0.99.9");
    }

}
