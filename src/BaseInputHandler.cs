/*
 * Input handler that does nothing; subclasses override Update and OnGUI.
 */
using UnityEngine;

public class BaseInputHandler 
{

	public BaseInputHandler() {
	
	}

    public virtual void Update()
    {

    }

    public virtual void OnGUI()
    {

    }
}
