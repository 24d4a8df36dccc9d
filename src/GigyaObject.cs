/*
 * Each GigyaObject holds one pending request type, with the callers' callbacks stored untyped and
 * cast back on firing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GigyaCall
{
	public int originHashCode;
	public object callBack;
}

public class GigyaObject
{
	public GigyaCallType type;
	public float creationTimeStamp = 0;
	
	public List<GigyaCall> callBacks = new List<GigyaCall>();
	
	/// <summary>
	/// An index past the end gives default; a callback of another delegate type throws.
	/// </summary>
	public T GetCallback<T>(int idx)
	{
		if(callBacks.Count <= idx)
			return default(T);
		
		return (T)callBacks[idx].callBack;
	}
}
