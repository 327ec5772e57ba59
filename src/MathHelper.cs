using UnityEngine;

public static class MathHelper {
    public const float Pi = Mathf.PI;
    public const float HalfPi = Mathf.PI / 2;

    /// <summary>
    /// Linear interpolation
    /// </summary>
    /// <param name="from">Start value</param>
    /// <param name="to">End value</param>
    /// <param name="step">Interpolation factor</param>
    /// <returns>Interpolated floating point value.</returns>
    public static float Lerp(float from, float to, float step) {
        // The step is not clamped: 0 gives from and 1 gives to. From 10 to 20 at 0.25 gives 12.5.
        return (to - from) * step + from;
    }
}
