// Stand-in for the Unity engine's services and assets (UnityEngine, UnityEngine.Rendering,
// UnityEngine.Networking): log, time, resources, asset bundles and blank art. Rendering,
// animation and networking are not rebuilt: a local single-player host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => StandIn.Game.Write(message.ToString());
        public static void LogError(object message) => StandIn.Game.Write("ERROR " + message);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get; internal set; }
    }

    public static class Resources
    {
        // "@prefix:path" goes to the provider registered for the prefix; any other path is the game's own.
        public static T Load<T>(string path) where T : Object
        {
            if (path.StartsWith("@"))
            {
                string prefix = path.Substring(0, path.IndexOf(':'));
                return (T)R2API.ResourcesAPI.providers.First(p => p.ModPrefix == prefix).Load(path, typeof(T));
            }
            return (T)GamePrefabs.Load(path);
        }
    }

    // The project's placeholder bundle is plain text: one asset a line, its name, its type and, for a
    // GameObject, its components (a ChildLocator with its children after a colon).
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                string[] words = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length >= 2) bundle.assets[words[0]] = MakeAsset(words);
            }
            return bundle;
        }

        private static Object MakeAsset(string[] words)
        {
            string name = words[0];
            switch (words[1])
            {
                case "Sprite": return new Sprite { name = name, texture = new Texture { name = name } };
                case "Texture": return new Texture { name = name };
                case "Mesh": return new Mesh { name = name };
                case "Material": return new Material { name = name };
            }
            var go = new GameObject(name) { prefab = true };
            foreach (string word in words.Skip(2))
            {
                string[] parts = word.Split(':');
                Type type = typeof(Object).Assembly.GetTypes().First(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
                if (go.AddComponent(type) is ChildLocator locator)
                {
                    locator.transformPairs = parts[1].Split(',').Select(child =>
                    {
                        var c = new GameObject(child);
                        c.transform.parent = go.transform;
                        return new ChildLocator.NameTransformPair { name = child, transform = c.transform };
                    }).ToArray();
                }
            }
            return go;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? (T)asset : null;
    }

    public class Texture : Object { }
    public class Mesh : Object { }
    public class PhysicMaterial : Object { }

    public class Sprite : Object
    {
        public Texture texture;
    }

    public class Material : Object
    {
        // Shader properties are presentation: nothing is drawn here.
        public void SetColor(string propertyName, Color color) { }
    }

    public class Animator : Behaviour { }

    public class Renderer : Component
    {
        private Material instance;
        // Asking for the material gives this renderer's own instance.
        public Material material
        {
            // The instance is a new blank Material named after the renderer, whereas Unity's
            // renderer.material copies the renderer's shared material and keeps that material's
            // name with " (Instance)" added.
            get => instance ? instance : (instance = new Material { name = name + " (Instance)" });
            set => instance = value;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous }
    public enum RigidbodyConstraints { None }

    public class Rigidbody : Component
    {
        /// <summary>
        /// angularDrag starts at 0 here, where a Unity Rigidbody starts at 0.05; the other defaults
        /// match Unity's.
        /// </summary>
        public float mass = 1f, drag, angularDrag;
        public bool useGravity = true, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Component
    {
        public bool localPlayerAuthority;
    }

    public static class NetworkServer
    {
        /// <summary>
        /// active is fixed at true and Spawn does nothing here, whereas UNet reports whether a
        /// server is running and Spawn creates the object on the clients.
        /// </summary>
        public static bool active => true;
        public static void Spawn(GameObject obj) { }
    }

    // Gives back, in order, what was written.
    public class NetworkWriter
    {
        internal readonly List<object> items = new List<object>();
        public void Write(GameObject value) => items.Add(value);
        public void Write(byte value) => items.Add(value);
    }

    public class NetworkReader
    {
        private readonly Queue<object> items;
        public NetworkReader(NetworkWriter writer) { items = new Queue<object>(writer.items); }
        public GameObject ReadGameObject() => (GameObject)items.Dequeue();
        public byte ReadByte() => (byte)items.Dequeue();
    }
}
