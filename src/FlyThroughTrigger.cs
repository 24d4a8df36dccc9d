using UnityEngine;
using System;

/// <summary>
/// Tells the world event controller when this object is enabled, disabled or flown through.
/// </summary>
public class FlyThroughTrigger : BaseFXComponent {
	//variables
	Collider trigger;
	WorldEventController worldEventController;
	
	
	//init
	public override void Init(SpawnpointLocation.Type type, object customParam) {
		base.Init(type,customParam);
		
		// Forced to a trigger so OnTriggerEnter fires instead of a physical collision.
		trigger = transform.GetComponent<Collider>();
		if(trigger!=null)
			trigger.isTrigger = true;
		
		//get event controller if present and notify it we are enabled
		worldEventController = GameplayAccesPoint.Instance.worldEventController;
		if(worldEventController != null)
			worldEventController.NotifyWorldEvent(WorldEventType.worldObjectEnabled,gameObject,WorldEventObjectType.flyThroughObject);
	}
	
	public override void Reset ()
	{
		base.Reset();
		
		//get event controller if present and notify it we are disabled
		if(worldEventController != null)
			worldEventController.NotifyWorldEvent(WorldEventType.worldObjectDisabled,gameObject,WorldEventObjectType.flyThroughObject);
	}
	
	
	private void OnTriggerEnter(Collider collider) {
		if(worldEventController != null)
			worldEventController.NotifyWorldEvent(WorldEventType.flyThrough,gameObject,null);
	}
}
