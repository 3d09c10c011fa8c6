// UnityEngine stand-in: a plain replacement for the Unity engine, which these machines lack.
// Only the members the scripts, iTween and the example host call. No rendering, no collision detection.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static List<GameObject> world = new List<GameObject>();
		private bool destroyed;

		// Starts a fresh world: no objects, time and input at rest, Earth's gravity, the same random numbers
		public static void NewWorld()
		{
			world.Clear();
			Time.time = Time.fixedTime = Time.deltaTime = 0.0f;
			Input.mousePosition = Vector3.zero;
			Input.buttonReleased = false;
			Physics.gravity = Vector3.down * 9.81f;
			Random.generator = new System.Random(1);
		}

		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject is accepted and its children are not copied, while Unity clones
			// any Object and a whole hierarchy; components are shallow copies, so any list or
			// dictionary a field holds is shared with the original.
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject();
			clone.tag = source.tag;
			foreach(Component c in source.components)
			{
				if(!(c is Transform))
				{
					Component copy = (Component)c.MemberwiseClone();
					copy.gameObject = clone;
					clone.components.Add(copy);
				}
			}
			clone.transform.localScale = source.transform.localScale;
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static void Destroy(Object obj)
		{
			// Removal happens at once, and anything but a component fails the cast; Unity also
			// takes GameObjects and delays destruction until after the current update loop.
			Component c = (Component)obj; //Only tweens are destroyed here
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach(GameObject go in world)
			{
				foreach(Component c in go.components)
				{
					if(c is T)
					{
						found.Add((T)c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject()
		{
			transform = AddComponent<Transform>();
			world.Add(this);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in components)
			{
				if(c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		// Calls the named method on every component that has one, as the engine does
		public void SendMessage(string methodName)
		{
			// A message no component answers is silently dropped, whereas Unity by default logs an
			// error when there is no receiver.
			foreach(Component c in components.ToArray())
			{
				MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null)
				{
					method.Invoke(c, null);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private Vector3 localPosition; //Offset from the parent, or the world position without one
		public Quaternion rotation;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// Children take only their parent's position; the parent's rotation and scale are
			// ignored, unlike Unity, where they turn and scale the child's offset.
			get { return parentTransform ? parentTransform.position + localPosition : localPosition; }
			set { localPosition = parentTransform ? value - parentTransform.position : value; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 pos = position;
				parentTransform = value;
				position = pos;
			}
		}

		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			float toDegrees = 180.0f / System.MathF.PI;
			rotation = Quaternion.Euler(-System.MathF.Atan2(d.y, System.MathF.Sqrt(d.x*d.x + d.z*d.z))*toDegrees, System.MathF.Atan2(d.x, d.z)*toDegrees, 0.0f);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0.0f, 0.0f, 0.0f); } }
		public static Vector3 one { get { return new Vector3(1.0f, 1.0f, 1.0f); } }
		public static Vector3 down { get { return new Vector3(0.0f, -1.0f, 0.0f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x*d, a.y*d, a.z*d);
		}

		public float magnitude { get { return System.MathF.Sqrt(x*x + y*y + z*z); } }
		public Vector3 normalized { get { return Normalize(this); } }

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float length = value.magnitude;
			return length > 0.00001f ? value * (1.0f / length) : zero;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Mathf.Clamp01(t);
		}

		// A critically damped spring towards the target, run for Time.deltaTime
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			// Unity's version also caps the speed and stops the result from passing the target;
			// this one does neither.
			float omega = 2.0f / smoothTime;
			float t = Time.deltaTime;
			float decay = System.MathF.Exp(-omega*t);
			Vector3 offset = current - target;
			Vector3 k = currentVelocity + offset*omega;
			currentVelocity = (currentVelocity - k*(omega*t))*decay;
			return target + (offset + k*t)*decay;
		}
	}

	// Kept as Euler angles in degrees, each within 0..360
	public struct Quaternion
	{
		private Vector3 angles;

		public Vector3 eulerAngles { get { return angles; } }

		public static Quaternion Euler(float x, float y, float z)
		{
			Quaternion q;
			q.angles = new Vector3(Wrap(x), Wrap(y), Wrap(z));
			return q;
		}

		// Turns all three angles the short way, together by at most maxDegreesDelta
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			// Unity turns along the single shortest arc between rotations; here each Euler angle
			// is stepped separately, which can take another path for combined turns.
			Vector3 a = from.angles, b = to.angles;
			Vector3 turn = new Vector3(Delta(a.x, b.x), Delta(a.y, b.y), Delta(a.z, b.z));
			if(turn.magnitude <= maxDegreesDelta)
			{
				return to;
			}
			a = a + turn*(maxDegreesDelta/turn.magnitude);
			return Euler(a.x, a.y, a.z);
		}

		internal static float Delta(float from, float to)
		{
			return Wrap(to - from + 180.0f) - 180.0f;
		}

		private static float Wrap(float angle)
		{
			angle %= 360.0f;
			return angle < 0.0f ? angle + 360.0f : angle;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1.0f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color green { get { return new Color(0.0f, 1.0f, 0.0f); } }
	}

	public class Material
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			return floats.GetValueOrDefault(propertyName);
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return colors.GetValueOrDefault(propertyName);
		}
	}

	public static class Mathf
	{
		public const float NegativeInfinity = float.NegativeInfinity;

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a)*Clamp01(t);
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0.0f, 1.0f);
		}

		public static float Abs(float f)
		{
			return System.MathF.Abs(f);
		}

		public static float Sin(float f)
		{
			return System.MathF.Sin(f);
		}

		public static float Floor(float f)
		{
			return System.MathF.Floor(f);
		}

		public static float Pow(float f, float p)
		{
			return System.MathF.Pow(f, p);
		}
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(1);

		/// <summary>
		/// Unity's Random.value can return 1.0; NextDouble never does.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = value*2.0f - 1.0f;
				float angle = value*2.0f*System.MathF.PI;
				float r = System.MathF.Sqrt(1.0f - z*z);
				return new Vector3(r*System.MathF.Cos(angle), r*System.MathF.Sin(angle), z);
			}
		}
	}

	// The host moves the pointer and releases the button
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool buttonReleased;

		public static bool GetButtonUp(string buttonName)
		{
			// The button name is ignored: every name reports the host's single release flag, while
			// Unity answers per named input button.
			return buttonReleased;
		}
	}

	// The host keeps the clock
	public static class Time
	{
		public static float time, fixedTime, deltaTime;
	}

	public class Camera : Component
	{
		public float fov = 60.0f;

		public static Camera main
		{
			get
			{
				foreach(GameObject go in Object.world)
				{
					if(go.tag == "MainCamera")
					{
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}

		// An 800x600 screen seen in perspective from the camera's position, looking along +z
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = position.z*System.MathF.Tan(fov*0.5f*System.MathF.PI/180.0f);
			float halfWidth = halfHeight*800.0f/600.0f;
			return transform.position + new Vector3((position.x/400.0f - 1.0f)*halfWidth, (position.y/300.0f - 1.0f)*halfHeight, position.z);
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		public float drag;
		public Vector3 velocity;
		internal Vector3 force;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 f)
		{
			force = force + f;
		}

		// Spin is not simulated
		public void AddTorque(Vector3 torque)
		{
		}

		public void MovePosition(Vector3 target)
		{
			// Unity applies MovePosition during the next physics step; here the body jumps at once
			// and gets the velocity that covers the move in one deltaTime.
			velocity = (target - position)*(1.0f/Time.deltaTime);
			position = target;
		}
	}

	public class ConstantForce : Component
	{
		public Vector3 force;
	}

	public static class Physics
	{
		public static Vector3 gravity;

		// Moves each non-kinematic body by gravity, its forces and drag; every body has mass 1
		public static void Simulate(float step)
		{
			foreach(Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				if(!body.isKinematic)
				{
					Vector3 acceleration = body.force;
					if(body.useGravity)
					{
						acceleration = acceleration + gravity;
					}
					ConstantForce constant = body.GetComponent<ConstantForce>();
					if(constant)
					{
						acceleration = acceleration + constant.force;
					}
					body.velocity = (body.velocity + acceleration*step)*Mathf.Clamp01(1.0f - body.drag*step);
					body.position = body.position + body.velocity*step;
				}
				else
				{
					body.velocity = Vector3.zero; //A kinematic body only has the velocity of this step's MovePosition
				}
				body.force = Vector3.zero;
			}
		}
	}

	public class SphereCollider : Component
	{
		public float radius = 0.5f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying = true; //Plays on awake

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Animator : Component
	{
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			return bools.GetValueOrDefault(name);
		}
	}

	// No animation clips are played here
	public class Animation : Component
	{
		public void Play()
		{
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MovieTexture
	{
		public bool loop;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}

	// Editor drawing: nothing to draw here
	public static class Gizmos
	{
		public static Color color;

		public static void DrawRay(Ray r)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
		}
	}
}
