/*
 * Turns the paper plane's physics contacts and trigger hits into world events. Each collision
 * first raises beforeHandleCollision, then averages the contact normals and measures how far the
 * flattened heading is from pointing straight into the surface. A glancing hit (at most one per
 * second), or any hit while invulnerableOnce is set, raises playerBounced with a reflected
 * heading. Every other hit raises playerCollide. Trigger entries from the Pickups layer raise
 * playerPickup.
 */
using UnityEngine;

public class AirplaneCollisionComponent : MonoBehaviour
{
	public bool invulnerableOnce;

	float hardCollisionThresholdAngle = 10;
    float nextBumpTimeThreshold = 1;
	float bounceTimeStamp = 0;

	Transform		airplaneMesh;
	WorldEventController	worldEventController;

	int				pickupLayer;

	void Awake()
	{
		airplaneMesh = transform.FindChildRecursively("PaperPlane");
		worldEventController = GameplayAccesPoint.Instance.worldEventController;
		pickupLayer = LayerMask.NameToLayer("Pickups");
	}

	void OnCollisionEnter(Collision collision)
	{
		if (worldEventController != null)
		{
			worldEventController.NotifyWorldEvent(WorldEventType.beforeHandleCollision, this, collision);
		}

		Vector3		_AverageNormal = Vector3.zero;
		foreach (ContactPoint _Contact in collision.contacts)
		{
			_AverageNormal += _Contact.normal;
			Debug.DrawRay(_Contact.point, _Contact.normal * 2.0f, Color.red, 1.0f);
		}
		_AverageNormal = (_AverageNormal / (float)collision.contacts.Length).normalized;

		Vector3 forwardVec = airplaneMesh.forward;
		forwardVec.y = 0;
		// Angle 0 means flying straight into the surface. A 5 degree hit collides; a 30 degree hit
		// bounces unless the previous bounce was under one second ago.
		float angle = Vector3.Angle(forwardVec, -_AverageNormal);
		if (invulnerableOnce
		    || (angle > hardCollisionThresholdAngle
			&& Time.realtimeSinceStartup - bounceTimeStamp > nextBumpTimeThreshold))
		{
			Vector3 _Reflected = Vector3.Reflect(airplaneMesh.forward, -_AverageNormal);
			if (worldEventController != null)
			{
				worldEventController.NotifyWorldEvent(WorldEventType.playerBounced, collision, _Reflected);
			}
			bounceTimeStamp = Time.realtimeSinceStartup;
		}
		else
		{
			// This branch reflects off the first contact's normal alone, not the averaged one.
			Vector3 _Reflected = Vector3.Reflect(airplaneMesh.forward, collision.contacts[0].normal);
			if (worldEventController != null)
			{
				worldEventController.NotifyWorldEvent(WorldEventType.playerCollide, collision, _Reflected);
			}
		}

		// The one-shot invulnerability is used up by any collision, whichever branch ran.
		invulnerableOnce = false;
	}

	void OnTriggerEnter(Collider collider)
	{
		GameObject _Sender = collider.gameObject;

		if (collider.gameObject.layer == pickupLayer)
		{
			// Hits for which GetComponentFromParent finds no ResourcePickupInfo raise no event.
			ResourcePickupInfo _Pickup = _Sender.GetComponentFromParent<ResourcePickupInfo>();
			if (_Pickup == null)
			{
				return;
			}
			if (worldEventController != null)
			{
				worldEventController.NotifyWorldEvent(WorldEventType.playerPickup, _Sender, _Pickup);
			}
		}
	}
}
