// Stand-in for the NaughtyAttributes inspector package: the attributes src/ uses, with no effect.
using System;

namespace NaughtyAttributes
{
    /// <summary>
    /// Shows a field in the inspector only when the named member equals the given value; here it has
    /// no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// Takes the name of the member to compare and the value that shows the field; both are ignored.
        /// </summary>
        public ShowIfAttribute(string enumName, object enumValue)
        {
        }
    }

    /// <summary>
    /// Checks a field in the inspector with the named callback and shows the message when it fails;
    /// here it has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ValidateInputAttribute : Attribute
    {
        /// <summary>
        /// Takes the name of the check method and the message to show; both are ignored.
        /// </summary>
        public ValidateInputAttribute(string callbackName, string message)
        {
        }
    }

    /// <summary>
    /// Shows a field in the inspector without letting it be edited; here it has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// Shows a property's value in the inspector; here it has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ShowNativePropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// Shows a field that is not serialized in the inspector; here it has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ShowNonSerializedFieldAttribute : Attribute
    {
    }
}
