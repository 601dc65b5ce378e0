using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// This behaviour is attached to the prefab made during tiled2unity export.
    /// Its very purpose is to remind the user of an incomplete import step if encountered.
    /// </summary>
    public class ImportBehaviour : MonoBehaviour
    {
        public string Tiled2UnityXmlPath = string.Empty;
        public string ExporterTiled2UnityVersion = "tiled2unity.version.not.set";


        /// <summary>
        /// Logs an error every frame while this object stays in a running scene. It names the XML
        /// path and the object so a leftover import prefab is noticed.
        /// </summary>
        void Update()
        {
            Debug.LogError(string.Format("ImportBehaviour based on '{0}' left in scene after importing. Check if import was successful and remove this object from scene {1}", this.Tiled2UnityXmlPath, this.gameObject.name));
        }
    }

} // end namespace
