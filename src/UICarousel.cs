/*
 * Runs a looping carousel of UI items in which three slots, animation indices 0, 1 and 2, show
 * consecutive items, and slot 1 is the focused item. Items are registered with AddCarouselItem,
 * and ActivateContent must run before a swipe or tap has any effect. Swipes and taps on an
 * off-centre item call Scroll, which only sets a state. Update then animates each item in turn
 * across several steps, rotates carouselCurrentIdx, and records the new layout as the base for the
 * next scroll. PlayIntro and PlayOutro use the same state machine, and every state change waits
 * for idle, so only one animation runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICarousel : MonoBehaviour
{  
#region - Properties -

  public enum State
  {
    /// <summary>
    /// Stays unknown until Initialize sets idle, and Scroll, PlayIntro and PlayOutro all do nothing
    /// unless the state is idle.
    /// </summary>
    unknown = 0,
    idle,
    moveRight,
    moveLeft,
    intro,
    outro,
  };
  
  
  public class Data
  {
    public string key;
    public string modeTxt;
    public string bodyTxt;
    /// <summary>
    /// The identity fields and the animStart fields are both filled from the item's current
    /// transform by UpdateItemIdentities; the animations read animStart values as the resting pose
    /// of the slot this item sits in.
    /// </summary>
    public Vector3 identityPos;
    public Vector3 identityDeltaSize;
    public Quaternion identityRot;
    public Vector3 animStartPos;
    public Vector3 animStartDeltaSize;
    public Quaternion animStartRot;
    public bool locked;
    public RectTransform container;
    
    
    public void Dispose()
    {
      container = null;
    }
  };	

  private const float INTRO_DELAY = 0.15f;
  private const float OUTRO_DELAY = 0.15f;

  public State state { get; private set; }
  public bool navigateOnFocusedItemTap;
  public bool sortLeftToRight;
  
  private float scrollSpeedSlow = 20f;
  private float scrollSpeedNormal = 30f;
  private float scrollSpeedFast = 100f;
    
  private float introSpeed = 5f;
  private float outroSpeed = 4f;
  /// <summary>
  /// Progress of the current animation step, from 0 to 1; a step ends when it is clamped to exactly
  /// 1.
  /// </summary>
  private float stateLerpT;  
  
  /// <summary>
  /// Offset of carouselData that sits in slot 0; slot n shows the item at NormalizeID(n +
  /// carouselCurrentIdx).
  /// </summary>
  private int carouselCurrentIdx;
  /// <summary>
  /// Slot whose item is moving in the current scroll step; it steps past 0..2 to reach 3 or -1 for
  /// the item entering from off-screen.
  /// </summary>
  private int carouselAnimIdx;
  
  private List<Data> carouselData = new List<Data>();
  
  private SwipeDetector swipeDetector;
  private GameObject swipeContainer;
  private RectTransform carouselModeRect;
  private Text carouselTxtMode;
  private Text carouselTxtBody;
  private Vector3 carouselModeIdentityScale;
  
  private UIEvent<Data> carouselSelectCallback;
  private UIEvent<float> carouselAnimateScrollOut;
  private UIEvent<float> carouselAnimateScrollIn;
  private UIEvent<Data> carouselScrollChange;

  /// <summary>
  /// Keeps carouselScrollChange to one call per scroll, although the step that triggers it runs
  /// over several frames.
  /// </summary>
  private bool scrollEventFired;

  private GuiState parentState;
  
  private bool isActivated;
    
#endregion
  
#region - Initialization -
  
  public void Initialize(GuiState parentState,
                         string carouselModeLabel,
                         string carouselBodyTextName,
                         string carouselSwipeContainer,
                         UIEvent<Data> carouselSelectCallback)
  {
    this.parentState = parentState;
    
    this.carouselSelectCallback = carouselSelectCallback;    
    if(!string.IsNullOrEmpty(carouselModeLabel))
    {
      this.carouselModeRect = this.gameObject.GetComponentInChild<RectTransform>(carouselModeLabel);
      if(this.carouselModeRect != null)
      {
        this.carouselModeIdentityScale = this.carouselModeRect.localScale;
        this.carouselTxtMode = this.carouselModeRect.GetComponentInChildren<Text>();
      }
    }
    if(!string.IsNullOrEmpty(carouselBodyTextName))
    {
      this.carouselTxtBody = this.gameObject.GetComponentInChild<Text>(carouselBodyTextName);
    }
    
    this.swipeContainer = this.gameObject.FindChildByName(carouselSwipeContainer);
    
    this.swipeDetector = this.gameObject.GetComponent<SwipeDetector>();
    // An existing SwipeDetector is reused and re-enabled; otherwise one is added to this object.
    if(this.swipeDetector == null)
    {
      this.swipeDetector = this.gameObject.AddComponent<SwipeDetector>();
    }
    else
    {
      this.swipeDetector.enabled = true;
    }
    this.swipeDetector.OnSwipe    += CheckSwipe;  
    this.state = State.idle;
  }
  
  private void OnEnable()
  {   
    if(this.swipeDetector != null)
    {
      this.swipeDetector.enabled = true;
    }
  }
   
  private void OnDisable()
  {
    if(this.swipeDetector != null)
    {
      this.swipeDetector.enabled = false;
    }
  }  
  
  public void AddAdditionalCallbacks(UIEvent<float> animateScrollOut, UIEvent<float> animateScrollIn, UIEvent<Data> scrollChange)
  {
    this.carouselAnimateScrollOut = animateScrollOut;
    this.carouselAnimateScrollIn = animateScrollIn;
    this.carouselScrollChange = scrollChange;    
    
    //initial
    if(this.carouselScrollChange != null)
    {
      // Informs the listener right away of the current focused item, which is null if no items
      // have been added yet.
      this.carouselScrollChange(GetCarouselByIdx(1));
    }
  }

  #endregion
  
#region - Public Methods -	
   
  /// <summary>
  /// Adds a carousel item from gameobject hierarchy.
  /// </summary>
  /// <returns>The carousel item.</returns>
  /// <param name="key">Key.</param>
  /// <param name="searchName">Search name.</param>
  /// <param name="title">Title.</param>
  /// <param name="body">Body.</param>
  public Data AddCarouselItem(string key, string searchName, string title, string body, bool locked)
  {
    var oGameobject = this.gameObject.FindChildByName(searchName);
    if(oGameobject != null)
    {
      RectTransform oRectTrans  = oGameobject.GetComponent<RectTransform>();
      var data = new Data()
      {
        key     = key,
        modeTxt = title,
        bodyTxt = body,
        container = oRectTrans,
        locked = locked,
      };
      
      var txtModeTitle = oGameobject.GetComponentInChild<Text>("r_TxtTitle");
      if(txtModeTitle != null)
      {
        txtModeTitle.text = title;
      }
      
      // Passes the item's data to the click handler, so a tap can be matched against the focused
      // item by key.
      oGameobject.AddOnClickListener(OnCarouselItemPressed, data, "ButtonBlue", true);
      
      this.carouselData.Add(data);      
      return data;
    }
    return null;
  }
  
  /// <summary>
  /// Activates the content.
  /// </summary>
  /// <param name="visible">If set to <c>true</c> visible.</param>
  public void ActivateContent(bool visible)
  {
    if(this.swipeDetector != null)
    {
      this.swipeDetector.enabled = true;
    }
    
    if(this.sortLeftToRight)
    {
      // Orders items by their x position so that the list order, and so the slot order, matches
      // what is on screen.
      SortDataByPosition();
    }
    // Records the present layout as each item's resting pose before any animation reads it.
    UpdateItemIdentities();
    SetCarouselItemsState(visible);
    this.isActivated = true;
    
    //update current item info
    UpdateItemInfo(GetFocused());    
    UpdateSwipeContainer();
  }
  
  public Data GetFocused()
  {
    return GetCarouselByIdx(1);
  }
  
  public void NotifyTransitionFinish()
  {
    UpdateSwipeContainer();
  }

  private void UpdateSwipeContainer()
  {
    StartCoroutine(UpdateSwipeContainerDelayed());
  }
  
  private IEnumerator UpdateSwipeContainerDelayed()
  {
    // Waits for any running scroll or intro to finish, so the swipe container is set only once the
    // layout is idle.
    while(this.state != State.idle)
    {
      yield return null;
    }    
    if(this.swipeDetector != null && this.swipeContainer != null)
    {
      this.swipeDetector.SetSwipeContainer(this.swipeContainer);
    }
  }
    
#endregion
  
#region - Input -
    
  private void CheckSwipe(Vector2 swipeDirection)
  {
    if(swipeDirection.x != 0 && this.parentState != null && this.parentState.TestInputAllowed())
    {
      // A swipe to the left (negative x) gives Scroll(-1), which moves the items leftward.
      Scroll(swipeDirection.x < 0 ? -1 : 1);
    }
  }
  
  private void OnCarouselItemPressed(Data target)
  {
    AnimateOnBtnPress.Interupt(0.5f);
    StartCoroutine(OnCarouselItemPressedDelayed(target));
  }
    
  private IEnumerator OnCarouselItemPressedDelayed(Data target)
  {
    // A tap during a scroll is dropped, whereas a tap during the intro or outro waits for that
    // animation to end.
    if(!this.isActivated || state == State.moveLeft || state == State.moveRight)
    {
      yield break;
    }
    while(this.state == State.intro || this.state == State.outro)
    {
      yield return null;
    }    
    
    Data current = GetCarouselByIdx(1);    
    if(current == null)
    {
      yield break;
    }
    
    // Items are matched by key, so two items with the same key would both count as the focused
    // one.
    if(current.key == target.key)
    {
      if(this.navigateOnFocusedItemTap) 
      {
        // Delays the select callback by one frame when this option is set.
        yield return null;
      } 
      if(this.carouselSelectCallback != null)
      {
        this.carouselSelectCallback(current);
      }
    }
    else if(this.parentState != null && this.parentState.TestInputAllowed())
    {
      // A tapped item left of screen centre is brought to the centre with a rightward scroll, and
      // one right of centre with a leftward scroll.
      if(target.container.position.x < Screen.width / 2f)
      {
        Scroll(1);
      }
      else
      {
        Scroll(-1);
      }
    }
  }
  
  public void Scroll(int scrollDirection)
  {
    if(this.isActivated && scrollDirection != 0 && this.state == State.idle)
    {
      if(scrollDirection < 0) 
      {
        this.state = State.moveLeft;
        // A leftward scroll starts by moving slot 0 out, and a rightward scroll starts by moving
        // slot 2 out.
        this.carouselAnimIdx = 0;
      }
      else                    
      {
        this.state = State.moveRight;
        this.carouselAnimIdx = 2;
      }
      AudioManager.Instance.PlaySwipeSound();
      this.stateLerpT = 0f;
    }
  }
   
#endregion
  
#region - Animation -
  
  public void PlayIntro()
  {
    if(this.state != State.idle)
    {
      return;
    }
    this.state = State.intro;
    this.stateLerpT = 0f;
  }
  
  public void PlayOutro()
  {
    if(this.state != State.idle)
    {
      return;
    }
    this.state = State.outro;
    this.stateLerpT = 0f;
  }  

  private void Update()
  {
    if(this.state == State.moveLeft || this.state == State.moveRight) 
    {
      AnimateCarouselItems();
    }
    else if(this.state == State.intro)
    {
      AnimateIntro();
    }
    else if(this.state == State.outro)
    {
      AnimateOutro();
    }  
  }
  
  private void AnimateIntro()
  {    
    // The test runs before the increment, so it is true only on the first frame of the intro.
    bool firstFrameIntro = this.stateLerpT == 0f;
    // At introSpeed 5 the whole intro takes about 0.2 seconds of smoothed frame time.
    this.stateLerpT = Mathf.Clamp01(this.stateLerpT + Time.smoothDeltaTime * this.introSpeed);
    
    for(int i = 0; i < 3; ++i)
    {
      var data = GetCarouselByIdx(i);
      // Staggers the growth of the items: slot 0 reaches full size when t is 0.55, slot 1 at 0.70
      // and slot 2 at 0.85.
      float sizeDelta = Mathf.Clamp01((this.stateLerpT - INTRO_DELAY * i) / 0.55f);      
      if(data.container != null)
      {
        data.container.sizeDelta = data.animStartDeltaSize * sizeDelta;
      }
    }
    if(firstFrameIntro)
    {
      // Items are switched active only after their sizes have been shrunk on this same frame.
      SetCarouselItemsState(true);
    }
    if(this.stateLerpT == 1f)
    {
      this.state = State.idle;
      this.stateLerpT = 0f;
      UpdateSwipeContainer();
    }
  }
  
  private void AnimateOutro()
  {    
    this.stateLerpT = Mathf.Clamp01(this.stateLerpT + Time.smoothDeltaTime * this.outroSpeed);
    
    for(int i = 0; i < 3; ++i)
    {
      var data = GetCarouselByIdx(i);
      // Slot i starts moving 0.15 later than slot i-1, and each slides left to 1.5 screen widths
      // off-screen.
      float deltaT = Mathf.Clamp01((this.stateLerpT - OUTRO_DELAY * i) / 0.55f);   
      
      data.container.anchoredPosition = new Vector3(Mathf.Lerp(data.animStartPos.x, -Screen.width * 1.5f, deltaT), data.animStartPos.y, data.animStartPos.z);
    }
    if(this.stateLerpT == 1f)
    {
      this.state = State.idle;
      this.stateLerpT = 0f;
    }
  } 

  private void AnimateCarouselItems()
  {
    int lerpDir = 0;
    if(this.state == State.moveLeft)
    {
      lerpDir =-1;
    }
    else
    {
      lerpDir = 1;
    }
    
    // For a leftward scroll the steps go 0,1,2,3 and each item moves to slot index minus one; a
    // rightward scroll goes 2,1,0,-1.
    int targetIdx = this.carouselAnimIdx + lerpDir;    
    var currData = GetCarouselByIdx(this.carouselAnimIdx); 
    if(currData == null)
    {
      return;
    }
    
    // By default a step's start and target are the item's own pose; the branches below replace
    // only the parts that change.
    Vector3     startPos            = currData.animStartPos;
    Vector3     startDeltaSize      = currData.animStartDeltaSize;
    Quaternion  startRot            = currData.animStartRot;
    Vector3     targetPos           = currData.animStartPos;
    Vector3     targetDeltaSize     = currData.animStartDeltaSize;
    Quaternion  targetRot           = currData.animStartRot;

    float scrollSpeed = this.scrollSpeedNormal;
    Vector3 hideOffset = new Vector3(Screen.width * 0.5f, 0, 0);
    
    //start animation
    if(this.carouselAnimIdx == 0 && lerpDir == -1)
    {
      startPos          = currData.animStartPos;
      targetPos         = currData.animStartPos - hideOffset;
      scrollSpeed       = this.scrollSpeedFast;
    }
    //end animation
    else if(this.carouselAnimIdx == 2 && lerpDir == 1)
    {
      startPos          = currData.animStartPos;
      targetPos         = currData.animStartPos + hideOffset;
      scrollSpeed       = this.scrollSpeedNormal;
    }
    //ending idle animation
    else if(this.carouselAnimIdx >= 3)
    {
      var idleCarousel  = GetCarouselByIdx(2);
      startPos          = idleCarousel.animStartPos + hideOffset;
      targetPos         = idleCarousel.animStartPos;
      targetRot         = idleCarousel.animStartRot;
      targetDeltaSize   = idleCarousel.animStartDeltaSize;      
      scrollSpeed       = this.scrollSpeedFast;
    }
    //starting idle animation
    else if(this.carouselAnimIdx == -1)
    {
      var idleCarousel  = GetCarouselByIdx(0);
      startPos          = idleCarousel.animStartPos - hideOffset;
      targetPos         = idleCarousel.animStartPos;
      targetRot         = idleCarousel.animStartRot;
      targetDeltaSize   = idleCarousel.animStartDeltaSize;
      scrollSpeed       = this.scrollSpeedNormal;
    }
    //mid-animation
    else
    {
      // The target pose is read from the item now resting in the target slot, whose animStart
      // values are still those of that slot.
      var targetCarousel  = GetCarouselByIdx(targetIdx);
      targetPos           = targetCarousel.animStartPos;
      targetDeltaSize     = targetCarousel.animStartDeltaSize;
      targetRot           = targetCarousel.animStartRot;
      scrollSpeed         = this.scrollSpeedSlow;

      //needed so that canvas rendering is sorted correctly
      if(targetIdx == 1)
      {
        // The item moving into the centre is drawn last, so it appears above the side items.
        currData.container.SetAsLastSibling();
      }
    }

    // For example, at scrollSpeedSlow 20 and about 0.0167 seconds per frame, a middle step takes
    // three frames.
    this.stateLerpT = Mathf.Clamp01(this.stateLerpT + Time.smoothDeltaTime * scrollSpeed);
    float deltaT = MathHelper.EaseInOutQ(this.stateLerpT, 0f, 1f, 1f);
    currData.container.anchoredPosition = Vector3.Lerp(startPos, targetPos, deltaT);    
    currData.container.localRotation = Quaternion.Lerp(startRot, targetRot, deltaT);
    currData.container.sizeDelta = Vector3.Lerp(startDeltaSize, targetDeltaSize, deltaT);
    
    // During the first step of a scroll, the mode label shrinks and scroll-out progress is
    // reported as 1 minus the eased value.
    if((this.carouselAnimIdx == 0 && this.state == State.moveLeft) || (this.carouselAnimIdx == 2 && this.state == State.moveRight))
    {
      float currTextAnimT = 1f - deltaT;
      if(this.carouselModeRect != null)
      {
        this.carouselModeRect.localScale = this.carouselModeIdentityScale * currTextAnimT;
      }
      if(this.carouselAnimateScrollOut != null)
      {
        this.carouselAnimateScrollOut(currTextAnimT);
      }
    }
    else if((this.carouselAnimIdx == 2 && this.state == State.moveLeft) || (this.carouselAnimIdx == 0 && this.state == State.moveRight))
    {
      UpdateItemInfo(currData);
      if(this.carouselModeRect != null)
      {
        this.carouselModeRect.localScale = this.carouselModeIdentityScale * deltaT;
      }            
      if(!this.scrollEventFired && this.carouselScrollChange != null)
      {
        // The item that becomes focused is at slot 2 for a leftward scroll and at slot 0 for a
        // rightward scroll.
        this.carouselScrollChange(GetCarouselByIdx(1 - lerpDir));
        this.scrollEventFired = true;
      }
      if(this.carouselAnimateScrollIn != null)
      {
        this.carouselAnimateScrollIn(deltaT);
      }
    }
    if(this.stateLerpT == 1f)
    {
      this.stateLerpT = 0f;
      this.carouselAnimIdx -= lerpDir;
      // The scroll ends after the entering item has settled (index 4 or -2). The item offset moves
      // by one, so for example a leftward scroll changes carouselCurrentIdx from 0 to 1, and the
      // new poses are recorded.
      if(this.carouselAnimIdx >= 4 || this.carouselAnimIdx < -1)
      {
        this.state = State.idle;
        this.stateLerpT = 0f;
        this.scrollEventFired = false;
        this.carouselAnimIdx = 0;
        this.carouselCurrentIdx -= lerpDir;        
        UpdateItemIdentities();
      }
    }
  }

  #endregion
  
#region - Private Methods -
   
  private void SetCarouselItemsState(bool setState)
  {
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return;    
    }
    foreach(Data carouselData in this.carouselData)
    {
      // Turns all items on or off, not only the three in the slots.
      carouselData.container.gameObject.SetActive(setState);
    }
  }
  
  private void SortDataByPosition()
  {
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return;     
    }
    this.carouselData.Sort((a, b) => a.container.anchoredPosition.x.CompareTo(b.container.anchoredPosition.x));
    
    int count = this.carouselData.Count;
    // Making each item first sibling from the last to the first leaves sibling order equal to list
    // order; for [A,B,C] the calls on C, B and A leave A,B,C.
    while(--count > -1)
      {
        this.carouselData[count].container.SetAsFirstSibling();
      }
  }
  
  private void UpdateItemIdentities()
  {
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return;     
    }
    foreach(Data data in this.carouselData)
    {
      // Called again after each scroll, so the rotated layout becomes the base for the next
      // scroll.
      data.animStartPos = data.identityPos = data.container.anchoredPosition;
      data.animStartRot = data.identityRot = data.container.localRotation;
      data.animStartDeltaSize = data.identityDeltaSize = data.container.sizeDelta;
    }
  }

  private void UpdateItemInfo(Data data)
  {
    if(data == null)
    {
      return;
    }    
    if(this.carouselTxtMode != null)
    {
      this.carouselTxtMode.text = data.modeTxt;
    }
    if(this.carouselTxtBody != null)
    {
      this.carouselTxtBody.text = data.bodyTxt;
    }   
  }

  private void ResetToIdentity()
  {
    if(this.carouselData == null)
    {
      return;      
    }
    foreach(Data data in this.carouselData)
    {   
      data.container.sizeDelta = data.identityDeltaSize;
      data.container.anchoredPosition = data.identityPos;
      data.container.localRotation = data.identityRot;
    }
  }
  
  
  /// <summary>
  /// Returns the carousel item which is currently displayed at the specific animation position.
  /// </summary>
  /// <returns>The carousel by index.</returns>
  /// <param name="animationIdx">Animation index.</param>
  private Data GetCarouselByIdx(int animationIdx)
  {
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return null;      
    }
    // Wraps the sum into the list range; with 3 items and carouselCurrentIdx 2, slot 1 gives 3,
    // which wraps to item 0.
    int newCarouselIdx = NormalizeID(animationIdx + this.carouselCurrentIdx, this.carouselData.Count);
    return this.carouselData[newCarouselIdx];
  }
  
  
  /// <summary>
  /// Normalizes an Id to spin from left to right
  /// </summary>
  /// <returns>The ID.</returns>
  /// <param name="idx">Index.</param>
  /// <param name="max">Max.</param>
  private int NormalizeID(int idx, int max)
  {
    // Returns 0 for an empty range after logging, although GetCarouselByIdx already returns null
    // before this for an empty list.
    if(max <= 0)
      {
        Jets.Log("NormalizeID error: To small!");
        return 0;
      }
      if(idx >= max)
      {
        // Subtracts or adds max repeatedly, so 5 with max 3 gives 2 and -1 with max 3 gives 2.
        while(idx >= max)
        {
          idx -= max;
        }
      }
      else if(idx < 0)
      {
        while(idx < 0)
        {
          idx += max;
        }
      }
      return idx;
  }
  
  
  public void RemoveCarouselReferences()
  {
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return;      
    }
    // Drops the list only, while the item GameObjects stay in the scene.
    this.carouselData.Clear();
  }
  
  
  public void DestroyCarouselItems()
  {        
    if(this.carouselData == null || this.carouselData.Count == 0)
    {
      return;      
    }
    foreach(Data data in this.carouselData)
    {
      // Destroys each item's GameObject before the list is cleared.
      Destroy(data.container.gameObject);
    }
    this.carouselData.Clear();
  }
  
  private void OnDestroy()
  {
    if(this.carouselData != null)
    {
      foreach(Data data in this.carouselData)
      {
        // Dispose clears each item's container reference before the list itself is dropped.
        data.Dispose();
      }
    }
    this.carouselModeRect = null;
    this.carouselTxtMode = null;
    this.carouselTxtBody = null;
    this.carouselSelectCallback = null;
    this.carouselData = null;
  }
  
#endregion
}
