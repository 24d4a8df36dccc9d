using UnityEngine;

/// <summary>
/// Makes sure the UILabel text is set to the
/// correct text from the language file.
/// This should be attached to a UILabel gameobject.
/// </summary>

[ExecuteInEditMode]
public class DictionaryLabel : MonoBehaviour
{
	UnityEngine.UI.Text label;
	
	/// This key will also be used if the language file is changed
	/// be carefull if updating this to a new key
	public string key = string.Empty;
	
	//Set the label text when the game start or when it is instantiated
	void OnEnable ()
	{
        label = GetComponent<UnityEngine.UI.Text>();
		
		if (label == null)
		{
			// Warn if there is no component attached
			Jets.LogWarning("DictionaryLabel requires a UILabel component attached but there isn't any!");
			return;
		}
		
		if (DictionaryManager.Instance == null)
		{
			if (Application.isPlaying)
			{
				Jets.LogWarning("DictionaryManager could not be found for this DictionaryLabel", gameObject);
			}
			return;
		}
		
		// Check if there is a key attached
		if (string.IsNullOrEmpty(key) == true)
		{
			return;
		}
	
		// Get the label value from the language file
		string langString = DictionaryManager.Instance.GetText(key);

		// Check if the value is valid
		if (langString == null)
		{
			// The placeholder keeps the missing key visible on screen.
			label.text = "Not found: " + key;
		}
		else
		{
			// Set the label text
			label.text = langString;
		}
	}
	
	// Update the text if it is changed in the editor (while running)
	public void UpdateLabelText(string key, string text)
	{
		// The key is stored even when the label is missing or the text is empty; in those cases
		// the shown text is left unchanged.
		this.key = key;

		// Check if there is something to change
		if (label != null && string.IsNullOrEmpty(text) == false)
		{
			// Change the label text
			label.text = text;
		}
	}
}
