/*
 * Holds fixed text as matching title and description constants for two topics, artificial gravity
 * and lighting.
 */
using System.Linq;

public static class Strings
{
    public const string GFromSpinTitle = "Artificial Gravity";
    /// <summary>
    /// The escaped quotes put literal quote characters around outward in the stored text.
    /// </summary>
    public const string GFromSpinDesc = "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.";
    public const string LightingTitle = "Lighting";
    public const string LightingDesc = "A space colony will be dark as a cave if you don't provide some light. This can be artificial (electric) light panels, which are highly efficient and easy to install anywhere; or windows, which only work with the help of a properly-positioned mirror to reflect sunlight inside.";
}
