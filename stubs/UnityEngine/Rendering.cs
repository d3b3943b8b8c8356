// Stand-in for the Unity engine's renderers, camera, animator and particle systems, written from the game's
// calls: they keep their values and draw nothing; a particle system that does not loop stops after its time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    public enum ParticleSystemShapeType
    {
        Sphere,
        Box,
        SkinnedMeshRenderer,
        SpriteRenderer
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Here material is a field of its own with no link to sharedMaterial, whereas in Unity
        /// reading material copies the shared material and puts the copy in its place.
        /// </summary>
        public Material material = new Material();
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        public int sortingOrder;
        /// <summary>
        /// bounds is a stored value that stays empty unless something sets it, whereas Unity
        /// computes it from what the renderer draws.
        /// </summary>
        public Bounds bounds;
        readonly Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            GetPropertyBlock(properties, -1);
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            MaterialPropertyBlock kept;
            properties.values.Clear();
            if (blocks.TryGetValue(materialIndex, out kept))
            {
                foreach (KeyValuePair<string, object> entry in kept.values)
                {
                    properties.values[entry.Key] = entry.Value;
                }
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            SetPropertyBlock(properties, -1);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            MaterialPropertyBlock kept = new MaterialPropertyBlock();
            foreach (KeyValuePair<string, object> entry in properties.values)
            {
                kept.values[entry.Key] = entry.Value;
            }
            blocks[materialIndex] = kept;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (float)value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            values[name] = value;
        }

        public Color GetColor(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (Color)value : new Color(0f, 0f, 0f, 0f);
        }
    }

    public class SpriteMask : Renderer
    {
        public int frontSortingOrder;
        public int backSortingOrder;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public bool useWorldSpace = true;
        public Gradient colorGradient = new Gradient();
        public Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public int GetPositions(Vector3[] into)
        {
            int count = Mathf.Min(into.Length, positions.Length);
            System.Array.Copy(positions, into, count);
            return count;
        }

        public void SetPositions(Vector3[] from)
        {
            System.Array.Copy(from, positions, Mathf.Min(from.Length, positions.Length));
        }
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Gradient colorGradient = new Gradient();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Vector3 flip;
        public Vector3 pivot;
    }

    public sealed class ParticleSystem : Component
    {
        internal float emissionRate = 10f;
        internal bool emissionEnabled = true;
        internal bool noiseEnabled = true;
        internal bool collisionEnabled = true;
        internal Vector3 shapeScale = Vector3.one;
        internal ParticleSystemShapeType shapeType;
        internal SpriteRenderer shapeSprite;
        internal SkinnedMeshRenderer shapeMesh;
        internal bool shapeMeshColors = true;
        /// <summary>
        /// particleCount is a plain field that nothing here changes, whereas Unity's read-only
        /// property counts the live particles.
        /// </summary>
        public int particleCount;
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public ParticleSystemStopAction stopAction;
        float stopTime;
        static readonly List<ParticleSystem> playing = new List<ParticleSystem>();

        public struct Particle
        {
            public Vector3 position;
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public float rateOverTime
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value; }
            }
        }

        public struct NoiseModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.noiseEnabled; }
                set { system.noiseEnabled = value; }
            }
        }

        public struct CollisionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.collisionEnabled; }
                set { system.collisionEnabled = value; }
            }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;

            public Vector3 scale
            {
                get { return system.shapeScale; }
                set { system.shapeScale = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return system.shapeType; }
                set { system.shapeType = value; }
            }

            public SpriteRenderer spriteRenderer
            {
                get { return system.shapeSprite; }
                set { system.shapeSprite = value; }
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return system.shapeMesh; }
                set { system.shapeMesh = value; }
            }

            public bool useMeshColors
            {
                get { return system.shapeMeshColors; }
                set { system.shapeMeshColors = value; }
            }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule { system = this }; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        public NoiseModule noise
        {
            get { return new NoiseModule { system = this }; }
        }

        public CollisionModule collision
        {
            get { return new CollisionModule { system = this }; }
        }

        public MainModule main
        {
            get { return new MainModule { system = this }; }
        }

        public int GetParticles(Particle[] particles)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                // Every slot gets the system's position and the full array length is returned,
                // whatever particleCount is; Unity writes only live particles and returns how many
                // it wrote.
                particles[i].position = transform.position;
            }
            return particles.Length;
        }

        public bool isPlaying { get; private set; }

        void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public void Play()
        {
            isPlaying = true;
            stopTime = Time.time + duration + startLifetime;
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        // A system that does not loop stops once its duration and its last particles' lifetime are over; with the
        // Callback stop action its object gets OnParticleSystemStopped.
        internal static void Advance()
        {
            foreach (ParticleSystem system in new List<ParticleSystem>(playing))
            {
                if (!system || !system.isPlaying)
                {
                    playing.Remove(system);
                    continue;
                }
                if (system.loop || Time.time < system.stopTime || !system.gameObject.activeInHierarchy)
                {
                    continue;
                }
                playing.Remove(system);
                system.isPlaying = false;
                // Only the Callback stop action does anything here; with Disable or Destroy, Unity
                // would deactivate or destroy the GameObject, which this stub never does.
                if (system.stopAction == ParticleSystemStopAction.Callback)
                {
                    Engine.SendMessageToObject(system.gameObject, "OnParticleSystemStopped");
                }
            }
        }

        public void Stop()
        {
            // Stop only clears isPlaying, so Advance later drops the system without running its
            // stop action, whereas Unity also runs the stop action after Stop once the last
            // particles die.
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Screen.height;
            Vector3 center = transform.position;
            // The z given is returned unchanged, whereas Unity treats it as a distance in front of
            // the camera and adds the camera's depth; camera rotation is ignored here.
            return new Vector3(center.x + (position.x - Screen.width / 2f) * unitsPerPixel, center.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (orthographicSize * 2f);
            Vector3 center = transform.position;
            return new Vector3((position.x - center.x) * pixelsPerUnit + Screen.width / 2f, (position.y - center.y) * pixelsPerUnit + Screen.height / 2f, position.z - center.z);
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController;

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return overrides.TryGetValue(name, out clip) ? clip : null;
            }
            set { overrides[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            // Only the bare state name matches here; Unity's IsName also accepts the name with its
            // layer in front.
            return state != null && state == name;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        // No clips or transitions are played: an Animator with a controller stays in its controller's default state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            while (controller is AnimatorOverrideController)
            {
                controller = ((AnimatorOverrideController)controller).runtimeAnimatorController;
            }
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.state = controller == null ? null : controller.defaultState;
            return info;
        }
    }
}
