using System.Linq;
using Evmera.Communication.Models;
using Evmera.Native;
using UnityEngine;
using Xunit;

namespace Evmera.Tests
{
    public class AdTests : HostTest
    {
        [Fact]
        public void Delivery_OneRequestCarriesTheImmediateUnits_AnotherUnitAsksWhenFirstVisible()
        {
            var server = StartServer(IMAGE_ONLY_CATALOG);
            var first = CreateUnit("First", -1.5f);
            var second = CreateUnit("Second", 0f);
            var later = CreateUnit("Later", 1.5f, "\"immediateActivation\":false");
            later.transform.position = new Vector3(0f, 0f, -4f);

            LoadScene();
            Assert.True(StepUntil(() => Events.Contains("activated First") && Events.Contains("activated Second")));
            var request = Received(server).Single(r => r.StartsWith("ads "));
            Assert.Contains($"\"adUnitId\":{first.Id},\"ratio\":\"Landscape\",\"size\":\"M\"", request);
            Assert.Contains($"\"adUnitId\":{second.Id}", request);
            Assert.DoesNotContain($"\"adUnitId\":{later.Id}", request);

            later.transform.position = new Vector3(1.5f, 0f, 4f);
            Assert.True(StepUntil(() => Events.Contains("activated Later")));
            Assert.Equal(2, Count(server, "ads"));
        }

        [Fact]
        public void EmptyAdOrMissingOrRefusedImage_FailsActivation_WithoutASessionError()
        {
            using (var imageHost = new ScriptedServer(FreePort()) { Status = endpoint => 400 })
            {
                var server = StartServer("{\"ads\":[{\"stages\":[]},{\"adId\":\"lost\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/missing.png\"}]}," +
                    $"{{\"adId\":\"refused\",\"stages\":[{{\"name\":\"Image\",\"url\":\"http://127.0.0.1:{imageHost.Port}/refused.png\"}}]}}]}}");
                CreateUnit("Empty", -1f);
                CreateUnit("Lost", 1f);
                CreateUnit("Refused", 3f);
                LoadScene();
                Assert.True(StepUntil(() => Events.Contains("failed Empty") && Events.Contains("failed Lost") && Events.Contains("failed Refused")));
                Assert.DoesNotContain(Events, e => e.StartsWith("activated"));
                Assert.Equal(1, Count(server, "login"));
            }
        }

        [Fact]
        public void ImageAd_IsDrawnWithTheAdShaderTextureAndWatermark_AndReportedRendered()
        {
            var server = StartServer(IMAGE_ONLY_CATALOG);
            var unit = CreateUnit("Billboard", 0f);
            unit.MeshRenderer.material.SetFloat("_Glossiness", 0.3f);
            unit.MeshRenderer.enabled = false;
            LoadScene();
            Assert.True(StepUntil(() => Events.Contains("activated Billboard")));

            var material = unit.MeshRenderer.material;
            Assert.Equal("Shaders/AdShader", material.shader.name);
            Assert.Equal(0.3f, material.GetFloat("_Glossiness"));
            Assert.Equal(640, material.mainTexture.width);
            var watermark = material.GetTexture("_WatermarkTex");
            Assert.Equal(2 * 4 + "Ad by Evmera".Length * 8, watermark.width);
            Assert.Equal(0.1f, material.GetVector("_WatermarkUvSize").y);
            Assert.Equal(watermark.width / (640f * (watermark.height / 360f / 0.1f)), material.GetVector("_WatermarkUvSize").x, 5);
            Assert.True(unit.MeshRenderer.enabled);
            Assert.True(StepUntil(() => Received(server).Contains("rendered {\"adId\":\"image\",\"accessToken\":" + $"\"{Session.AccessToken}\"}}")));
        }

