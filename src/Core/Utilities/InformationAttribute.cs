/*
 * Property attribute taking a message, an InformationType severity and a placement flag; its
 * constructor body is empty.
 */
using UnityEngine;

namespace Core.Utilities
{
    public class InformationAttribute : PropertyAttribute
    {
        public enum InformationType { Error, Info, None, Warning }

        public InformationAttribute( string message, InformationType type, bool messageAfterProperty )
        {
        }
    }
}
