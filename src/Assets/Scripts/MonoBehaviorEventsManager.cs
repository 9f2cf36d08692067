using UnityEngine;

namespace Evmera
{
    internal class MonoBehaviorEventsManager : MonoBehaviour
    {
        #region Properties
        public Event UpdateEvent { get; private set; }
        #endregion

        #region Unity callbacks
        private void Awake() => UpdateEvent = new Event();

        private void Update() => UpdateEvent.SafeInvoke();
        #endregion
    }
}
