// Stand-in for Unity's uGUI: Canvas, CanvasGroup, UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (the engine is
// not available here). The components keep their state; Button and Toggle fire their events when the player clicks or toggles.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    // Listeners run in the order they were added; removing compares delegates.
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
    public abstract class BaseRaycaster : UIBehaviour { }
    public abstract class BaseInputModule : UIBehaviour { }
    public class PointerInputModule : BaseInputModule { }
    public class StandaloneInputModule : BaseInputModule { }
    public class TouchInputModule : PointerInputModule { }
    public class EventSystem : UIBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public enum FillMethod { }

        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool fillCenter { get; set; } = true;
        public bool fillClockwise { get; set; } = true;
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public float eventAlphaThreshold { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // What a finger can use: enabled, interactable, and no CanvasGroup above that blocks interaction.
        internal bool Usable
        {
            get
            {
                if (!interactable || !enabled || !gameObject.activeInHierarchy)
                    return false;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
                    if (g != null && !g.interactable)
                        return false;
                }
                return true;
            }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on = true;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // A new value tells the listeners.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // For the player's `type` command: the text goes to the Text component that shows it.
    public class InputField : Selectable
    {
        public Text textComponent;

        public string text
        {
            // Without a text component the text is dropped and reads empty in this stub, unlike
            // Unity's InputField, which keeps its own text whatever its text component holds.
            get { return textComponent != null ? textComponent.text : ""; }
            set { if (textComponent != null) textComponent.text = value; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1f;
    }

    public class Mask : UIBehaviour { }
    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect { }
    public class Outline : Shadow { }
    public class GraphicRaycaster : BaseRaycaster { }

    /// <summary>
    /// CanvasScaler only keeps its settings in this stub and never changes the canvas's
    /// scaleFactor, unlike Unity, where ScaleWithScreenSize sets it from referenceResolution and
    /// the screen size.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight }

        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }
}
