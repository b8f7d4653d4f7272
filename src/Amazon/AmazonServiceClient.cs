using System;

using Amazon.Util;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Transform;
using Amazon.Runtime.Internal.Util;

namespace Amazon
{
    /// <summary>
    /// Defines the different response logging options.
    /// </summary>
    public enum ResponseLoggingOption
    {
        Never,
        OnError,
        Always
    }

    /// <summary>
    /// Defines the different metrics logging formats.
    /// </summary>
    public enum LogMetricsFormatOption
    {
        Standard,
        JSON
    }

    /// <summary>
    /// Defines the different logging options.
    /// </summary>
    [Flags]
    public enum LoggingOptions
    {
        /// <summary>
        /// Flag values combine. Log4Net | SystemDiagnostics is 3, and None (0) means no logging.
        /// </summary>
        None = 0,
        Log4Net = 1,
        SystemDiagnostics = 2
    }
}
