namespace Evmera.Checks
{
    internal class CheckResult
    {
        public int OwnerId { get; set; }
    }

    internal class VisibilityCheckResult : CheckResult
    {
        public int VisiblePointsCount { get; set; }
        public int BlockingOpacityPointsCount { get; set; }
        public float BlockingOpacitySum { get; set; }
        public float GrayscaleDifferenceSum { get; set; }
    }

    internal class OverlapCheckResult : CheckResult
    {
        public float FOVCoverage { get; set; }
        public float MinimalOverlapArea { get; set; }
        public float MaximumOverlapArea { get; set; }
    }
}
