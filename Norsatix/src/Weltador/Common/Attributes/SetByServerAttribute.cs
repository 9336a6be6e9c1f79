/*
 * Marker attribute with no data, allowed on fields only.
 */
using System;

namespace Weltador.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SetByServerAttribute : Attribute
    {
    }
}
