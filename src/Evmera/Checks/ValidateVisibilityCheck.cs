namespace Evmera.Checks
{
    /// <summary>
    /// Enough visible points, blocking opacity and light within the settings.
    /// </summary>
    internal class ValidateVisibilityCheck : IValidateCheck
    {
        public bool Validate(CheckResult result)
        {
            var visibilityResult = (VisibilityCheckResult)result;
            var settings = Session.Settings;
            if (visibilityResult.VisiblePointsCount < settings.minimumAllowedVisiblePoints) return false;

            float lightCondition = visibilityResult.GrayscaleDifferenceSum / visibilityResult.VisiblePointsCount;
            float blockingOpacity = visibilityResult.BlockingOpacityPointsCount > 0 ?
                visibilityResult.BlockingOpacitySum / visibilityResult.BlockingOpacityPointsCount : 0f;

            return blockingOpacity <= settings.minimumAllowedBlockingOpacity &&
                lightCondition >= settings.minimumLightFactor &&
                lightCondition <= settings.maximumLightFactor;
        }
    }
}
