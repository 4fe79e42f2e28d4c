namespace Analytics
{
    /// <summary>
    /// The event record status.
    /// Failed because unforseen reasons e.g. the appid is not yet initialized
    /// Recorded - successfully recorded
    /// UniqueCountExceeded - failed for the unique count limits reached
    /// ParamsCountExceeded - failed because the params count exceeded the limit
    /// LogCountExceeded - failed for the log count limits reached - app will be banned
    /// LoggingDelayed - failed because logging is delayed
    /// </summary>

    public enum EventRecordStatus
    {
        /// <summary>
        /// Failed is 0, so it is the default value of an unset status.
        /// </summary>
        Failed,
        Recorded,
        UniqueCountExceeded,
        ParamsCountExceeded,
        LogCountExceeded,
        LoggingDelayed
    }

    public enum LogLevel
    {
        /// <summary>
        /// None is 0 and is the default log level.
        /// </summary>
        None,
        CriticalOnly,
        Debug,
        All
    }

    public enum UserGender
    {
        /// <summary>
        /// None is 0, so an unset gender reads as None.
        /// </summary>
        None,
        Male,
        Female
    }
}
