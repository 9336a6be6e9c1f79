/*
 * ObjectDumper writes members carrying this marker as ******, hiding their values.
 */
using System;

namespace Weltador.Common.Attributes
{
    public class SensitiveFieldAttribute : Attribute
    {
    }
}
