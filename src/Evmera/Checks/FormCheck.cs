using System.Linq;
using UnityEngine;

namespace Evmera.Checks
{
    /// <summary>
    /// The unit's corners and centre on the camera's viewport: the points that the GPU samples.
    /// </summary>
    internal class FormCheck
    {
        #region Fields
        private readonly Vector3[] viewportPoints;
        #endregion

        #region Constructors
        public FormCheck(UnityEngine.Camera camera, GameObject gameObject)
        {
            Transform transform = gameObject.transform;
            viewportPoints = GetLocalAreaPoints(gameObject.GetComponent<MeshFilter>())
                .Select(p => camera.WorldToViewportPoint(transform.TransformPoint(p)))
                .ToArray();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The form can be sampled when all its points are in front of the camera.
        /// </summary>
        public bool IsValid() => viewportPoints.All(p => p.z > 0f);

        public Vector2[] GetCheckPoints() => viewportPoints.Select(p => (Vector2)p).ToArray();

        /// <summary>
        /// The mesh's corners and centre, the corners drawn in by the settings' local points scale.
        /// </summary>
        public static Vector3[] GetLocalAreaPoints(MeshFilter meshFilter)
        {
            Bounds bounds = meshFilter.mesh.bounds;
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents * (float)Session.Settings.localPointsScale;
            return new[]
            {
                c + new Vector3(-e.x, -e.y, 0f),
                c + new Vector3(e.x, -e.y, 0f),
                c + new Vector3(e.x, e.y, 0f),
                c + new Vector3(-e.x, e.y, 0f),
                c
            };
        }
        #endregion
    }
}
