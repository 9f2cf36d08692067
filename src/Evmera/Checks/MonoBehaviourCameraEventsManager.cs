using UnityEngine;

namespace Evmera.Checks
{
    internal class MonoBehaviourCameraEventsManager : MonoBehaviour
    {
        #region Properties
        public Event PreRenderEvent { get; private set; }
        #endregion

        #region Unity callbacks
        private void Awake() => PreRenderEvent = new Event();

        private void OnPreRender() => PreRenderEvent.SafeInvoke();
        #endregion
    }
}
