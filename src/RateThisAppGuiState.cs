/*
 * Shows a rate-this-app dialog on the third counted app open, where opens are counted only while
 * online and more than 30 minutes after the dialog last appeared. All of its progress is kept in
 * PlayerPrefs: an open counter, a timestamp of the last time the dialog was shown, and two flags
 * that stop it for good. InitRateThisApp counts one open per session, while DirectOpen shows the
 * dialog after a 4 second delay without counting. The three buttons close the dialog with a
 * transition animation, and the rate button then opens the Play Store page once that animation has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Rate this app gui state.
/// </summary>
public class RateThisAppGuiState : GuiState 
{
  /// <summary>
  /// Number of counted opens that triggers the dialog; for example, a stored count of 2 becomes 3
  /// on the next counted open and the dialog shows.
  /// </summary>
  public const int OpenAppTrigger = 3;
  /// <summary>
  /// Minimum minutes since the dialog was last shown before an open is counted or DirectOpen may
  /// show it.
  /// </summary>
  public const int DoNotReopenMinutes = 30;
  
  /// <summary>
  /// Static, so it stays set for every instance for as long as the process runs, which limits
  /// counting to one call per session.
  /// </summary>
  private static bool sessionLocked;  
  private Animation anim;
	private RectTransform rectTrans;	
		
	/// <summary>
	/// Only the presence of the two flag keys is checked, so the stored value "true" is never read
	/// back.
	/// </summary>
	private const string KeyUserHasRated = "RateApp_UserHasRated";
	private const string KeyUserDontBother = "RateApp_UserDontBother";
	private const string KeyOpenAppCount = "RateApp_OpenAppCount";	
	private const string KeyLastOpenTimeStamp = "RateApp_LastOpenTimeStamp";

		
	#region - Public Methods -
	
	[ContextMenu("Reset Rate-This-App")]
	public static void ResetKeys()
	{  	
  	// Deletes all four keys so that counting, the time window and both opt-outs start again as on
  	// a fresh install.
  	PlayerPrefs.DeleteKey(KeyUserHasRated);
  	PlayerPrefs.DeleteKey(KeyUserDontBother);
  	PlayerPrefs.DeleteKey(KeyOpenAppCount);
  	PlayerPrefs.DeleteKey(KeyLastOpenTimeStamp);
  	Jets.Log("RateThisAppGuiState - ResetKeys");
	}	


	public static void GotoPlayAppstore()
	{	
	  Jets.LogWarning("RateThisApp - GotoPlayAppstore!");
	  // The rated flag is written before the store is opened, so InitRateThisApp stops counting
	  // even when OpenURL throws.
	  PlayerPrefs.SetString(KeyUserHasRated, "true");
		try 
		{
			Application.OpenURL("market://details?id=" + GlobalGameplaySettings.Values.AppEnvironment.PlaystoreBundleID);
		}
		catch(Exception ex)
		{
			Jets.LogError(ex.Message + ex.StackTrace);
		}
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		InitVisuals();		
	}
	
  public void DirectOpen()
  {
    // Checks only the opt-out flag and the time window, so an already-rated user can still see the
    // dialog this way.
    if(!PlayerPrefs.HasKey(KeyUserDontBother) && CheckLastOpenedTimeStamp())
    {
	    // Invoke calls the method by name 4 seconds later; renaming OpenRateThisAppDialog breaks
	    // this silently.
	    Invoke("OpenRateThisAppDialog", 4f);      
    }
  }
  
	
  public void GotoPreviousState()
  {
    Close(false);
  }
			
		    
  /// <summary>
  /// Inits when to show the rateApp dialog.
  /// </summary>
  public void InitRateThisApp()
	{	
	  if(sessionLocked)
	  {
	    return;
	  }
	  // The lock is set before the flag checks, so a later call in the same session does nothing
	  // even if those checks change.
	  sessionLocked = true;	  

		if(!PlayerPrefs.HasKey(KeyUserHasRated) && !PlayerPrefs.HasKey(KeyUserDontBother))
    {
    	SetOpenAppCount();
    }
	}	
	
	#endregion
	
	
	#region - Private Methods -		
		
	private void InitVisuals()
	{
    this.anim = GetComponent<Animation>();
    this.rectTrans = GetComponent<RectTransform>();
	  var myGameobject = this.gameObject;
	  
	  // Starts hidden; only OpenRateThisAppDialog makes the dialog visible.
	  SetVisible(false);
	  
		var btnRateApp = myGameobject.FindChildByName("r_BtnRateApp");
		UGuiHelper.AddOnClickListener(btnRateApp, OnBtnRateApp, "ButtonBlue", true);		

		var btnRemindLater = myGameobject.FindChildByName("r_BtnRemindLater");
		UGuiHelper.AddOnClickListener(btnRemindLater, OnBtnRemindLater, "ButtonBlue", true);

		var btnDontBother = myGameobject.FindChildByName("r_BtnDontBother");
		UGuiHelper.AddOnClickListener(btnDontBother, OnBtnDontBother, "ButtonBlue", true);
	}
    
  private void OnBtnRemindLater() 
  {
    // Deleting the counter means the user needs three more counted opens before the dialog
    // returns.
    ResetCount();
    Close(false);
    AudioManager.Instance.PlayGoOnButtonSound();
  }
  
  private void OnBtnRateApp() 
  {    
    // The store is opened by WaitForAnimation only after the closing animation ends.
    Close(true);  
    AudioManager.Instance.PlayGoOnButtonSound();    
  }

  private void OnBtnDontBother() 
  {  
    PlayerPrefs.SetString(KeyUserDontBother, "true");
    Close(false); 
    AudioManager.Instance.PlayGoOnButtonSound();     
  }
  
  private void SetOpenAppCount()
  {
    int openAppCount = 0;
    if(PlayerPrefs.HasKey(KeyOpenAppCount))
    {
      openAppCount = PlayerPrefs.GetInt(KeyOpenAppCount);
    }    
    
    // An open made offline, or within 30 minutes of the last showing, is dropped and the stored
    // count stays unchanged.
    if(UserDataManager.OfflineModusEnabled || !CheckLastOpenedTimeStamp())
    {
      return;
    }
    openAppCount++;
    
    Jets.Log("RateThisAppGuiState - SetOpenAppCount: " + openAppCount);
    
    if(openAppCount >= OpenAppTrigger)
    {
      OpenRateThisAppDialog();      
    }
    else
    {
      // The count is saved only below the trigger; on reaching it, OpenRateThisAppDialog deletes
      // the key instead.
      PlayerPrefs.SetInt(KeyOpenAppCount, openAppCount);
    } 
  }
  
  private bool CheckLastOpenedTimeStamp()
  {
    if(PlayerPrefs.HasKey(KeyLastOpenTimeStamp))
    {
      DateTime date;
      if(DateTime.TryParse(PlayerPrefs.GetString(KeyLastOpenTimeStamp), out date))
      {
        // The value is truncated, so 30.9 minutes gives 30, which does not pass the greater-than
        // test.
        int minutes = (int)(DateTime.Now - date).TotalMinutes;
        Jets.Log("Minutes since last RateThisApp open: " +  minutes);
        return minutes > DoNotReopenMinutes;
      }
      else
      {
        Jets.LogError("RateThisApp Parse error! Damn it!");
      }
    }     
    // With no stored stamp, or one that cannot be parsed, the window counts as passed.
    return true;
  }

	private void OpenRateThisAppDialog()
	{
		ResetCount();
		// Stores local time as a culture-formatted string, which CheckLastOpenedTimeStamp reads
		// back with DateTime.TryParse.
		PlayerPrefs.SetString(KeyLastOpenTimeStamp, DateTime.Now.ToString());
    SetVisible(true);     
	  if(this.rectTrans != null)
    {
      // Moving the dialog to the end of its parent's children makes it draw above its siblings.
      this.rectTrans.SetAsLastSibling();
    }
    if(this.anim != null)
    {
		  this.anim.PlayAnimationByPartialName("TransitionIn");
		}
	}

  private void Close(bool gotoPlayStore)
  {
    if(this.anim != null) 
    {		
      this.anim.PlayAnimationByPartialName("TransitionOut");
    }
    StartCoroutine(WaitForAnimation(gotoPlayStore));
  } 
  
  private IEnumerator WaitForAnimation(bool gotoPlayStore)
  {
    // With no Animation component, the loop is skipped and the dialog hides at once.
    while(this.anim != null && this.anim.isPlaying)
    {
      yield return null;
    }
    SetVisible(false);
    if(gotoPlayStore)
    {
      GotoPlayAppstore();  
    }
  }
	
  private void ResetCount()
  {
    Jets.Log("InitRateThisApp - ResetCount");
    if(PlayerPrefs.HasKey(KeyOpenAppCount))
    {
      PlayerPrefs.DeleteKey(KeyOpenAppCount);
    }
  }
	#endregion  
}
