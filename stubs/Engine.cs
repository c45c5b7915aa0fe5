// A plain stand-in for the rest of the Unity engine that the scripts call (UnityEngine is not on these
// machines): camera, rendering state, particles, audio, screen, time, resources and editor attributes.
// Nothing is drawn or played; each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        float TanHalfFov { get { return MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        /// <summary>Screen pixels from the bottom-left corner; z is the distance along the view.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = Screen.height / 2f, k = half / (v.z * TanHalfFov);
            return new Vector3(Screen.width / 2f + v.x * k, half + v.y * k, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = Screen.height / 2f, k = position.z * TanHalfFov / half;
            Vector3 v = new Vector3((position.x - Screen.width / 2f) * k, (position.y - half) * k, position.z);
            return transform.position + transform.rotation * v;
        }
    }

    public class Material
    {
        readonly Dictionary<string, Vector4> properties = new Dictionary<string, Vector4>();

        public Material() { }

        public Material(Material source) { properties = new Dictionary<string, Vector4>(source.properties); }

        public void SetFloat(string name, float value) { properties[name] = new Vector4(value, 0, 0, 0); }
        public float GetFloat(string name) { return GetVector(name).x; }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public Vector4 GetVector(string name) { return properties.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }
        public void SetColor(string name, Color value) { properties[name] = new Vector4(value.r, value.g, value.b, value.a); }
    }

    public class Renderer : Behaviour
    {
        Material instance;

        public Material sharedMaterial;

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null)
                    instance = sharedMaterial = new Material(sharedMaterial ?? new Material());
                return instance;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; }
        public GradientAlphaKey[] alphaKeys { get; private set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class ParticleSystem : Component
    {
        Gradient lifetimeColor;

        public bool isPlaying { get; private set; }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;

            public Gradient color
            {
                get { return system.lifetimeColor; }
                set { system.lifetimeColor = value; }
            }
        }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }

        public void Play(bool withChildren) { SetPlaying(true, withChildren); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { SetPlaying(false, withChildren); }

        void SetPlaying(bool playing, bool withChildren)
        {
            foreach (ParticleSystem p in withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this })
                p.isPlaying = playing;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        /// <summary>
        /// Sizes change at once here; in Unity a resolution change takes effect only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host side: puts an asset at a path, as a file under Assets/Resources would be.</summary>
        public static void Put(string path, GameObject asset)
        {
            asset.MarkAsset();
            assets[path] = asset;
        }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }

        /// <summary>
        /// Does nothing and returns nothing here, whereas Unity's unloads unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.Rendering
{
    public static class OnDemandRendering
    {
        /// <summary>
        /// Only stored here; in Unity a value of n renders every n-th frame while scripts still
        /// update each frame.
        /// </summary>
        public static int renderFrameInterval = 1;
    }
}
