/*
 * Method attribute carrying a LogIgnore value in its settable Ignore property.
 */
using System;

namespace Weltador.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class IgnoreDispatchLoggingAttribute : Attribute
    {
        public LogIgnore Ignore { get; set; }
    }
}
