// Stand-in for Unity's built-in components and assets that the scripts use: Rigidbody, the
// colliders, Camera, audio, particles, Animator, renderers, Material and Sprite. Nothing is drawn
// or played; each keeps the state it is given, and a sound prints its clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        // The radius of the sphere the collider counts as, times the object's largest scale.
        internal float Reach
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Size * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal abstract float Size { get; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Size
        {
            get { return radius; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override float Size
        {
            get { return Math.Max(size.x, Math.Max(size.y, size.z)) / 2; }
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Engine.Write("plays sound " + clip?.name);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
    }
}
