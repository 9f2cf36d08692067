using System;
using Evmera.Extensions;

namespace Evmera.AdUnit.Behavior
{
    /// <summary>
    /// What one stage of an ad does on its unit; it tells its session when it is ready, failed or done.
    /// </summary>
    internal abstract class AdBehavior : IDestroyable
    {
        public event Action ReadyEvent;
        public event Action FailedEvent;
        public event Action DoneEvent;

        public Unit Unit { get; private set; }
        public AdData AdData { get; private set; }
        public AdStage AdStage { get; private set; }

        protected AdBehavior(Unit unit, AdData adData) : this(0, unit, adData) { }

        protected AdBehavior(int index, Unit unit, AdData adData)
        {
            Unit = unit;
            AdData = adData;
            AdStage = adData.Stages[index];
        }

        public virtual void Prepare() { }

        public virtual void Apply() { }

        public virtual void Done() => DoneEvent.SafeInvoke();

        public virtual void Destroy()
        {
            ReadyEvent = null;
            FailedEvent = null;
            DoneEvent = null;
        }

        protected void Ready() => ReadyEvent.SafeInvoke();

        protected virtual void Failed() => FailedEvent.SafeInvoke();
    }
}
