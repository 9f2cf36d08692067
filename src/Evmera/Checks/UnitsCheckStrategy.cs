using System;
using Evmera.Extensions;

namespace Evmera.Checks
{
    internal abstract class UnitsCheckStrategy : IUnitsCheck
    {
        #region Events
        public event Action<CheckResult> UnitCheckDoneEvent;
        #endregion

        #region Properties
        protected UnityEngine.Camera Camera { get; private set; }
        #endregion

        #region Constructors
        protected UnitsCheckStrategy(UnityEngine.Camera camera)
        {
            Camera = camera;
        }
        #endregion

        #region Methods
        public abstract void Setup(Unit[] units);
        public abstract void Execute();
        public abstract void Complete();
        public abstract void Clear();

        protected void UnitCheckDone(CheckResult result) => UnitCheckDoneEvent.SafeInvoke(result);
        #endregion
    }
}
