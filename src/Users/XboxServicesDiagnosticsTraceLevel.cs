namespace Users
{
    //
    // Summary:
    //     Describes the verbosity level used for Xbox Services API Tracing.
    public enum XboxServicesDiagnosticsTraceLevel
    {
        /// <summary>
        /// Zero, so an unset field of this type means tracing is off.
        /// </summary>
        Off = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4,
    }
}