        [Fact]
        public void Click_EndsStageZeroAndPreparesTheNextStage_OnlyThen()
        {
            var javaCalls = new System.Collections.Generic.List<object[]>();
            object textureId = null;
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.Host = (className, method, args) =>
            {
                if (className == "com.evmera.webview.WebViewTexture" && method == "<init>") textureId = args[2];
                javaCalls.Add(new object[] { method }.Concat(args).ToArray());
                return null;
            };
            var server = StartServer("{\"ads\":[" +
                "{\"adId\":\"video\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/billboard.png\"},{\"name\":\"Video\",\"url\":\"https://v.invalid/a.mp4\"}]}," +
                "{\"adId\":\"page\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/poster.png\"},{\"name\":\"WebPage\",\"url\":\"https://p.invalid/\"}]}," +
                "{\"adId\":\"app\",\"stages\":[{\"name\":\"Image\",\"url\":\"images/poster.png\"},{\"name\":\"Application\",\"url\":\"https://a.invalid/\"}]}," +
                "{\"adId\":\"html\",\"stages\":[{\"name\":\"Html\",\"url\":\"https://h.invalid/\"},{\"name\":\"Video\",\"url\":\"https://v.invalid/h.mp4\"}]}]}");
            var video = CreateUnit("Video", -1.5f);
            var page = CreateUnit("Page", 0f);
            var app = CreateUnit("App", 1.5f);
            var html = CreateUnit("Html", 3f);
            LoadScene();
            Assert.True(StepUntil(() => textureId != null));
            SendNativeEvent(textureId, 0);
            Assert.True(StepUntil(() => Events.Count(e => e.StartsWith("activated")) == 4));
            Assert.Equal(1f, video.MeshRenderer.material.GetFloat("_PlayButtonIsVisible"));
            Assert.False(WebView.IsOpen);

            Engine.Click(video.gameObject);
            Assert.Equal("web view opened", Events.Last());
            var open = javaCalls.Last(c => (string)c[0] == "OpenUrl");
            Assert.Equal("https://v.invalid/a.mp4", open[2]);
            SendNativeEvent(open[1], 2);
            Assert.Equal(new[] { "web view closed", "video done Video" }, Events.Skip(Events.Count - 2));
            Assert.True(StepUntil(() => Count(server, "impression/video") == 1));

            Engine.Click(page.gameObject);
            open = javaCalls.Last(c => (string)c[0] == "OpenUrl");
            Assert.Equal("https://p.invalid/", open[2]);
            Assert.Contains(javaCalls, c => (string)c[0] == "setPageNavigationEnabled" && (bool)c[1]);
            Assert.Contains(javaCalls, c => (string)c[0] == "setScrollEnabled" && (bool)c[1]);
            Assert.Contains(javaCalls, c => (string)c[0] == "setZoomEnabled" && (bool)c[1]);
            SendNativeEvent(open[1], 1);
            Assert.True(StepUntil(() => Count(server, "impression/webpage") == 1));
            SendNativeEvent(open[1], 3);
            Assert.False(WebView.IsOpen);

            Engine.Click(app.gameObject);
            Assert.Equal("https://a.invalid/", javaCalls.Last(c => (string)c[0] == "OpenUrl")[2]);
            SendNativeEvent(javaCalls.Last(c => (string)c[0] == "OpenUrl")[1], 2);

            Engine.Click(html.gameObject);
            open = javaCalls.Last(c => (string)c[0] == "OpenUrl");
            Assert.Equal("https://v.invalid/h.mp4", open[2]);
            SendNativeEvent(open[1], 2);
            Assert.Equal("video done Html", Events.Last());
            Assert.True(StepUntil(() => Count(server, "impression/video") == 2));
            Assert.Empty(Errors);
        }

        [Fact]
        public void HtmlAd_DrawsTheWebViewTextureOnceThePageIsLoaded_AndIsDestroyedOnce()
        {
            object[] textureInit = null;
            var destroyed = 0;
            Application.platform = RuntimePlatform.Android;
            AndroidJavaObject.Host = (className, method, args) =>
            {
                if (className == "com.evmera.webview.WebViewTexture" && method == "<init>") textureInit = args;
                if (method == "destroy") destroyed++;
                return null;
            };
            var server = StartServer("{\"ads\":[{\"adId\":\"html\",\"stages\":[{\"name\":\"Html\",\"url\":\"https://h.invalid/\"}]},{\"stages\":[]}]}",
                settings => settings["adSessionDuration"] = 2000);
            var unit = CreateUnit("Screen", 0f);
            LoadScene();
            Assert.True(StepUntil(() => textureInit != null));
            Assert.DoesNotContain("activated Screen", Events);

            SendNativeEvent(textureInit[2], 0);
            Assert.Contains("activated Screen", Events);
            Assert.Equal(1024, unit.MeshRenderer.material.mainTexture.width);
            Assert.True(StepUntil(() => Count(server, "rendered") == 1));

            Assert.True(StepUntil(() => Events.Contains("failed Screen")));
            var destroyedOnExpiry = destroyed;
            LoadScene();
            Step(0.5f);
            Assert.Equal(destroyedOnExpiry, destroyed);
        }

        [Fact]
        public void Expiry_DeactivatesTheSession_AndTheUnitGetsAFreshAd()
        {
            var server = StartServer(IMAGE_ONLY_CATALOG, settings => settings["adSessionDuration"] = 2000);
            CreateUnit("Billboard", 0f);
            LoadScene();
            Assert.True(StepUntil(() => Events.Contains("activated Billboard")));
            Assert.True(StepUntil(() => Events.Contains("deactivated Billboard"), 1.5f));
            Assert.True(StepUntil(() => Events.Count(e => e == "activated Billboard") == 2));
            Assert.Equal(2, Count(server, "ads"));
        }

        [Fact]
        public void UnitData_SendsTheConfigurationsEnumsByName_AndTheLocationsMaskAsNames()
        {
            var unit = CreateUnit("Unit", 0f, "\"lighting\":2,\"timePeriod\":3,\"locations\":261");
            var data = new UnitData(unit);
            Assert.Equal(unit.Id, data.adUnitId);
            Assert.Equal("Dark", data.lighting);
            Assert.Equal("Future", data.timePeriod);
            Assert.Equal(new[] { "Forest", "City", "Other" }, data.locations);
        }
    }
}
