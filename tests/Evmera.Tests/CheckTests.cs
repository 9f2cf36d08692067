using System.Collections.Generic;
using System.Linq;
using Evmera.AdUnit;
using Evmera.Checks;
using UnityEngine;
using Xunit;
using Sdk = Evmera.Evmera;

namespace Evmera.Tests
{
    public class CheckTests : HostTest
    {
        [Fact]
        public void Impression_IsReportedOnceForTheSeenUnit_AndLookingAwayAndBackIsABounceBack()
        {
            var server = StartServer("{\"ads\":[" +
                "{\"adId\":\"seen\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/billboard.png\"}]}," +
                "{\"adId\":\"two-materials\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/billboard.png\"}]}," +
                "{\"adId\":\"behind\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/billboard.png\"}]}]}",
                settings => settings["adSessionDuration"] = 60000);
            var seen = CreateUnit("Seen", 0f);
            CreateUnit("TwoMaterials", -1.5f).MeshRenderer.materials = new[] { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
            CreateUnit("Behind", 0f).transform.position = new Vector3(0f, 0f, -4f);
            LoadScene();
            Assert.True(StepUntil(() => Events.Count(e => e.StartsWith("activated")) == 3));

            Assert.True(StepUntil(() => Count(server, "impression") == 1, 2f));
            var impression = Received(server).Single(r => r.StartsWith("impression "));
            Assert.Contains("\"adId\":\"seen\",\"fovCoverage\":", impression);
            Assert.Contains("\"blockingOpacity\":0,\"lightCondition\":5000", impression);

            seen.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Step(0.5f);
            seen.transform.rotation = Quaternion.identity;
            Step(1.5f);
            Assert.Equal(1, Count(server, "impression"));

            LoadScene();
            Assert.True(StepUntil(() => Count(server, "summary") == 1));
            Assert.Contains("\"adId\":\"seen\",", Received(server).Single(r => r.StartsWith("summary ")));
            Assert.Contains("\"bounceBack\":1}", Received(server).Single(r => r.StartsWith("summary ")));
        }

        [Fact]
        public void AUnitDestroyedMidScene_LeavesTheOthersChecked_AndAsksForNoMoreAds()
        {
            var server = StartServer(IMAGE_ONLY_CATALOG);
            var gone = CreateUnit("Gone", -1.5f);
            CreateUnit("Seen", 0f);
            LoadScene();
            Assert.True(StepUntil(() => Events.Count(e => e.StartsWith("activated")) == 2));

            // Both units are in the running round when one goes.
            Step(0.2f);
            UnityEngine.Object.DestroyImmediate(gone.gameObject);
            Assert.True(StepUntil(() => Count(server, "impression") == 1, 2f));
            Assert.True(StepUntil(() => Events.Contains("deactivated Gone") && Events.Count(e => e == "activated Seen") == 2));
            Step(0.5f);
            Assert.Equal(2, Count(server, "ads"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Checks_GoOnWithTheCameraThatTakesOverFromADestroyedMainCamera()
        {
            var server = StartServer(IMAGE_ONLY_CATALOG, settings => settings["adSessionDuration"] = 60000);
            CreateUnit("Seen", 0f);
            var intro = new GameObject("Intro Camera").AddComponent<Camera>();
            intro.depth = 1f;
            intro.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            LoadScene();
            Assert.True(StepUntil(() => Events.Contains("activated Seen")));
            Step(1.5f);
            Assert.Equal(0, Count(server, "impression"));

            UnityEngine.Object.DestroyImmediate(intro.gameObject);
            Assert.True(StepUntil(() => Count(server, "impression") == 1, 2f));
        }

        [Fact]
        public void VisibilityCheck_RendersOnTheMainCamerasPreRender_AndHandsOnEachUnitsFigures()
        {
            StartSdk("{\"ads\":[]}");
            var seen = CreateUnit("Seen", 0f);
            var twoMaterials = CreateUnit("TwoMaterials", -1.5f);
            twoMaterials.MeshRenderer.materials = new[] { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
            var behind = CreateUnit("Behind", 0f);
            behind.transform.position = new Vector3(0f, 0f, -4f);

            seen.MeshRenderer.material.renderQueue = 2000;
            seen.MeshRenderer.sortingOrder = 3;
            // A round left undone, as a restart leaves it.
            new VisibilityCheckStrategy(Sdk.Camera.Get()).Setup(new[] { seen });

            var strategy = new VisibilityCheckStrategy(Sdk.Camera.Get());
            var results = new List<VisibilityCheckResult>();
            strategy.UnitCheckDoneEvent += result => results.Add((VisibilityCheckResult)result);
            strategy.Setup(new[] { seen, twoMaterials, behind });
            Assert.Equal(new[] { twoMaterials.Id, behind.Id }, results.Select(r => r.OwnerId));
            Assert.All(results, r => Assert.Equal(0, r.VisiblePointsCount));

            strategy.Execute();
            Engine.Step(0.01f);
            strategy.Complete();
            var figures = results.Last();
            Assert.Equal(seen.Id, figures.OwnerId);
            Assert.Equal(5, figures.VisiblePointsCount);
            Assert.Equal(2.5f, figures.GrayscaleDifferenceSum);
            Assert.Equal(2000, seen.MeshRenderer.material.renderQueue);
            Assert.Equal(3, seen.MeshRenderer.sortingOrder);

            // No valid unit: no GPU round, each unit handed on as not seen.
            strategy.Setup(new[] { twoMaterials, behind });
            strategy.Execute();
            Engine.Step(0.01f);
            strategy.Complete();
            Assert.Equal(new[] { twoMaterials.Id, behind.Id, seen.Id, twoMaterials.Id, behind.Id }, results.Select(r => r.OwnerId));

            var data = new AdSessionData();
            new VisibilityResultHandlerBehavior().AddResult(data, figures);
            Assert.True(data.VisibilityCheckExecuted);
            Assert.Equal(0.5f, data.LightCondition);
        }

        [Fact]
        public void ValidateVisibilityCheck_NeedsEnoughPoints_LowBlockingAndLightWithinBounds()
        {
            StartSdk();
            var validate = new ValidateVisibilityCheck();
            VisibilityCheckResult Result(int points, float light, int blocking = 0, float opacity = 0f) => new VisibilityCheckResult
            {
                VisiblePointsCount = points,
                GrayscaleDifferenceSum = light * points,
                BlockingOpacityPointsCount = blocking,
                BlockingOpacitySum = opacity * blocking
            };

            Assert.True(validate.Validate(Result(3, 0.5f)));
            Assert.False(validate.Validate(Result(2, 0.5f)));
            Assert.False(validate.Validate(Result(5, 0.1f)));
            Assert.False(validate.Validate(Result(5, 0.9f)));
            Assert.True(validate.Validate(Result(5, 0.5f, 2, 0.5f)));
            Assert.False(validate.Validate(Result(5, 0.5f, 2, 0.6f)));
        }

        [Fact]
        public void ViewportArea_IsTheConvexPolygonsPartInsideTheViewport()
        {
            var corners = new[] { new Vector2(0.5f, 0.5f), new Vector2(1.5f, 1.5f), new Vector2(1f, 1f), new Vector2(1.5f, 0.5f), new Vector2(0.5f, 1.5f) };
            Assert.Equal(0.25f, OverlapProbe.ViewportArea(corners), 5);
            Assert.Equal(0.5f, OverlapProbe.ViewportArea(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) }), 5);
            Assert.Equal(0f, OverlapProbe.ViewportArea(new[] { new Vector2(2f, 2f), new Vector2(3f, 2f), new Vector2(3f, 3f) }), 5);
        }

        [Fact]
        public void IncidenceAngle_IsFullInTheCentre_CosineInTheMiddleBands_AndNoneOutside()
        {
            var probe = new OverlapProbe(MainCamera);
            var unit = CreateUnit("Unit", 0f);
            float FactorAt(float angle)
            {
                unit.transform.position = new Vector3(Mathf.Cos(Mathf.PI / 2 - angle) * 4f, 0f, Mathf.Cos(angle) * 4f);
                unit.transform.rotation = Quaternion.Euler(0f, angle * Mathf.Rad2Deg, 0f);
                return probe.Factor(unit.transform);
            }

            Assert.Equal(1f, FactorAt(0.2f), 4);
            Assert.Equal(Mathf.Cos(0.5f), FactorAt(0.5f), 4);
            Assert.Equal(Mathf.Cos(0.9f * 1.5f), FactorAt(0.9f), 4);
            Assert.Equal(0f, FactorAt(1.2f), 4);

            unit.transform.position = new Vector3(0f, 0f, 4f);
            unit.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Assert.Equal(0f, probe.Factor(unit.transform));
        }

        [Fact]
        public void AdSessionData_RegistersTheViewAfterBothChecksAndTheBestCaseDuration_AndResetCountsABounceBackOnlyWhenViewed()
        {
            StartSdk();
            var data = new AdSessionData { CurrentViewTime = 1f, OverlapCheckExecuted = true };
            Assert.False(data.ViewStateChange);
            data.VisibilityCheckExecuted = true;
            Assert.True(data.ViewStateChange);
            data.CurrentViewTime = 0.875f;
            Assert.False(data.ViewStateChange);

            data.Reset();
            Assert.Equal(0, data.BounceBackCount);
            data.Viewed = true;
            data.Reset();
            Assert.Equal(1, data.BounceBackCount);
            Assert.False(data.Viewed || data.OverlapCheckExecuted || data.VisibilityCheckExecuted);
        }

        class OverlapProbe : VROverlapCheckStrategy
        {
            public OverlapProbe(Camera camera) : base(camera) { }
            public static float ViewportArea(Vector2[] points) => CalculateViewportArea(points);
            public float Factor(Transform transform) => CalculateMultiplyingFactor(transform);
        }
    }
}
