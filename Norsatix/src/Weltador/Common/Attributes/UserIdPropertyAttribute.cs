/*
 * ObjectDumper prints Guid members carrying this through GetUserId when Normal.
 */
using System;

namespace Weltador.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UserIdPropertyAttribute : Attribute
    {
    }
}
