using UnityEngine;

/**
 * simple data object to store values associated with skill selection buttons
 */ 
public class GameSetupSelectorItem {
	public string key;
	public bool available;
	public string title;
	public string imageKey;
	public string description; // description as displayed by the tooltip when the item is selected by the user
	public bool locked;		// is this mission locked for the player?
	public int index;		// index of the selected mission

	/// <summary>
	/// The index is 0 when omitted. The parameters run locked, title, description, imageKey, which
	/// differs from the field order.
	/// </summary>
	public GameSetupSelectorItem(string key, bool available, bool locked, string title, string description, string imageKey, int index = 0 ){
		this.key = key;
		this.available = available;
		this.locked = locked;
		this.title = title;
		this.description = description;
		this.imageKey = imageKey;
		this.index = index;
	}
}
