// Stand-in for the engine (UnityEngine), headless: Physics (raycasts against box colliders, the fixed-step simulation
// of rigidbodies and the OnCollisionEnter / OnCollisionStay messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		private const int AllLayers = -1;

		private static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);

		private static Vector3 s_Gravity = s_DefaultGravity;

		/// <summary>The collider pairs that touched at the end of the last step.</summary>
		private static HashSet<ColliderPair> s_Touching = new HashSet<ColliderPair>();

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, maxDistance, AllLayers, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			return Hits(origin, direction, maxDistance, layerMask).ToArray();
		}

		/// <summary>The nearest hit of the ray on a live collider in the mask, within maxDistance.</summary>
		private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (RaycastHit hit in Hits(origin, direction, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		private static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f)
			{
				return hits;
			}
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Vector3 center;
				Quaternion rotation;
				Vector3 half;
				c.GetWorldBox(out center, out rotation, out half);
				Quaternion inverse = Quaternion.Inverse(rotation);
				float distance;
				Vector3 localNormal;
				if (RayBox(inverse * (origin - center), inverse * dir, half, out distance, out localNormal) && distance <= maxDistance)
				{
					hits.Add(new RaycastHit(origin + dir * distance, rotation * localNormal, distance, c));
				}
			}
			return hits;
		}

		/// <summary>
		/// Slab test of a ray against a box centred at the origin. Only a ray that enters the box from outside hits it
		/// (as in the engine, a ray starting inside a box does not hit that box).
		/// </summary>
		private static bool RayBox(Vector3 o, Vector3 d, Vector3 half, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -half[i] || o[i] > half[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i];
				float t2 = (half[i] - o[i]) / d[i];
				float n = -1f;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					n = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axis = i;
					sign = n;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					return false;
				}
			}
			if (axis < 0 || tMin < 0f)
			{
				return false;
			}
			distance = tMin;
			normal[axis] = sign;
			return true;
		}

		private static List<Collider> LiveColliders()
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.Live)
				{
					result.Add(c);
				}
			}
			return result;
		}

		// ---- simulation ----

		/// <summary>
		/// One fixed step: moves every live non-kinematic body, then reports the touches of colliders. Each body's new
		/// world pose comes from its own pose before the step; poses are written parents first, so a body under another
		/// body is not carried along by it.
		/// </summary>
		internal static void Simulate(float step)
		{
			List<KeyValuePair<int, Rigidbody>> moved = new List<KeyValuePair<int, Rigidbody>>();
			List<Vector3> positions = new List<Vector3>();
			List<Quaternion> rotations = new List<Quaternion>();
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				Vector3 position;
				Quaternion rotation;
				if (body.Step(step, s_Gravity, out position, out rotation))
				{
					moved.Add(new KeyValuePair<int, Rigidbody>(positions.Count, body));
					positions.Add(position);
					rotations.Add(rotation);
				}
			}
			moved.Sort((p, q) => Depth(p.Value.transform).CompareTo(Depth(q.Value.transform)));
			foreach (KeyValuePair<int, Rigidbody> entry in moved)
			{
				Transform t = entry.Value.transform;
				t.position = positions[entry.Key];
				t.rotation = rotations[entry.Key];
			}
			DetectCollisions();
		}

		private static int Depth(Transform t)
		{
			int depth = 0;
			for (Transform p = t.parent; p != null; p = p.parent)
			{
				depth++;
			}
			return depth;
		}

		internal static void ResetState()
		{
			s_Gravity = s_DefaultGravity;
			s_Touching = new HashSet<ColliderPair>();
		}

		private struct Box
		{
			public Vector3 Center;
			public Vector3 Half;
			public Vector3[] Axes;
			public Bounds Bounds;
		}

		private static Box WorldBox(Collider c)
		{
			Box box;
			Quaternion rotation;
			c.GetWorldBox(out box.Center, out rotation, out box.Half);
			box.Axes = new Vector3[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
			box.Bounds = c.bounds;
			return box;
		}

		/// <summary>
		/// Touching pairs with a Rigidbody on at least one side (and not the same one on both) get OnCollisionEnter on the
		/// first step they touch and OnCollisionStay on each later step; triggers take no part.
		/// </summary>
		private static void DetectCollisions()
		{
			List<Collider> colliders = LiveColliders();
			colliders.RemoveAll(c => c.isTrigger);
			Box[] boxes = new Box[colliders.Count];
			Rigidbody[] bodies = new Rigidbody[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				boxes[i] = WorldBox(colliders[i]);
				bodies[i] = colliders[i].attachedRigidbody;
			}
			List<int[]> touching = new List<int[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if (bodies[i] == null && bodies[j] == null)
					{
						continue;
					}
					if (bodies[i] != null && bodies[i] == bodies[j])
					{
						continue;
					}
					if (boxes[i].Bounds.Intersects(boxes[j].Bounds) && Overlap(boxes[i], boxes[j]))
					{
						touching.Add(new int[] { i, j });
					}
				}
			}
			HashSet<ColliderPair> before = s_Touching;
			s_Touching = new HashSet<ColliderPair>();
			foreach (int[] pair in touching)
			{
				Collider a = colliders[pair[0]];
				Collider b = colliders[pair[1]];
				ColliderPair key = new ColliderPair(a, b);
				s_Touching.Add(key);
				string message = before.Contains(key) ? "OnCollisionStay" : "OnCollisionEnter";
				Deliver(message, a, b);
				Deliver(message, b, a);
			}
		}

		/// <summary>Sends the message to self's object, and to its Rigidbody's object when that is another one.</summary>
		private static void Deliver(string message, Collider self, Collider other)
		{
			if (!self || !other)
			{
				return;
			}
			Collision collision = new Collision(other);
			GameObject target = self.gameObject;
			target.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != target)
			{
				body.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Separating-axis test of two oriented boxes; touching counts as overlapping.</summary>
		private static bool Overlap(Box a, Box b)
		{
			Vector3 between = b.Center - a.Center;
			List<Vector3> axes = new List<Vector3>(15);
			axes.AddRange(a.Axes);
			axes.AddRange(b.Axes);
			foreach (Vector3 u in a.Axes)
			{
				foreach (Vector3 v in b.Axes)
				{
					Vector3 cross = Vector3.Cross(u, v);
					if (cross.sqrMagnitude > 1e-8f)
					{
						axes.Add(cross.normalized);
					}
				}
			}
			foreach (Vector3 axis in axes)
			{
				float distance = Math.Abs(Vector3.Dot(between, axis));
				if (distance > Radius(a, axis) + Radius(b, axis) + 1e-5f)
				{
					return false;
				}
			}
			return true;
		}

		private static float Radius(Box box, Vector3 axis)
		{
			return box.Half.x * Math.Abs(Vector3.Dot(box.Axes[0], axis))
				+ box.Half.y * Math.Abs(Vector3.Dot(box.Axes[1], axis))
				+ box.Half.z * Math.Abs(Vector3.Dot(box.Axes[2], axis));
		}

		/// <summary>An unordered pair of colliders, compared by identity.</summary>
		private struct ColliderPair : IEquatable<ColliderPair>
		{
			private readonly Collider m_A;

			private readonly Collider m_B;

			public ColliderPair(Collider a, Collider b)
			{
				m_A = a;
				m_B = b;
			}

			public bool Equals(ColliderPair other)
			{
				return (ReferenceEquals(m_A, other.m_A) && ReferenceEquals(m_B, other.m_B))
					|| (ReferenceEquals(m_A, other.m_B) && ReferenceEquals(m_B, other.m_A));
			}

			public override bool Equals(object obj)
			{
				return obj is ColliderPair && Equals((ColliderPair)obj);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(m_A) ^ RuntimeHelpers.GetHashCode(m_B);
			}
		}
	}
}
