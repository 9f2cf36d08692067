using System;
using Evmera.Extensions;
using UnityEngine;

namespace Evmera
{
    /// <summary>
    /// An ad spot of the scene: a mesh with its configuration.
    /// </summary>
    public class Unit : MonoBehaviour, ICheckable
    {
        #region Fields
        [SerializeField]
        Configuration configuration;
        #endregion

        #region Events
        internal event Action InteractionEvent;
        internal event Action<bool> VisibilityChangedEvent;
        #endregion

        #region Properties
        public Configuration Configuration
        {
            get { return configuration; }
        }
        public int Id => GetInstanceID();
        public MeshRenderer MeshRenderer { get; private set; }
        public MeshFilter MeshFilter { get; private set; }
        public bool IsRendered { get; internal set; }
        public bool IsVisible { get; private set; }
        #endregion

        #region Unity callbacks
        private void Awake()
        {
            MeshRenderer = GetComponent<MeshRenderer>();
            MeshFilter = GetComponent<MeshFilter>();
        }

        private void OnBecameVisible() => SetVisible(true);

        private void OnBecameInvisible() => SetVisible(false);

        private void OnMouseUpAsButton()
        {
            if (configuration.AllowInteraction)
            {
                InteractionEvent.SafeInvoke();
            }
        }
        #endregion

        #region Methods
        private void SetVisible(bool isVisible)
        {
            IsVisible = isVisible;
            VisibilityChangedEvent.SafeInvoke(isVisible);
        }
        #endregion
    }
}
