// Stand-in for the Unity engine, which is not rebuilt here: only the types and members that the game's
// scripts call, in Unity's namespaces, behaving as Unity does where the scripts rely on it. Beside them,
// the few members that the example host needs to play the engine's part: MonoBehaviour.RunFrame and
// isBusy (a frame step), Input.releasedKey, Application.platform's setter, Resources.AddPrefab and
// SceneManager.builders (a scene's loading). Time is not simulated: a yielded WaitForSeconds waits one
// frame. PlayerPrefs are kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion {
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Bounds {
        public Vector3 size;
    }

    public class Object {
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject copy = (original as GameObject).Clone(null);
            copy.transform.position = position;
            return copy as T;
        }

        /// <summary>
        /// The components of type T on the active objects of the loaded scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            return GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) {
            this.name = name;
            this.transform = this.AddComponent<Transform>();
            scene.Add(this);
        }

        public bool activeInHierarchy {
            get { return this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component {
            return (T)this.AddComponent(typeof(T));
        }

        private Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value) {
            this.activeSelf = value;
        }

        /// <summary>
        /// Sees active objects only, as Unity does.
        /// </summary>
        public static GameObject Find(string name) {
            return scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal GameObject Clone(Transform parent) {
            var copy = new GameObject(parent == null ? this.name + "(Clone)" : this.name);
            copy.activeSelf = this.activeSelf;
            copy.transform.SetParent(parent);
            foreach (Component component in this.components.Skip(1)) {
                copy.AddComponent(component.GetType());
            }
            foreach (Transform child in this.transform.children) {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }

        internal void Unlist() {
            scene.Remove(this);
            foreach (Transform child in this.transform.children) {
                child.gameObject.Unlist();
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return this.gameObject.transform; } }

        public T GetComponent<T>() {
            return this.gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 position { get; set; }

        public void SetParent(Transform parent) {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public Transform GetChild(int index) {
            return this.children[index];
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        private static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        private bool started;

        private static MonoBehaviour[] Live() {
            return FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
        }

        private object Send(string message) {
            MethodInfo method = this.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(this, null);
        }

        /// <summary>
        /// For the host: true while a scene load is pending, a behaviour has not started or a coroutine runs.
        /// </summary>
        public static bool isBusy {
            get { return SceneManagement.SceneManager.pending != null || coroutines.Count > 0 || Live().Any(b => !b.started); }
        }

        /// <summary>
        /// One frame, for the host: the pending scene load, Start of the behaviours that have not started
        /// (an IEnumerator Start runs as a coroutine), Update, then one step of the coroutines.
        /// </summary>
        public static void RunFrame() {
            string sceneName = SceneManagement.SceneManager.pending;
            if (sceneName != null) {
                SceneManagement.SceneManager.pending = null;
                Console.WriteLine("scene: " + sceneName);
                foreach (MonoBehaviour behaviour in Live()) {
                    behaviour.Send("OnDisable");
                }
                GameObject.scene.Clear();
                coroutines.Clear();
                SceneManagement.SceneManager.builders.GetValueOrDefault(sceneName)?.Invoke();
            }
            List<IEnumerator> running = coroutines.ToList();
            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started)) {
                behaviour.started = true;
                if (behaviour.Send("Start") is IEnumerator routine && routine.MoveNext()) {
                    coroutines.Add(routine);
                }
            }
            foreach (MonoBehaviour behaviour in live) {
                behaviour.Send("Update");
            }
            foreach (IEnumerator routine in running) {
                if (!routine.MoveNext()) {
                    coroutines.Remove(routine);
                }
            }
            Input.releasedKey = KeyCode.None;
        }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public int pixelWidth = 900;
        public int pixelHeight = 900;

        /// <summary>
        /// The camera of the object named "Main Camera".
        /// </summary>
        public static Camera main {
            get { return GameObject.Find("Main Camera")?.GetComponent<Camera>(); }
        }

        /// <summary>
        /// Orthographic: the screen's centre is the camera's position, its height 2 × orthographicSize.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float unit = 2 * this.orthographicSize / this.pixelHeight;
            Vector3 center = this.transform.position;
            return new Vector3(center.x + (position.x - this.pixelWidth / 2f) * unit,
                               center.y + (position.y - this.pixelHeight / 2f) * unit, position.z);
        }
    }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite;
        public Bounds bounds;
    }

    public class Sprite : Object {
    }

    public class TextAsset : Object {
        public string text;
    }

    public static class Resources {
        private static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>
        /// For the host: makes an object built in code a prefab asset, out of the scene.
        /// </summary>
        public static void AddPrefab(string path, GameObject prefab) {
            prefab.Unlist();
            prefabs[path] = prefab;
        }

        /// <summary>
        /// Reads Resources/path.json as a TextAsset and Resources/path.png as a Sprite named by its path;
        /// null when there is no such asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".json")) {
                return new TextAsset { name = path, text = File.ReadAllText(file + ".json") } as T;
            }
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png")) {
                return new Sprite { name = path } as T;
            }
            return prefabs.GetValueOrDefault(path) as T;
        }
    }

    public static class PlayerPrefs {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue) {
            return values.GetValueOrDefault(key, defaultValue) as string;
        }

        public static void SetString(string key, string value) {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue) {
            return (int)values.GetValueOrDefault(key, defaultValue);
        }

        public static void SetInt(string key, int value) {
            values[key] = value;
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }

    public static class Debug {
        /// <summary>
        /// The engine's console: standard error, so that what the host prints stays apart.
        /// </summary>
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input {
        /// <summary>
        /// For the host: the key released in this frame.
        /// </summary>
        public static KeyCode releasedKey;

        public static bool GetKeyUp(KeyCode key) {
            return key == releasedKey;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url) {
            Console.WriteLine("open: " + url);
        }
    }

    public class WaitForSeconds {
        public WaitForSeconds(float seconds) {
        }
    }
}

namespace UnityEngine.Events {

    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent {
        private UnityAction calls;

        public void AddListener(UnityAction call) {
            this.calls += call;
        }
    }

    public class UnityEvent<T0> {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) {
            this.calls += call;
        }

        public void Invoke(T0 arg0) {
            this.calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI {

    public class Image : Behaviour {
        public Sprite sprite;
    }

    public class Text : Behaviour {
        public string text = "";
    }

    public class Toggle : Behaviour {
        public bool isOn;
    }

    public class Button : Behaviour {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Dropdown : Behaviour {
        public readonly List<string> options = new List<string>();
        public Text captionText = new Text();
        public Events.UnityEvent<int> onValueChanged = new Events.UnityEvent<int>();
        private int selected;

        /// <summary>
        /// Setting another option shows it in the caption and fires onValueChanged.
        /// </summary>
        public int value {
            get { return this.selected; }
            set {
                if (value == this.selected) {
                    return;
                }
                this.selected = value;
                this.RefreshShownValue();
                this.onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() {
            this.options.Clear();
            this.selected = 0;
            this.RefreshShownValue();
        }

        public void AddOptions(List<string> options) {
            this.options.AddRange(options);
            this.RefreshShownValue();
        }

        private void RefreshShownValue() {
            this.captionText.text = this.selected < this.options.Count ? this.options[this.selected] : "";
        }
    }
}

namespace UnityEngine.EventSystems {

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData {
        public Vector2 position;
    }
}

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        /// <summary>
        /// For the host: what builds each scene's objects, as the editor's scene file would hold them.
        /// </summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        /// <summary>
        /// The scene is loaded at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) {
            pending = sceneName;
        }
    }
}
