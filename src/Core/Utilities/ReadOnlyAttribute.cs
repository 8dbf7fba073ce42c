/*
 * Property attribute with no members; it acts purely as a marker.
 */
using UnityEngine;

namespace Core.Utilities
{
    public class ReadOnlyAttribute : PropertyAttribute
    {

    }
}
