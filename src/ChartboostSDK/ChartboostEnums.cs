/*
 * Enumerations for the ChartboostSDK namespace: click failure reasons, level-progress categories
 * and status-bar handling.
 */
namespace ChartboostSDK {

    public enum CBClickError {
        UriInvalid = 0,
        UriUnrecognized = 1,
        AgeGateFailure = 2,
        Internal = 3,
    }

    public enum CBLevelType {
        /// <summary>
        /// CBLevelType numbers from 1, so 0 is not a named member.
        /// </summary>
        HIGHEST_LEVEL_REACHED = 1,
        CURRENT_AREA = 2,
        CHARACTER_LEVEL = 3,
        OTHER_SEQUENTIAL = 4,
        OTHER_NONSEQUENTIAL = 5,
    }

    public enum CBStatusBarBehavior {
        Ignore = 0,
        RespectButtons = 1,
        Respect = 2,
    }
}
