/*
 * Holds a leaderboard id constant, with missing-doc warning 1591 suppressed around it.
 */
#pragma warning disable 1591

public static class GPGSIds {
        public const string leaderboard_testleaderboard = ("LEADERBOARD_ID_PLACEHOLDER");
}
#pragma warning restore 1591
