// Stands in for the Unity engine (UnityEngine.Collider, UnityEngine.BoxCollider): no physics runs here, but a ray
// can be tested against a box collider's box.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!gameObject.activeInHierarchy || !Intersect(ray, out distance) || distance > maxDistance)
				return false;
			hitInfo.distance = distance;
			hitInfo.point = ray.GetPoint(distance);
			return true;
		}

		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Seen from the box's own space, where it is upright; distances stay those along the world ray.
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 scale = transform.LossyScale;
			Quaternion toLocal = Quaternion.Inverse(transform.rotation);
			Vector3 origin = toLocal * (ray.origin - transform.position);
			Vector3 direction = toLocal * ray.direction;
			float[] o = { origin.x / scale.x, origin.y / scale.y, origin.z / scale.z };
			float[] d = { direction.x / scale.x, direction.y / scale.y, direction.z / scale.z };
			float[] lo = { center.x - size.x / 2f, center.y - size.y / 2f, center.z - size.z / 2f };
			float[] hi = { center.x + size.x / 2f, center.y + size.y / 2f, center.z + size.z / 2f };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || far < 0f)
				return false;
			distance = Math.Max(near, 0f);
			return true;
		}
	}
}
