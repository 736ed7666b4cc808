// Stand-in for the Unity engine's assets and the components that play them: Sprite, Texture2D (holds PNG bytes, no
// pixels), AudioClip, AnimationClip, TextAsset, Font, Material, Resources (blank art), Animation,
// AudioSource (a log line per sound), Camera, Canvas, CanvasGroup, RectTransform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public class Texture2D : Texture
    {
        // The smallest valid PNG: one transparent pixel. Screenshots, blank art and the server stand-in's images use it.
        public static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        byte[] png = BlankPng;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        public byte[] EncodeToPNG() { return png; }
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect = new Rect(0, 0, 1, 1);
        public float pixelsPerUnit = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class AudioClip : Object { public float length; }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value)); }
    }

    // A clip holds the values it sets (an object's active flag, a CanvasGroup's alpha); playing it sets their final
    // values at once, and the clip plays for its length.
    public class AnimationClip : Object
    {
        public float length;
        [NonSerialized] readonly List<Tuple<string, Type, string, float>> curves = new List<Tuple<string, Type, string, float>>();

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            Keyframe last = curve.keys[curve.keys.Length - 1];
            curves.Add(Tuple.Create(relativePath, type, propertyName, last.value));
            length = Math.Max(length, last.time);
        }

        internal void Apply(GameObject root)
        {
            foreach (var c in curves)
            {
                Transform t = c.Item1 == "" ? root.transform : root.transform.Find(c.Item1);
                if (t == null) continue;
                if (c.Item2 == typeof(GameObject) && c.Item3 == "m_IsActive") t.gameObject.SetActive(c.Item4 > 0.5f);
                else if (c.Item2 == typeof(CanvasGroup) && c.Item3 == "m_Alpha") t.gameObject.GetComponent<CanvasGroup>().alpha = c.Item4;
            }
        }
    }
    public class Font : Object { }
    public class Material : Object { }

    public class TextAsset : Object
    {
        string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }

    // What the game loads from Resources is art (skin images, rank icons, bot avatars): each comes back as a blank
    // placeholder named by its path.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            Texture2D texture = new Texture2D { name = path };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return texture;
            return type.IsAssignableFrom(typeof(Sprite)) ? Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) : null;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size; }
        public Vector2 anchoredPosition, sizeDelta, offsetMin, offsetMax, anchorMin, anchorMax;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    // Plays a clip for the clip's length: isPlaying is true until that time has passed.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] float playingUntil = -1f;

        public bool isPlaying { get { return Time.time < playingUntil; } }
        public bool Play() { return Play(clip); }
        public bool Play(string name)
        {
            AnimationClip c;
            return Play(clips.TryGetValue(name, out c) ? c : clip != null && clip.name == name ? clip : null);
        }
        bool Play(AnimationClip c)
        {
            playingUntil = Time.time + (c != null ? c.length : 0f);
            if (c != null) c.Apply(gameObject);
            return true;
        }
        public void Stop() { playingUntil = -1f; }
        public void AddClip(AnimationClip clip, string newName) { if (clip != null) clips[newName] = clip; }
        public AnimationClip GetClip(string name) { AnimationClip c; return clips.TryGetValue(name, out c) ? c : null; }
        public bool IsPlaying(string name) { return isPlaying; }
    }

    // Sounds are log lines: nothing is heard.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool mute, loop, playOnAwake;
        [NonSerialized] float playingUntil = -1f;
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public void Play()
        {
            if (clip == null) return;
            playingUntil = Time.time + clip.length;
            Console.WriteLine("[Sound] " + clip.name);
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && !mute) Console.WriteLine("[Sound] " + clip.name);
        }
        public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playingUntil = -1f; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public static Camera main { get { return GameObject.Find("Main Camera")?.GetComponent<Camera>(); } }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class CanvasRenderer : Component { }
}
