public static class SUtil {
    /// <summary>Checked in every build, unlike Debug asserts.</summary>
    public static void ReleaseAssert(bool condition, string message) {
        if (!condition) {
            throw new System.InvalidOperationException("Assertion failed: " + message);
        }
    }
}
