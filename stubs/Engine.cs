// Plain stand-in for the Unity engine's player loop: the host side that runs frames of 0.02 s,
// one physics step of circles each, messages by name, Invoke, Destroy and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static double time;
        static List<(MonoBehaviour behaviour, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<(GameObject obj, double due)> destroys = new List<(GameObject, double)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // Forgets every object, timer and contact, for a new run.
        public static void Reset()
        {
            GameObject.all.Clear();
            invokes.Clear();
            destroys.Clear();
            contacts.Clear();
            SceneManager.builders.Clear();
            SceneManager.requested = null;
            SceneManager.loadedScene = null;
            Time.timeScale = 1;
            Time.frameCount = 0;
            time = 0;
            Rewired.ReInput.Reset();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            time += Time.deltaTime;
            // Awake and Start reach a new behaviour only in the first frame its object is active,
            // before that frame's FixedUpdate. Unity calls Awake at once when the component is
            // added to an active object.
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken))
            {
                if (b.gameObject.active) { b.awoken = true; Send(b, "Awake"); }
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                if (b.gameObject.active) { b.started = true; Send(b, "Start"); }
            }
            if (Time.timeScale != 0)
            {
                SendAll("FixedUpdate");
                Step();
            }
            SendAll("Update");
            SendAll("LateUpdate");

            foreach (var due in invokes.Where(i => i.due <= time + 1e-6).ToList())
            {
                invokes.Remove(due);
                Send(due.behaviour, due.method);
            }
            foreach (var due in destroys.Where(d => d.due <= time + 1e-6).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.obj);
            }

            string scene = SceneManager.requested;
            if (scene != null)
            {
                SceneManager.requested = null;
                foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToList())
                {
                    DestroyNow(g);
                }
                SceneManager.loadedScene = scene;
                SceneManager.builders[scene]();
            }
        }

        // Calls a method by name, private or public, as SendMessage does; a destroyed behaviour
        // gets nothing.
        internal static void Send(MonoBehaviour b, string method, object value = null)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && !b.gameObject.destroyed)
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal static void Invoke(MonoBehaviour b, string method, float delay)
        {
            invokes.Add((b, method, time + delay));
        }

        internal static void Destroy(GameObject obj, float delay)
        {
            destroys.Add((obj, time + delay));
        }

        static void DestroyNow(GameObject obj)
        {
            foreach (Transform child in obj.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            foreach (MonoBehaviour b in obj.GetComponents<MonoBehaviour>().Where(b => b.awoken))
            {
                Send(b, "OnDestroy");
            }
            obj.destroyed = true;
            obj.transform.parent = null;
            GameObject.all.Remove(obj);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return GameObject.all.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
        }

        static void SendAll(string method)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.gameObject.active) Send(b, method);
            }
        }

        internal static IEnumerable<CircleCollider2D> Colliders()
        {
            return GameObject.all.Where(g => g.active).SelectMany(g => g.GetComponents<CircleCollider2D>());
        }

        internal static Vector2 Center(CircleCollider2D c)
        {
            return (Vector2)c.transform.position + c.offset;
        }

        // The simulated body a collider moves with: on its object or the nearest parent.
        static Rigidbody2D Body(Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated) return body;
            }
            return null;
        }

        // Moves the bodies, then sends the contact messages of pairs that start or stop to overlap.
        // Colliders of one body do not meet, and nor do two without a body.
        static void Step()
        {
            // Bodies get no gravity or drag, and solid contacts never stop them or push them
            // apart, unlike Unity's physics. Collisions send only enter messages, with no
            // OnCollisionStay2D or OnCollisionExit2D.
            foreach (Rigidbody2D body in GameObject.all.Where(g => g.active).SelectMany(g => g.GetComponents<Rigidbody2D>()))
            {
                if (body.simulated && !body.isKinematic)
                {
                    body.velocity += body.force / body.mass * Time.fixedDeltaTime;
                    body.position += body.velocity * Time.fixedDeltaTime;
                }
                body.force = new Vector2(0, 0);
            }

            CircleCollider2D[] colliders = Colliders().ToArray();
            Rigidbody2D[] bodies = colliders.Select(Body).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (bodies[i] == bodies[j] || (Center(a) - Center(b)).magnitude >= a.radius + b.radius) continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Vector2 relative = Velocity(bodies[i]) - Velocity(bodies[j]);
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = relative });
                        b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = relative * -1 });
                    }
                }
            }
            foreach (var (a, b) in contacts.Where(pair => !touching.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger)))
            {
                a.gameObject.SendMessage("OnTriggerExit2D", b);
                b.gameObject.SendMessage("OnTriggerExit2D", a);
            }
            contacts = touching;
        }

        static Vector2 Velocity(Rigidbody2D body)
        {
            return body == null ? new Vector2(0, 0) : body.velocity;
        }
    }
}
