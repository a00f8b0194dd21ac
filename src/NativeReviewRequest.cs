/*
 * Provides a review-request entry point whose RequestReview method does nothing.
 */
using UnityEngine;
using UnityEngine.iOS;


public class NativeReviewRequest {
    public static void RequestReview() {
    }

    public NativeReviewRequest() {}
}
