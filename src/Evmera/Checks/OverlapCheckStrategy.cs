using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evmera.Checks
{
    /// <summary>
    /// Measures how much of the field of view each unit covers.
    /// </summary>
    internal abstract class OverlapCheckStrategy : UnitsCheckStrategy
    {
        #region Properties
        public abstract float MINIMAL_OVERLAP_AREA { get; }
        public abstract float MAXIMUM_OVERLAP_AREA { get; }
        private Unit[] Units { get; set; }
        #endregion

        #region Constructors
        protected OverlapCheckStrategy(UnityEngine.Camera camera) : base(camera) { }
        #endregion

        #region Abstract methods
        protected abstract float CalculateMultiplyingFactor(Transform transform);
        protected abstract bool InViewport(Transform transform, Vector3 localPoint);
        protected abstract float CalculateFOVCoverage(Vector3[] localAreaPoints, Transform transform);
        #endregion

        #region Methods
        public override void Setup(Unit[] units) => Units = units;

        public override void Execute()
        {
            foreach (Unit unit in Units)
            {
                Vector3[] localAreaPoints = FormCheck.GetLocalAreaPoints(unit.MeshFilter);
                Transform transform = unit.transform;
                bool inViewport = localAreaPoints.Any(p => InViewport(transform, p));

                UnitCheckDone(new OverlapCheckResult
                {
                    OwnerId = unit.Id,
                    FOVCoverage = inViewport ? CalculateFOVCoverage(localAreaPoints, transform) : 0f,
                    MinimalOverlapArea = MINIMAL_OVERLAP_AREA,
                    MaximumOverlapArea = MAXIMUM_OVERLAP_AREA
                });
            }
        }

        public override void Complete() { }

        public override void Clear() { }

        /// <summary>
        /// Cosine of the angle between the unit's front (-Z, as a quad's) and the direction to the camera; none from behind.
        /// </summary>
        protected float CalculateViewingAngleFactor(Transform transform)
        {
            Vector3 toCamera = (Camera.transform.position - transform.position).normalized;
            return Mathf.Max(0f, Vector3.Dot(-transform.forward, toCamera));
        }

        /// <summary>
        /// Area of the points' convex polygon that lies inside the viewport (0..1 on both axes).
        /// </summary>
        protected static float CalculateViewportArea(Vector2[] points)
        {
            List<Vector2> polygon = ConvexHull(points);
            polygon = Clip(polygon, p => p.x);
            polygon = Clip(polygon, p => 1f - p.x);
            polygon = Clip(polygon, p => p.y);
            polygon = Clip(polygon, p => 1f - p.y);

            float area = 0f;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2 a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                area += a.x * b.y - b.x * a.y;
            }
            return Mathf.Abs(area) * 0.5f;
        }

        private static List<Vector2> ConvexHull(Vector2[] points)
        {
            Vector2[] sorted = points.OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
            var hull = new List<Vector2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Vector2 p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0f)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                Array.Reverse(sorted);
            }
            return hull;
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        /// <summary>
        /// Keeps the part of the polygon where the distance is not negative.
        /// </summary>
        private static List<Vector2> Clip(List<Vector2> polygon, Func<Vector2, float> distance)
        {
            var clipped = new List<Vector2>();
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2 a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                float da = distance(a), db = distance(b);
                if (da >= 0f)
                {
                    clipped.Add(a);
                }
                if (da >= 0f != db >= 0f)
                {
                    clipped.Add(a + (b - a) * (da / (da - db)));
                }
            }
            return clipped;
        }
        #endregion
    }
}
