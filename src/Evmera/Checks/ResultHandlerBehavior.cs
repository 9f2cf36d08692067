namespace Evmera.Checks
{
    internal abstract class ResultHandlerBehavior : IResultHandler
    {
        #region Fields
        protected IValidateCheck validateCheck;
        #endregion

        #region Methods
        public abstract void AddResult(AdUnit.AdSessionData data, CheckResult result);
        #endregion
    }
}
