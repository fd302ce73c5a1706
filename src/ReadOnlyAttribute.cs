using UnityEngine;

namespace Voicebro
{
    /// <summary>
    /// This is a marker attribute with no members, and nothing in this project reads it.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute { }
}
