using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ButtonData
{
    //ID of the button, used for when using multible buttons with one specific button-delegate
    public string Id;
    //The text of the button, Defaults to empty string "".
    public string Label;
    //The sprite within button.png. "" For no sprite, there is a special prefab available for just text..
    public string SpriteName;
    //When not using default button, a button prefab can be used.. these need to exist in the prefab folders.
    public string ButtonPrefab;
}

[System.Serializable]
public class PopupData 
{
    /// <summary>
    /// The id shouldn't be used to ensure certain buttons are there.
    /// instead the button.id should be used, but it needs to be as a fallback incase of errors finding text in dictionary.
    /// </summary>
    public string Id; //Arbitrary identifier, to recognize the popup

    public string Title; //Title of the popup
    public string ContentText; //Content of the popup
    public string ContentPrefab;

    public List<ButtonData> Buttons;

    /// <summary>
    /// Read by the popup that receives this data through SetData.
    /// </summary>
    public bool Cancelable;

    /// <summary>
    /// This function returns the id, title, contentText and buttons of the PopupData class.
    /// </summary>
    public string ToString()
    {
        return "Id=" + Id + ", Title=" + Title + ", ContentText=" + ContentText + ", Buttons=" + Buttons;
    }

}
