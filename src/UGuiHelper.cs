/*
 * Static helpers for uGUI. They recolor images and change their materials, wire button and toggle
 * listeners, and copy image and RectTransform settings. They also measure screen rects, rank draw
 * order and store toggle states in PlayerPrefs. The button helpers route a click to the button's
 * onClick, or to the button's DelayedCallback when one is present, so the action runs after its
 * feedback rather than twice. Draw order comes from a depth-first count in FindChildRecursively,
 * which GetRenderIndex and CheckCanvasGroupOnTop build on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class UGuiHelper
{
    /// <summary>
    /// Covers every active Image on parentObj and below it. All of them share the one material
    /// instance passed in.
    /// </summary>
    public static void ChangeMaterials(GameObject parentObj, Material replaceMaterial)
    {
        Image[] images = parentObj.GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; ++i)
        {
            images[i].material = replaceMaterial;
        }
    }

    /// <summary>
    /// GetComponentsInChildren returns an empty array, not null, when nothing matches, so the
    /// length check only skips the loop.
    /// </summary>
    public static void ChangeImageColors(this GameObject parent, Color color)
    {
        Image[] children = parent.GetComponentsInChildren<Image>();

        if (children != null && children.Length > 0)
        {
            foreach (Image icon in children)
            {
                icon.color = color;
            }
        }
    }

    /// <summary>
    /// Returns the Button even when the action went to DelayedCallback. Returns null for a null
    /// parent or a missing Button, and logs the latter.
    /// </summary>
    public static Button AddOnClickListener(GameObject parent, UnityAction action, string buttonSound = "ButtonBlue", bool playButtonSound = true)
    {
        if (parent != null)
        {
            Button button = parent.GetComponent<Button>();
            if (button != null)
            {
                DelayedCallback delayedCallback = button.GetComponent<DelayedCallback>();
                if (delayedCallback == null)
                {
                    button.onClick.AddListener(action);
                }                
                else
                {//if not invoked by the delayedCallback script it will be invoked by the button, which we do not want.
                    // SetCallback replaces any earlier action, so only the latest one is kept. The
                    // onClick path instead adds a listener on every call.
                    delayedCallback.SetCallback(action);

                    delayedCallback.SetButtonAudio(buttonSound, playButtonSound);
                }
            }
            else
            {
                Jets.LogError("Unable to find button in " + parent.name);
            }

            return button;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The lambda captures arg when the listener is added and checks action for null at click time.
    /// On the DelayedCallback path a null arg means the action never runs.
    /// </summary>
    public static Button AddOnClickListener<T>(this GameObject parent, UIEvent<T> action, T arg, string buttonSound = "ButtonBlue", bool playButtonSound = true)
    {
        if (parent != null)
        {
            Button button = parent.GetComponent<Button>();
            if (button != null)
            {
                DelayedCallback delayedCallback = button.GetComponent<DelayedCallback>();
                if (delayedCallback == null)
                {
                    button.onClick.AddListener(() => { if (action != null) action(arg); });
                }
                else
                {//if not invoked by the delayedCallback script it will be invoked by the button, which we do not want.
                    delayedCallback.SetCallback(action, arg);

                    delayedCallback.SetButtonAudio(buttonSound, playButtonSound);
                }
                return button;
            }
            else
            {
                Jets.LogError("Unable to find button in " + parent.name);
            }
        }
        return null;
    }

    /// <summary>
    /// Same routing as AddOnClickListener, but it first looks up a child by name and reports
    /// problems as warnings.
    /// </summary>
    public static Button FindButtonAndAddListener(GameObject rootObj, string name, UnityAction action, string buttonSound = "ButtonBlue", bool playButtonSound = true)
    {
        GameObject go = GameObjectHelper.FindChildByName(rootObj, name);

        if (go != null)
        {
            Button button = go.GetComponent<Button>();

            if (button != null)
            {
                DelayedCallback delayedCallback = button.GetComponent<DelayedCallback>();
                if (delayedCallback == null)
                {
                    button.onClick.AddListener(action);
                }
                else
                {//if not invoked by the delayedCallback script it will be invoked by the button, which we do not want.
                    delayedCallback.SetCallback(action);

                    delayedCallback.SetButtonAudio(buttonSound, playButtonSound);
                }

                return button;
            }
            else
            {
                Jets.LogWarning("No button component found on " + name);
            }
        }
        else
        {
            Jets.LogWarning("No go found with name: " + name);
        }

        return null;
    }


    /// <summary>
    /// A null action is allowed: the toggle is still returned, just without a listener.
    /// </summary>
    public static Toggle FindToggleAndAddListener(GameObject rootObj, string name, UnityAction<bool> action)
    {
        GameObject go = GameObjectHelper.FindChildByName(rootObj, name);

        if (go != null)
        {

           Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                if (action != null)
                {
                    toggle.onValueChanged.AddListener(action);
                }
                return toggle;
            }
            else
            {
                Jets.LogWarning("No toggle component found on " + name);
            }
        }
        else
        {
            Jets.LogWarning("No go found with name: " + name);
        }

        return null;
    }

    /// <summary>
    /// Null when no child of that name exists or the child has no T.
    /// </summary>
    public static T GetComponentInChild<T>(this GameObject parent, string childName) where T : Component
    {
        GameObject go = GameObjectHelper.FindChildByName(parent, childName);

        if (go != null)
        {
            return go.GetComponent<T>();
        }

        return null;
    }

    /// <summary>
    /// worldPosStays applies only to RectTransform children. Assigning Transform.parent keeps the
    /// world position.
    /// </summary>
    public static void SetParent(Transform parent, Transform child, bool worldPosStays = false)
    {
        if (child == null || parent == null)
        {
            return;
        }

        RectTransform rect = child.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.SetParent(parent, worldPosStays);
        }
        else
        {
            child.parent = parent;
        }
    }

    public static void MigrateImageSettings(Image source, Image target)
    {
        if (source == null || target == null)
        {
            return;
        }        

        target.eventAlphaThreshold = source.eventAlphaThreshold;
        target.fillAmount = source.fillAmount;
        target.fillCenter = source.fillCenter;
        target.fillClockwise = source.fillClockwise;
        target.fillMethod = source.fillMethod;
        target.fillOrigin = source.fillOrigin;
        target.preserveAspect = source.preserveAspect;
        // The material is copied, so later edits to the target's material leave the source's
        // alone. Sprite and color are not copied.
        target.material = (Material)GameObject.Instantiate(source.material);
    }

    public static void MigrateRectTransformLayout(RectTransform source, RectTransform target, bool setParent = true)
    {
        if (source == null || target == null)
        {
            return;
        }

        if (setParent)
        {
            // The world position is kept on reparenting, but the local values copied next
            // overwrite it anyway.
            target.SetParent(source.parent, true);
        }

        target.localPosition = source.localPosition;
        target.localScale    = source.localScale;
        target.rotation      = source.rotation;

        target.anchoredPosition   = source.anchoredPosition;
        target.anchoredPosition3D = source.anchoredPosition3D;
        target.anchorMax          = source.anchorMax;
        target.anchorMin          = source.anchorMin;
        target.offsetMax          = source.offsetMax;
        target.offsetMin          = source.offsetMin;
        target.pivot              = source.pivot;
        target.sizeDelta          = source.sizeDelta;
    }

    /// <summary>
    /// The world point is projected to the screen through cam, or Camera.main when cam is null. A
    /// null camera in the next call treats the screen point as overlay-canvas space, so the result
    /// is a world point on rect's plane.
    /// </summary>
    public static Vector3 WorldToRectTransformPos( RectTransform rect, Vector3 worldPos, Camera cam = null )
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        Vector3 screenPos      = cam.WorldToScreenPoint(worldPos);
        Vector3 rectTransform2 = Vector3.zero;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPos, null, out rectTransform2);

        return rectTransform2;
    }

    /// <summary>
    /// Returns -1 for an inactive object or one without an enabled Canvas above it. Otherwise
    /// returns its depth-first, parent-before-children position under that canvas. With children A
    /// (holding A1) and B, A is 0, A1 is 1 and B is 2.
    /// </summary>
    public static int GetRenderIndex(GameObject go)
    {
        if (go.activeInHierarchy == false)
        {
            return -1;
        }

        Canvas canvas = go.GetComponentInParent<Canvas>();

        if (canvas == null || canvas.enabled == false)
        {
            return -1;
        }

        int i = 0;

        FindChildRecursively(canvas.transform, go.transform, ref i);

        return i;
    }

    public static bool CheckCanvasGroupOnTop(CanvasGroup group)
    {
        if (group == null)
        {
            return false;
        }

        // FindObjectsOfType returns only active groups. The strict comparison keeps the first
        // group found on a tie for the highest index.
        CanvasGroup[] allGroups = GameObject.FindObjectsOfType<CanvasGroup>();

        int highest = int.MinValue;
        int highidx = -1;

        for (int i = 0; i < allGroups.Length; i++)
        {
            CanvasGroup temp = allGroups[i];

            int index = GetRenderIndex(temp.gameObject);

            if (index == -1)
            {
                continue;
            }
            else
            {
                Jets.Log("Depth test: " + temp.name + " @" + index);
            }

            if (index > highest)
            {
                highest = index;
                highidx = i;
            }
        }

        if (highidx != -1)
        {
            // True only when the highest-ranked group is the one passed in. It is also false when
            // no group could be ranked.
            return allGroups[highidx] == group;
        }

        return false;
    }

    /// <summary>
    /// index grows by one for each node passed before the match. If no match is found, it ends at
    /// the total count of descendants.
    /// </summary>
    private static bool FindChildRecursively(Transform searchIn, Transform searchFor, ref int index)
    {
        foreach (Transform childTr in searchIn)
        {
            if (childTr == searchFor)
            {
                return true;
            }

            index += 1;

            if (FindChildRecursively(childTr, searchFor, ref index))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The axis-aligned box around the four world corners, so a rotated rect gives its enclosing
    /// box. Its values are pixels only where world space is screen space, as on an overlay canvas.
    /// A null rect returns an empty Rect.
    /// </summary>
    public static Rect GetScreenSpaceRect(RectTransform rect)
    {
        if (rect == null)
        {
            return new Rect();
        }

        Vector3[] c = new Vector3[4];

        rect.GetWorldCorners(c);

        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        for (int i = 0; i < 4; i++)
        {
            Vector3 v = c[i];

            min.x = Mathf.Min(min.x, v.x);
            min.y = Mathf.Min(min.y, v.y);

            max.x = Mathf.Max(max.x, v.x);
            max.y = Mathf.Max(max.y, v.y);
        }

        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }

    /// <summary>
    /// The screen rect around every T under root, inactive ones too when asked. False, with an
    /// empty rect, when there is none.
    /// </summary>
    public static bool GetScreenSpaceRectByContent<T>(GameObject root, out Rect rect, bool includeInactive) where T : Component
    {
        rect = new Rect();
        T[] contents = root.GetComponentsInChildren<T>(includeInactive);
        if (contents.Length == 0)
        {
            return false;
        }

        // A content without a RectTransform yields a zero rect at the origin, which pulls the
        // union to the origin. For example, {0,0,10,10} with {5,5,10,10} gives {0,0,15,15}.
        rect = GetScreenSpaceRect(contents[0].GetComponent<RectTransform>());
        for (int i = 1; i < contents.Length; i++)
        {
            Rect r = GetScreenSpaceRect(contents[i].GetComponent<RectTransform>());
            float xMin = Mathf.Min(rect.x, r.x);
            float yMin = Mathf.Min(rect.y, r.y);
            float xMax = Mathf.Max(rect.x + rect.width, r.x + r.width);
            float yMax = Mathf.Max(rect.y + rect.height, r.y + r.height);
            rect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
        return true;
    }

    public static Vector2 GetParentCanvasSize(Transform transform)
    {
        if (transform == null)
        {
            return new Vector2();
        }

        Canvas canvas = transform.GetComponentInParent<Canvas>();

        if (canvas == null)
        {
            return new Vector2();
        }

        // Uses the nearest Canvas above, which may be a nested one. Returns the zero vector when
        // there is none.
        return canvas.GetComponent<RectTransform>().sizeDelta;
    }

    public static void SetToggle(GameObject myGo, string uiName, string prefsName, UnityAction<bool> callback)
    {
        // Set callback 
        Toggle tgl = UGuiHelper.FindToggleAndAddListener(myGo, uiName, callback);

        // Stores preferences
        string key = "settings_" + prefsName;
        if (tgl != null && PlayerPrefs.HasKey(key))
        {
            // The value is stored as "True"/"False" by SetTogglePref, and bool.Parse throws on any
            // other string. The listener is already attached, so setting isOn fires the callback
            // when the stored value differs.
            tgl.isOn = bool.Parse(PlayerPrefs.GetString(key));
        }
    }

    public static void SetTogglePref(string prefsName, bool state)
    {
        string prefName = "settings_" + prefsName;
        // Save writes the preferences right away instead of waiting for the application to quit.
        PlayerPrefs.SetString(prefName, state.ToString());
        PlayerPrefs.Save();
    }

    internal static void CenterAndMaximize(RectTransform rect)
    {
        if( rect == null || rect.parent == null )
        {
            return;
        }

        // Center it
        rect.anchoredPosition = Vector2.zero;

        // Set it to max of its parent
        rect.anchorMin = Vector2.zero;
        // Anchors from 0 to 1 with zero offsets stretch the rect to fill its parent. This replaces
        // the anchoredPosition set just above.
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;

        // Reset  size
        rect.localScale = Vector3.one;
    }
}
