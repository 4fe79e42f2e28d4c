namespace ChartboostSDK
{
#if (UNITY_ANDROID || UNITY_IPHONE)

    public enum CBClickError
    {
        UriInvalid,
        UriUnrecognized,
        AgeGateFailure,
        Internal
    }

    #endif

#if (UNITY_IPHONE)

    public enum CBLevelType {
        HIGHEST_LEVEL_REACHED = 1,
        CURRENT_AREA = 2,
        CHARACTER_LEVEL = 3,
        OTHER_SEQUENTIAL = 4,
        OTHER_NONSEQUENTIAL = 5,
    }

    public enum CBStatusBarBehavior {
        Ignore,
        RespectButtons,
        Respect,
    }
    #endif
}
