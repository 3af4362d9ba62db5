// Stand-in for Unity: the engine's own components and assets. They keep their state; nothing is
// drawn, played or simulated. Animation clips are blank: Play records the clip asked for.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 d = q * new Vector3(position.x - point.x, position.y - point.y, position.z - point.z);
            position = new Vector3(point.x + d.x, point.y + d.y, point.z + d.z);
            rotation = q * rotation;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return new Vector3(position.x + p.x, position.y + p.y, position.z + p.z);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public Rect rect { get { return new Rect(sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }

    /// <summary>A blank placeholder with a name.</summary>
    public class Sprite : Object { }

    /// <summary>A blank placeholder with a name.</summary>
    public class Texture2D : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public class BoxCollider2D : Behaviour { }

    public class Animation : Behaviour
    {
        /// <summary>Every clip asked for, in order; Play() asks for the default clip, "".</summary>
        [NonSerialized] public readonly List<string> played = new List<string>();

        public bool isPlaying { get { return false; } }

        public bool Play()
        {
            return Play("");
        }

        public bool Play(string clip)
        {
            played.Add(clip);
            return true;
        }

        public void Stop() { }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        /// <summary>How often Play was called.</summary>
        public int plays;
        bool playing;

        public bool isPlaying { get { return playing && loop; } }

        public void Play()
        {
            plays++;
            playing = true;
        }

        public void Stop() { playing = false; }
    }

    public class AsyncOperation
    {
        internal readonly string scene;

        internal AsyncOperation(string scene)
        {
            this.scene = scene;
        }

        public float progress { get { return isDone ? 1f : 0.9f; } }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>The host's registry: a scene's name and the code that builds its objects.</summary>
        public static void AddScene(string name, Action build)
        {
            builders[name] = build;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.pendingAsync = new AsyncOperation(sceneName);
        }
    }
}
