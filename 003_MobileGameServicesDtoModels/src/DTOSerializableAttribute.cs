/*
 * Empty marker attribute, allowed only on classes, tagging the transfer models.
 */
using System;

namespace MobileGameServices.DtoModels
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DTOSerializableAttribute : Attribute
    {
    }
}
