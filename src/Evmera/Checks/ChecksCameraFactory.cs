using UnityEngine;

namespace Evmera.Checks
{
    /// <summary>
    /// A hidden, disabled camera that renders only when the visibility check asks.
    /// </summary>
    internal class ChecksCameraFactory : IFactory<UnityEngine.Camera>
    {
        private const string GAME_OBJECT_NAME = "Y2hlY2tz";

        public UnityEngine.Camera Create()
        {
            var gameObject = new GameObject(GAME_OBJECT_NAME);
            gameObject.hideFlags = HideFlags.HideAndDontSave;

            var camera = gameObject.AddComponent<UnityEngine.Camera>();
            camera.enabled = false;
            return camera;
        }
    }
}
