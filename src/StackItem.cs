using UnityEngine;
using UnityEngine.UI;

public class StackItem{
	public RectTransform toggleContainer;			/* 'btns_skillset_x' image with children (containing images, animation etc.) that may or may not have been loaded from assetbundles */
	public RectTransform movingContainer;			/* 'r_Row_n' animating on-screen element - provided in scene file */
	public GameObject btnEdit;						/* 'r_BtnEdit' - shows a delete button - ignored for first element in stack */
	public CanvasGroup canvasGroup;					/* 'r_Container_Left/Right' - defines opacity of the element */
	public Text choiceText;							/* 'r_TxtChoice' - text showing the choice */
	public GameObject btnLock;						/* 'r_Lock' - lock icon of the element */

	public Vector3 identityPos;						/* position at mid-screen (user selection) */
	public Vector3 animStartPos;					/* starting position for tween */

	/**
	 * initializes all values that are direct children of GameStateSetup
	 * ($container), not: toggleContainer - which is dynamically instantiated from an assetbundle
	 * 
	 * @param RectTransform movingContainer
	 * @param RectTransform toggleContainer
	 * @param UnityAction OnBtnStackEdit
	 */
	public StackItem(RectTransform movingContainer, RectTransform toggleContainer, UnityEngine.Events.UnityAction OnBtnStackEdit){
		// This is captured before the container is moved, so it keeps the scene-file position the
		// tween returns to.
		this.movingContainer = movingContainer;
		this.identityPos = movingContainer.anchoredPosition;
		// The start position keeps x and sits half a screen height below the anchor. For example,
		// a screen 1920 px tall gives y = -960.
		this.movingContainer.anchoredPosition = this.animStartPos = new Vector2( identityPos.x, -Screen.height / 2f);
		canvasGroup = movingContainer.gameObject.GetComponent< CanvasGroup >();
		
		if (canvasGroup != null ) {
			// The row starts fully transparent but still blocks raycasts.
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = true;
			btnLock = GameObjectHelper.FindChildByName(canvasGroup.gameObject, "r_Lock");
			// btnEdit stays null when "r_BtnEdit" yields no button, so users of the field must
			// check for null.
			Button btn = UGuiHelper.AddOnClickListener( GameObjectHelper.FindChildByName(canvasGroup.gameObject, "r_BtnEdit") , OnBtnStackEdit , "ButtonDecline");
			if( btn != null ) { 
				btnEdit = btn.gameObject; 
				btnEdit.SetActive(false);
			}
			choiceText = UGuiHelper.GetComponentInChild<Text>( canvasGroup.gameObject, "r_TxtChoice");
		}

		this.toggleContainer = toggleContainer;
		// Scaled to zero, the toggle stays invisible until something scales it up.
		if ( toggleContainer != null )
			toggleContainer.localScale = new Vector3(0f,0f,0f);
	}
}
