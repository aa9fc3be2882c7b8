// Stand-in for the Unity engine's 2D physics: axis-aligned box colliders, bodies that fall and come to
// rest on what they land on, collision and trigger messages and a ray cast. Plain, not Box2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool isKinematic;
		public float angularVelocity;
		internal Vector2 force;

		/// <summary>A force acts over the next physics step.</summary>
		public void AddForce(Vector2 f) { force += f; }

		/// <summary>
		/// Divides by mass and changes angularVelocity at once, and Step never rotates anything;
		/// Unity scales torque by the body's inertia and turns the body.
		/// </summary>
		public void AddTorque(float torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		/// <summary>
		/// Looks only on the same GameObject; Unity also finds a Rigidbody2D on a parent.
		/// </summary>
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		/// <summary>
		/// Min and Max ignore the transform's scale and rotation, which Unity applies to a box
		/// collider.
		/// </summary>
		internal Vector2 Min { get { return (Vector2)transform.position + offset - size * 0.5f; } }
		internal Vector2 Max { get { return (Vector2)transform.position + offset + size * 0.5f; } }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		const float Skin = 0.005f;

		static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> _triggers = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset()
		{
			_contacts.Clear();
			_triggers.Clear();
		}

		static List<BoxCollider2D> Colliders()
		{
			return Object.FindObjectsOfType(typeof(BoxCollider2D)).Cast<BoxCollider2D>().Where(c => c.enabled).ToList();
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b, float skin)
		{
			Vector2 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
			return aMin.x < bMax.x + skin && bMin.x < aMax.x + skin && aMin.y < bMax.y + skin && bMin.y < aMax.y + skin;
		}

		internal static void Step(float dt)
		{
			List<BoxCollider2D> colliders = Colliders();
			var bodies = Object.FindObjectsOfType(typeof(Rigidbody2D)).Cast<Rigidbody2D>().ToList();
			foreach (Rigidbody2D body in bodies)
			{
				if (!body.isKinematic)
					body.velocity += (gravity * body.gravityScale + body.force * (1f / body.mass)) * dt;
				body.force = Vector2.zero;
				Vector2 before = body.transform.position;
				body.transform.position += (Vector3)(body.velocity * dt);
				if (!body.isKinematic)
					foreach (BoxCollider2D own in body.gameObject.GetComponents<BoxCollider2D>().Where(c => !c.isTrigger && c.enabled))
						foreach (BoxCollider2D other in colliders)
							if (other.gameObject != body.gameObject && !other.isTrigger && Overlap(own, other, 0))
								Separate(body, own, other, before.y - body.transform.position.y);
			}

			var contacts = new HashSet<(Collider2D, Collider2D)>();
			var triggers = new HashSet<(Collider2D, Collider2D)>();
			foreach (BoxCollider2D a in colliders)
			{
				bool dynamic = a.attachedRigidbody != null && !a.attachedRigidbody.isKinematic;
				if (!dynamic && !a.isTrigger)
					continue;
				foreach (BoxCollider2D b in colliders)
				{
					if (a == b || a.gameObject == b.gameObject)
						continue;
					// A trigger pair counts here even when neither side has a Rigidbody2D; Unity
					// reports trigger contacts only when one of the two has one.
					if (a.isTrigger || b.isTrigger)
					{
						if (Overlap(a, b, 0))
							triggers.Add(Pair(a, b));
					}
					else if (Overlap(a, b, Skin))
						contacts.Add(Pair(a, b));
				}
			}
			// Only Enter messages are sent; Unity also sends Stay and Exit messages for triggers
			// and collisions.
			foreach (var (a, b) in triggers.Where(p => !_triggers.Contains(p)).ToList())
			{
				Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
				Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
			}
			foreach (var (a, b) in contacts.Where(p => !_contacts.Contains(p)).ToList())
			{
				Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
				Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
			}
			_contacts = contacts;
			_triggers = triggers;
		}

		static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b)
		{
			return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
		}

		/// <summary>Pushes the body out of the other collider: on top of it when it came from above.</summary>
		static void Separate(Rigidbody2D body, BoxCollider2D own, BoxCollider2D other, float fallen)
		{
			Vector2 min = own.Min, max = own.Max, oMin = other.Min, oMax = other.Max;
			float up = oMax.y - min.y, down = max.y - oMin.y, left = max.x - oMin.x, right = oMax.x - min.x;
			Vector3 p = body.transform.position;
			float side = System.Math.Min(left, right);
			if (up <= fallen + Skin || (up <= down && up <= side))
			{
				p.y += up;
				body.velocity.y = System.Math.Max(body.velocity.y, 0);
			}
			else if (down <= side)
			{
				p.y -= down;
				body.velocity.y = System.Math.Min(body.velocity.y, 0);
			}
			else if (left < right)
			{
				p.x -= left;
				body.velocity.x = System.Math.Min(body.velocity.x, 0);
			}
			else
			{
				p.x += right;
				body.velocity.x = System.Math.Max(body.velocity.x, 0);
			}
			body.transform.position = p;
		}

		/// <summary>Nearest collider in the layer mask that the ray meets within distance; triggers too.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var best = new RaycastHit2D();
			float bestDistance = float.MaxValue;
			foreach (BoxCollider2D c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float near = 0, far = distance;
				Vector2 min = c.Min, max = c.Max;
				if (!Slab(origin.x, direction.x, min.x, max.x, ref near, ref far) || !Slab(origin.y, direction.y, min.y, max.y, ref near, ref far))
					continue;
				if (near < bestDistance)
				{
					bestDistance = near;
					best = new RaycastHit2D { collider = c };
				}
			}
			return best;
		}

		static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
		{
			if (direction == 0)
				return origin >= min && origin <= max;
			float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
			near = System.Math.Max(near, System.Math.Min(t1, t2));
			far = System.Math.Min(far, System.Math.Max(t1, t2));
			return near <= far;
		}
	}
}
