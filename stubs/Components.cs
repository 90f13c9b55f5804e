// Stand-in for the Unity engine, not the engine: the components, input and services that the game's
// scripts call. No rendering, no sound device and no collision detection: renderers, lights and
// particles only hold their settings, an AudioSource records the clips it is asked to play and counts
// as playing for their length, and the host reports a crash with SendMessage("OnCollisionEnter",
// new Collision { relativeVelocity = ... }).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    // A body of mass 1 with no gravity.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        Vector3 force;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force;
            }
            else
            {
                this.force += force;
            }
        }

        // Pushes away from position, falling to nothing at radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance < explosionRadius && distance > 0f)
            {
                AddForce(away * (explosionForce * (1f - distance / explosionRadius) / distance));
            }
        }

        // After each FixedUpdate: the forces change the velocity over the step, drag slows it and
        // the velocity moves the object.
        internal void Step(float dt)
        {
            velocity = (velocity + force * dt) * Mathf.Clamp(1f - drag * dt, 0f, 1f);
            force = new Vector3();
            transform.position += velocity * dt;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; } = Host.FrameTime;
    }

    public enum KeyCode
    {
        A,
        D,
        R,
        Space
    }

    // Keys and buttons as the host plays them; key presses and button releases last one frame.
    public static class Input
    {
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static readonly bool[] held = new bool[3];
        static readonly bool[] released = new bool[3];

        // In screen pixels, set by the host.
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());
        public static bool GetKeyDown(string name) => keysDown.Contains(name);
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => released[button];

        public static void PressKey(KeyCode key) => keysDown.Add(key.ToString().ToLowerInvariant());

        public static void SetMouseButton(int button, bool down)
        {
            released[button] |= held[button] && !down;
            held[button] = down;
        }

        internal static void ClearEdges()
        {
            keysDown.Clear();
            Array.Clear(released);
        }

        internal static void ClearAll()
        {
            ClearEdges();
            Array.Clear(held);
            mousePosition = new Vector3();
        }
    }

    // Orthographic only: the screen's centre is the camera's position and half the screen's height
    // is orthographicSize.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float pixelWidth = 1920f;
        public float pixelHeight = 1080f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / pixelHeight;
            Vector3 offset = new Vector3((position.x - pixelWidth / 2f) * unit, (position.y - pixelHeight / 2f) * unit, position.z);
            return transform.position + transform.rotation * offset;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    public class TrailRenderer : Component
    {
        public bool emitting = true;
        public float time = 5f;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class MeshRenderer : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission => new EmissionModule(this);

        // A handle whose enabled writes through to its system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public readonly List<(AudioClip clip, float pitch)> played = new List<(AudioClip, float)>();
        float playingUntil;

        public bool isPlaying => Host.time < playingUntil;

        public void PlayOneShot(AudioClip clip)
        {
            played.Add((clip, pitch));
            playingUntil = MathF.Max(playingUntil, Host.time + clip.length);
        }
    }

    public class AudioClip : Object
    {
        // In seconds, set by the host as the imported asset would hold it.
        public float length { get; set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
