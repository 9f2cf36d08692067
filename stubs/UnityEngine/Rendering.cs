// Stand-in for the Unity engine: cameras, renderers, materials, textures and compute, with no pixels drawn.
// A camera projects with the real math; a command buffer records its commands and runs them when its camera renders;
// the compute kernel is the host's to set, or none runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderingPath { Forward }
    public enum StereoTargetEyeMask { None, Both }
    public enum TextureFormat { RGB565, RGBA32 }

    public sealed class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right }

        const float DEFAULT_ASPECT = 16f / 9f;
        static readonly List<Camera> cameras = new List<Camera>();
        readonly List<KeyValuePair<CameraEvent, CommandBuffer>> commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

        public float depth { get; set; }
        public float fieldOfView { get; } = 60f;
        public float aspect { get; set; } = DEFAULT_ASPECT;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public RenderingPath renderingPath { get; set; }
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; }
        public bool stereoEnabled => stereoTargetEye != StereoTargetEyeMask.None && XR.XRSettings.enabled;

        public static Camera[] allCameras => cameras.Where(c => c != null && c.enabled).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public static Camera main => allCameras.FirstOrDefault();

        Camera()
        {
            cameras.Add(this);
        }

        public void ResetAspect() => aspect = DEFAULT_ASPECT;

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) =>
            commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));

        public void Render()
        {
            foreach (var buffer in commandBuffers.OrderBy(b => b.Key)) buffer.Value.Execute();
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        // No eye separation: the stand-in has no head-mounted display.
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToViewportPoint(position);
    }

    public class Renderer : Component
    {
        Material[] sharedMaterials;

        public bool enabled { get; set; } = true;
        public bool isVisible { get; internal set; }
        public int sortingOrder { get; set; }
        public Material[] materials
        {
            get { return sharedMaterials ?? (sharedMaterials = new[] { new Material(Shader.Find("Standard")) }); }
            set { sharedMaterials = value; }
        }
        public Material material
        {
            get { return destroyed ? throw new MissingReferenceException(this) : materials[0]; }
            set { materials[0] = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Bounds bounds
        {
            get
            {
                var min = new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z));
                var max = new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));
                return new Bounds { center = (min + max) * 0.5f, extents = (max - min) * 0.5f };
            }
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        Shader() { }

        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!propertyIds.ContainsKey(name)) propertyIds.Add(name, propertyIds.Count + 1);
            return propertyIds[name];
        }
    }

    public sealed class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader { get; private set; }
        public int renderQueue { get; set; }
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var value) ? (float)value : 0f;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var value) ? (Texture)value : null;
        public void SetVector(string name, Vector2 value) => properties[name] = value;
        public Vector2 GetVector(string name) => properties.TryGetValue(name, out var value) ? (Vector2)value : default(Vector2);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex) =>
            new Texture2D(width, height);

        public void UpdateExternalTexture(IntPtr nativeTex) { }

        // No pixels are kept: the encoded image is empty.
        public byte[] EncodeToPNG() => new byte[0];
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    // Plain metrics: every character advances three fifths of the font size.
    public sealed class Font : Object
    {
        public int lineHeight { get; private set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname, lineHeight = size };

        public void RequestCharactersInTexture(string characters, int size) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = Mathf.RoundToInt(size * 0.6f) };
            return true;
        }
    }

    public sealed class ComputeBuffer
    {
        // Host side: what the buffer holds, for the host's kernel to read and write.
        public Array Data { get; private set; }

        public ComputeBuffer(int count, int stride)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", nameof(count));
        }

        public void SetData(Array data) => Data = (Array)data.Clone();
        public void GetData(Array data) => Array.Copy(Data, data, Math.Min(Data.Length, data.Length));
        // A released buffer holds nothing more.
        public void Release() => Data = null;
    }

    public sealed class ComputeShader : Object
    {
        readonly Dictionary<string, ComputeBuffer> buffers = new Dictionary<string, ComputeBuffer>();

        // Host side: the kernel that stands for the GPU program.
        public Action<ComputeShader> Kernel { get; set; }
        public ComputeBuffer GetBuffer(string name) => buffers[name];

        ComputeShader() { }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => buffers[name] = buffer;
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) => Kernel?.Invoke(this);
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeForwardOpaque, BeforeForwardAlpha, AfterForwardAlpha }
    public enum BuiltinRenderTextureType { None, CameraTarget }

    public struct RenderTargetIdentifier
    {
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => default(RenderTargetIdentifier);
        public static implicit operator RenderTargetIdentifier(int nameID) => default(RenderTargetIdentifier);
    }

    // Nothing is drawn: only a dispatch runs, when the camera renders.
    public sealed class CommandBuffer
    {
        readonly List<Action> commands = new List<Action>();

        internal void Execute() => commands.ForEach(command => command());

        public void SetGlobalFloat(string name, float value) { }
        public void DispatchCompute(ComputeShader computeShader, int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) =>
            commands.Add(() => computeShader.Dispatch(kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ));
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { }
        public void SetComputeTextureParam(ComputeShader computeShader, int kernelIndex, string name, RenderTargetIdentifier rt) { }
    }
}
