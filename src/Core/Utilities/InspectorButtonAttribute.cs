using System;
using UnityEngine;

namespace Core.Utilities
{
    // [InspectorButton] is a custom Attribute you can use (similar to [Serializefield] or [Range]) to get the Editor to 
    // show a little button in the inspector.
    // It is applied to a field; when pressed it executes the method named by MethodName.
    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorButtonAttribute : PropertyAttribute
    {
        /// <summary>
        /// The method is found by name, so renaming it without updating this string breaks the
        /// button.
        /// </summary>
        public readonly string MethodName;

        public InspectorButtonAttribute(string MethodName)
        {
            this.MethodName = MethodName;
        }
    }
}
