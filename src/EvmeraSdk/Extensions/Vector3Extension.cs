using UnityEngine;

namespace Evmera.Extensions
{
    internal static class Vector3Extension
    {
        /// <summary>
        /// In front of the camera and inside its viewport, or either eye's when it renders in stereo.
        /// </summary>
        public static bool InViewPortStereo(this Vector3 point, Camera camera)
        {
            if (!camera.stereoEnabled)
            {
                return InViewport(camera.WorldToViewportPoint(point));
            }
            return InViewport(camera.WorldToViewportPoint(point, Camera.MonoOrStereoscopicEye.Left)) ||
                InViewport(camera.WorldToViewportPoint(point, Camera.MonoOrStereoscopicEye.Right));
        }

        private static bool InViewport(Vector3 viewportPoint) =>
            viewportPoint.z > 0f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
    }
}
