/*
 * Marker attribute with no members, allowed on properties only.
 */
using System;

namespace CytaVia.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MapAttribute:Attribute
    {
    }
}
