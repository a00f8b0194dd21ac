/*
 * Provides a haptic feedback entry point whose Generate method does nothing with the given type,
 * so calls have no effect.
 */
using UnityEngine;

public class HapticFeedback {
    public static void Generate(UIFeedbackType type) {
    }
    public HapticFeedback() {}
}
