using UnityEngine;

namespace Evmera.Checks
{
    internal class OverlapResultHandlerBehavior : ResultHandlerBehavior
    {
        #region Constructors
        public OverlapResultHandlerBehavior()
        {
            validateCheck = new ValidateOverlapCheck();
        }
        #endregion

        #region Inherited members
        public override void AddResult(AdUnit.AdSessionData data, CheckResult result)
        {
            if (!validateCheck.Validate(result))
            {
                data.Reset();
                return;
            }

            float coverage = ((OverlapCheckResult)result).FOVCoverage;
            data.TotalOverlapCheckCount++;
            data.OverlapCheckExecuted = true;
            data.TotalFovCoverage += coverage;
            data.MaxFovCoverage = Mathf.Max(data.MaxFovCoverage, coverage);
        }
        #endregion
    }

    /// <summary>
    /// Field of view coverage within the strategy's minimal and maximum overlap area.
    /// </summary>
    internal class ValidateOverlapCheck : IValidateCheck
    {
        public bool Validate(CheckResult result)
        {
            var overlapResult = (OverlapCheckResult)result;
            return overlapResult.FOVCoverage >= overlapResult.MinimalOverlapArea &&
                overlapResult.FOVCoverage <= overlapResult.MaximumOverlapArea;
        }
    }
}
