/*
 * Stateless easing curves on t in 0..1; only the exponential one clamps inputs outside that range.
 */
using UnityEngine;

namespace Pigeon
{
    /// <summary>Easing curves mapping time 0..1 to progress 0..1.</summary>
    public static class EaseFunctions
    {
        public static float EaseInOutQuartic(float t) => t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;

        public static float EaseOutQuintic(float t) => 1f - Mathf.Pow(1f - t, 5f);

        /// <summary>
        /// Ends are pinned because the formula alone gives 2^-10 / 2 at t = 0, not 0.
        /// </summary>
        public static float EaseInOutExponential(float t) =>
            t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
    }
}
