/*
 * Tags a prop with its classification, actor type and actor speed, normal by default.
 */
using UnityEngine;

public class ResourcePropInfo : MonoBehaviour 
{
	public	PropClassification		classification;
	public	ActorClassification		actorType;
	public	ActorSpeed				actorSpeed		= ActorSpeed.normal;
}
