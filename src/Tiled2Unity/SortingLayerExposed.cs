/*
 * Empty MonoBehaviour with no fields or methods, inside the Tiled2Unity namespace.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public class SortingLayerExposed : MonoBehaviour
    {
    }

} // end namespace
