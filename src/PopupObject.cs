/*
 * Configures a popup from a PopupData: a title, a content panel filled with text or a Resources
 * prefab, and one or two template button slots renamed after the button ids, with the unused slot
 * group removed. Clicks arrive with the button's GameObject, and its name is read back as the id,
 * so the renaming in SetButton links a slot to its ButtonData. Closing destroys the object, and
 * OnDestroy then raises OnPopupDestroyed and drops every delegate. Escape also closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupObject : MonoBehaviour
{

    /// <summary>
    /// These folders are relative to a Resources folder, because Resources.Load combines them with
    /// the prefab name taken from PopupData.
    /// </summary>
    private const string PopupContentPrefabsFolder = "Prefabs/Popups/Contents/";
    private const string PopupButtonPrefabsFolder = "Prefabs/Popups/Buttons/";
    private const string BtnContainer = "Background/r_ButtonsContainer/";

    public delegate void ButtonClickedDelegate(PopupObject popupObject, string buttonId);
    public delegate void PopupDelegate(PopupObject popupObject);

    protected List<ButtonData> buttons;
    private PopupData popupData;
    private string hideButtonId;
    private GameObject backCollider;

    public AnimationClip ShowAnimationClip;
    public AnimationClip HideAnimationClip;

    protected string title = "PopupTitle";
    protected string contentText = "SomeContent";

    public ButtonClickedDelegate OnButtonClicked;
    public ButtonClickedDelegate OnHideButtonClicked;
    public PopupDelegate OnPopupCloseAndDestroy;
    public PopupDelegate OnPopupDestroyed;
    
    private void CreateBackCollider()
    {
        Jets.LogError("PopupObject need re-implementing of migration to UGUI");
        
        // RemoveBackCollider looks the child up by this name, so the two must match.
        backCollider = new GameObject("BackCollider");
        backCollider.transform.parent = transform;
        backCollider.transform.localPosition = Vector3.zero;
        backCollider.transform.localScale = Vector3.one;
        backCollider.layer = gameObject.layer;
    }

    public void Initialize()
    {
        CreateBackCollider();
    }

    public void RemoveBackCollider()
    {
        Destroy(GameObjectHelper.FindChildByName(gameObject, "BackCollider"));
    }

    private void OnBackColliderClicked(GameObject go)
    {
        Close();
    }

    public void SetMoodSpriteName(string newSpriteName)
    {
        GameObject go = GameObjectHelper.FindChildByName(gameObject, "r_MoodSprite");

        if (go == null)
        {
            Jets.LogWarning("Moodsprite could not be found...");
            return;
        }
    }

    public void SetData(PopupData data)
    {
        popupData = data;
        
        if (data.Title != string.Empty)
        {
            SetTitle(data.Title);
        }
        
        if (!data.Cancelable)
        {
            RemoveCancelButton();
        }

        // Text wins when both text and prefab are set; with neither, the popup is destroyed after
        // two seconds, yet the buttons below are still applied.
        if (data.ContentText != string.Empty && data.ContentText != null)
        {
            SetContentText(data.ContentText);
        }
        else if (data.ContentPrefab != string.Empty && data.ContentPrefab != null)
        {
            LoadContentPrefab(data.ContentPrefab);
        }
        else
        {
            Jets.LogError("No content text or prefab found in PopupData '" + popupData.Id +"'... Destroying popup.");
            Destroy(gameObject, 2f);
        }

        SetButtons(data.Buttons);
    }


    public void SetTitle(string newTitle)
    {
        title = newTitle;
        SetChildUILabel("r_Title", title);
    }

    private GameObject LoadContentPrefab(string contentPrefabPath)
    {
        Transform containerTransform = transform.Find("Background/r_ContentPanel");

        // Destroy is deferred until after the current update loop, so the old children sit beside
        // the new instance until then.
        foreach(Transform c in containerTransform)
        {
            Destroy(c.gameObject);
        }

        Transform prefab = Resources.Load<Transform>(PopupContentPrefabsFolder + contentPrefabPath);

        if (prefab == null)
        {
            Jets.LogError("Could not find content prefab '" + contentPrefabPath + "' in 'Prefabs/Popups/Contents/', destroying myself...");
            Destroy(gameObject, 2f);
            return null;
        }

        // Parenting after instantiation keeps world values, so scale and position are reset to fit
        // the container.
        Transform newPopup = Instantiate(prefab) as Transform;
        newPopup.parent = containerTransform;
        newPopup.localScale = Vector3.one;
        newPopup.localPosition = Vector3.zero;

        return newPopup.gameObject;
    }

    private T LoadContentPrefab<T>(string contentPrefabPath) where T: MonoBehaviour
    {
        return LoadContentPrefab(contentPrefabPath).GetComponent<T>();
    }

    public void RemoveCancelButton()
    {
        GameObject cancelBtnGo = GameObjectHelper.FindChildByName(gameObject, "r_CancelButton");

        if (cancelBtnGo)
        {
            Destroy(cancelBtnGo);
        }
    }

    public void SetContentText(string content)
    {
        // Turns the two-character sequence backslash-n, as typed in data, into real line breaks;
        // e.g. a literal "Line1\nLine2" becomes two lines.
        contentText = content.Replace("\\n", '\n'.ToString());

        SetChildUILabel("r_ContentLabel", contentText);
    }

    private void OnContentLabelClicked(GameObject gameObject)
    {
    }

    public void SetButtons(List<ButtonData> newButtons)
    {
        if (newButtons == null)
        {
            return;
        }

        // The template has room for one or two buttons only; a null list leaves any earlier
        // buttons in place, while zero or three or more schedule the popup's destruction.
        if (newButtons.Count > 2 || newButtons.Count == 0)
        {
            Jets.LogError("Either too much or too litle buttons");
            Destroy(gameObject, 2f);
            return;
        }

        buttons = newButtons;
        InitializeButtons();
    }

    public void SetHideButton(string buttonID)
    {
        // Needs buttons to be set, and needs popupData for the log message, so call this after
        // SetData; only an id present in the list is stored.
        foreach (ButtonData bData in buttons)
        {
            if (bData.Id != buttonID)
                continue;

            hideButtonId = buttonID;
            return;
        }

        Jets.Log("Trying to set HideButtonID '" + buttonID + "' in popup '" + popupData.Id + "' but the button does not exist!");

    }

    public void ReplaceContentLabelElement(string needle, string data)
    {
        // Works on the stored text, so replacements build up; e.g. "You scored [points]" with
        // needle "points" and data "42" becomes "You scored 42", and the token is gone for later
        // calls.
        SetContentText(contentText.Replace("[" + needle + "]", data));
    }

    [ContextMenu("Show")]
    public void Show()
    {
    }

    [ContextMenu("Close")]
    public void Close(bool destroy = true)
    {
        // The callback runs only when destroy is true, but the GameObject is destroyed either way.
        if (destroy && OnPopupCloseAndDestroy != null)
        {
            OnPopupCloseAndDestroy(this);
        }

        Destroy(gameObject); 
    }

    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
        {
            Close(true);
        }
    }

    protected virtual void Awake()
    {
        PopupManager.SetPopupAnchor(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (OnPopupDestroyed != null)
        {
            OnPopupDestroyed(this);
        }

        // Clearing the delegates after the notification releases the references to subscribers
        // once the popup is gone.
        OnPopupDestroyed = null;
        OnButtonClicked = null;
        OnHideButtonClicked = null;
    }

    private void OnPopupButtonClick(GameObject buttonGameObject)
    {
        string id = buttonGameObject.name;
        
        // Close only schedules destruction, so OnButtonClicked still runs afterwards with the hide
        // button's id.
        if (id == hideButtonId)
        {
            Close(true);
        }

        if (OnButtonClicked != null)
        {
            OnButtonClicked(this, id);
        }

        AudioManager.Instance.Play(AudioChannelIDX.GameHUD, "UIClick", 1f, false, 0f, 1f);
    }

    private void OnPopupHideButtonClick(GameObject gameObject)
    {
        // Closing before the callback still leaves listeners a live object, because destruction
        // waits until after the current update loop.
        Close(true);

        if (OnHideButtonClicked != null)
        {
            OnHideButtonClicked(this, hideButtonId);
        }
    }

    private void SetChildUILabel(string childName, string newLabelText)
    {
    }

    private string GetButtonKeyFromLabel(string label)
    {
        // The first button with a matching label wins; when none matches, the fixed string
        // "NoButtonKeyFound" comes back instead of an id.
        for (int i = 0; i < buttons.Count; i++)
        {
            if(buttons[i].Label == label)
            {
                return buttons[i].Id;
            }
        }

        return "NoButtonKeyFound";
    }

    private void LoadButtonPrefab(Transform buttonTrans, string prefabPath)
    {
        Transform prefab = Resources.Load<Transform>(PopupButtonPrefabsFolder + prefabPath);

        if (prefab == null)
        {
            Jets.LogError("Could not find button prefab '" + prefabPath + "' in 'Prefabs/Popups/Contents/', destroying myself...");
            Destroy(gameObject, 2f);
        }

        // The slot is destroyed whether or not the prefab was found; a missing prefab also
        // schedules the popup's destruction.
        Destroy(buttonTrans.gameObject);
    }

    private void SetButton(Transform buttonTrans, ButtonData buttonData)
    {
        buttonTrans.name = buttonData.Id;
    }

    private void InitializeButtons()
    {
        if (buttons.Count == 1)
        {
            // With one button, the centre slot is used and the two-button group is removed; with
            // two, left gets buttons[0] and right gets buttons[1], then the single-button group is
            // removed. A missing slot logs and returns before anything is removed.
            Transform trans = transform.Find(BtnContainer + "r_1Button/r_ButtonCenter");

            if (!trans)
            {
                Jets.LogError("PopupTemplate '" + gameObject.name + "' does not implement '" + BtnContainer + "r_1Button/r_ButtonCenter'");
                return;
            }

            SetButton(trans, buttons[0]);
            
            Destroy(transform.Find(BtnContainer + "r_2Buttons").gameObject); 
        }
        else if (buttons.Count == 2)
        {
            Transform transL = transform.Find(BtnContainer + "r_2Buttons/r_ButtonLeft");

            if (!transL)
            {
                Jets.LogError("PopupTemplate '" + gameObject.name + "' does not implement '" + BtnContainer + "r_2Buttons/r_ButtonLeft'");
                return;
            }

            SetButton(transL, buttons[0]);

            Transform transR = transform.Find(BtnContainer + "r_2Buttons/r_ButtonRight");

            if (!transR)
            {
                Jets.LogError("PopupTemplate '" + gameObject.name + "' does not implement '" + BtnContainer + "r_2Buttons/r_ButtonRight'");
                return;
            }

            SetButton(transR, buttons[1]);
            
            Destroy(transform.Find(BtnContainer + "r_1Button").gameObject);
        }
        else
        {
            Jets.LogError("PopupTemplate '" + gameObject.name + "' either has too much or not enough buttons");
            Destroy(gameObject, 2f);
        }
    }

    private void ToggleScaleTween()
    {
        Transform background = transform.Find("Background");

        if (background == null)
        {
            Jets.LogWarning("Background not found, not toggling tweenscale");
            return;
        }
    }

    private void RemoveButtonListeners()
    {
    }
}
