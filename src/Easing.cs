/*
 * Maps a 0 to 1 progress value to an eased value and scales it onto start and goal values. The
 * EaseValue and time-based Ease overloads turn times into a step and route it through Ease(step,
 * mode, type). That overload picks EaseIn, EaseOut or EaseInOut, which choose a curve from the
 * nested Sine or Power helpers by EasingType. Ease(step, acceleration, type) instead blends the
 * linear step toward an in or out curve. EasingType values not listed throw
 * NotImplementedException.
 */
using UnityEngine;
using System;

public class Easing {
    public static float Ease(float linearStep, float acceleration, EasingType type) {
        float ease = acceleration > 0 ? EaseIn(linearStep, type) :
                        acceleration < 0 ? EaseOut(linearStep, type) : linearStep;

        // The sign of acceleration picks in or out, and its magnitude is the blend weight: with
        // acceleration 0.5, Quadratic, step 0.5, ease is 0.25 and the result 0.375. Lerp does not
        // clamp, so magnitudes above 1 go past the curve.
        return MathHelper.Lerp(linearStep, ease, Mathf.Abs(acceleration));
    }

    public static float EaseValue(float startTime, float currentTime, float duration, float startValue, float goalValue,
                                    EasingMode mode = EasingMode.InOut, EasingType type = EasingType.Linear) {
        // Progress is elapsed time over duration, for example start 2, now 3 and duration 4 give
        // step 0.25.
        return startValue + Ease((currentTime - startTime) / duration, mode, type) * (goalValue - startValue);
    }

    public static float EaseValue(float linearStep, float startValue, float goalValue, EasingMode mode = EasingMode.InOut, EasingType type = EasingType.Linear) {
        return startValue + Ease(linearStep, mode, type) * (goalValue - startValue);
    }

    public static float Ease(float startTime, float currentTime, float duration, EasingMode mode = EasingMode.InOut, EasingType type = EasingType.Linear) {
        return Ease((currentTime - startTime) / duration, mode, type);
    }

    public static float Ease(float linearStep, EasingMode mode = EasingMode.InOut, EasingType type = EasingType.Linear) {
        switch (mode) {
            case EasingMode.In:
                return EaseIn(linearStep, type);
            case EasingMode.Out:
                return EaseOut(linearStep, type);
            case EasingMode.InOut:
                return EaseInOut(linearStep, type);
            // Any mode other than In, Out or InOut falls back to EaseOut.
            default:
                return EaseOut(linearStep, type);
        }
    }

    public static float EaseIn(float linearStep, EasingType type) {
        switch (type) {
            case EasingType.Step:
                return linearStep < 0.5f ? 0 : 1; // Not really ease, but I've found that useful.
            case EasingType.Linear:
                return linearStep;
            case EasingType.Sine:
                return Sine.EaseIn(linearStep);
            case EasingType.Quadratic:
                return Power.EaseIn(linearStep, 2);
            case EasingType.Cubic:
                return Power.EaseIn(linearStep, 3);
            case EasingType.Quartic:
                return Power.EaseIn(linearStep, 4);
            case EasingType.Quintic:
                return Power.EaseIn(linearStep, 5);
            default:
                throw new NotImplementedException();
        }
    }

    public static float EaseOut(float linearStep, EasingType type) {
        switch (type) {
            case EasingType.Step:
                return linearStep < 0.5f ? 0 : 1; // Not really ease, but I've found that useful.
            case EasingType.Linear:
                return linearStep;
            case EasingType.Sine:
                return Sine.EaseOut(linearStep);
            case EasingType.Quadratic:
                return Power.EaseOut(linearStep, 2);
            case EasingType.Cubic:
                return Power.EaseOut(linearStep, 3);
            case EasingType.Quartic:
                return Power.EaseOut(linearStep, 4);
            case EasingType.Quintic:
                return Power.EaseOut(linearStep, 5);
            default:
                throw new NotImplementedException();
        }
    }

    public static float EaseInOut(float linearStep, EasingType easeInType, EasingType easeOutType) {
        // Each half uses the full in-out curve of its own type, so the first half follows the in
        // part of easeInType and the second half the out part of easeOutType.
        return linearStep < 0.5f ? EaseInOut(linearStep, easeInType) : EaseInOut(linearStep, easeOutType);
    }

    public static float EaseInOut(float linearStep, EasingType type) {
        switch (type) {
            case EasingType.Step:
                return linearStep < 0.5f ? 0 : 1; // Not really ease, but I've found that useful.
            case EasingType.Linear:
                return linearStep;
            case EasingType.Sine:
                return Sine.EaseInOut(linearStep);
            case EasingType.Quadratic:
                return Power.EaseInOut(linearStep, 2);
            case EasingType.Cubic:
                return Power.EaseInOut(linearStep, 3);
            case EasingType.Quartic:
                return Power.EaseInOut(linearStep, 4);
            case EasingType.Quintic:
                return Power.EaseInOut(linearStep, 5);
            default:
                throw new NotImplementedException();
        }
    }

    private static class Sine {
        public static float EaseIn(float s) {
            // Equals 1 - cos(s·π/2): 0 at 0 and 1 at 1, starting flat.
            return Mathf.Sin(s * MathHelper.HalfPi - MathHelper.HalfPi) + 1;
        }

        public static float EaseOut(float s) {
            return Mathf.Sin(s * MathHelper.HalfPi);
        }

        public static float EaseInOut(float s) {
            // Half a cosine wave, shifted and scaled to give 0 at 0, 0.5 at 0.5 and 1 at 1.
            return (Mathf.Sin(s * MathHelper.Pi - MathHelper.HalfPi) + 1) / 2;
        }
    }

    private static class Power {
        public static float EaseIn(float s, int power) {
            return Mathf.Pow(s, power);
        }

        public static float EaseOut(float s, int power) {
            // sign makes the curve 1 - (s-1)^p for even powers and (s-1)^p + 1 for odd ones, so
            // both run from 0 at s = 0 to 1 at s = 1; power 2 at s = 0.5 gives 0.75.
            int sign = power % 2 == 0 ? -1 : 1;
            return sign * (Mathf.Pow(s - 1, power) + sign);
        }

        public static float EaseInOut(float s, int power) {
            // Doubling s splits the range: the first half is EaseIn scaled into 0 to 0.5, the
            // second a mirrored out curve shifted into 0.5 to 1. With power 2 at step 0.75, s is
            // 1.5 and the result is -0.5 × (0.25 - 2) = 0.875.
            s *= 2;
            if (s < 1) {
                return EaseIn(s, power) / 2;
            }

            int sign = power % 2 == 0 ? -1 : 1;
            return sign / 2.0f * (Mathf.Pow(s - 2, power) + sign * 2);
        }
    }
}
