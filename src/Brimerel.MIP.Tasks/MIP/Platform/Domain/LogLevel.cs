/*
 * A set of flags, so one Write can carry several levels, e.g. Info | Error = 10.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System;

    [Flags]
    public enum LogLevel
    {
        DEBUG = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        NoIO = 16
    }
}
