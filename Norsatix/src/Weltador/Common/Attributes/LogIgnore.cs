/*
 * Bit flags for leaving callee or caller requests and responses out of logging.
 */
namespace Weltador.Common.Attributes
{
    using System;

    [Flags]
    public enum LogIgnore
    {
        None = 0,
        CalleeRequest = 1,
        CalleeResponse = 2,
        CallerRequest = 4,
        CallerResponse = 8,
        /// <summary>
        /// CalleeAll is 3, CallerAll is 12, and All is 15, every defined bit.
        /// </summary>
        CalleeAll = (CalleeResponse | CalleeRequest),
        CallerAll = (CallerRequest | CallerResponse),
        All = (CalleeResponse | CalleeRequest | CallerRequest | CallerResponse),
    }
}
