/*
 * ObjectDumper skips any field or property marked with this attribute.
 */
using System;

namespace Weltador.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreDispatchLoggingPropertyAttribute : Attribute
    {
    }

}
