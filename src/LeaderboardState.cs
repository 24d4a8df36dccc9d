using UnityEngine;

/// <summary>
/// Open activates only when the state is not already open, so repeated calls activate once. Close
/// always deactivates, whether or not it was open.
/// </summary>
public class LeaderboardState : GuiState
{
    /********************/
	/* private variables */
	/********************/
    bool isOpen=false;


   /****************/
   /* public methods */
   /****************/
    protected override void OnActivate() {
		// Remember to call base.OnActivate.
		base.OnActivate();
        Jets.Log("Active leaderboard");
        
	}
    
   /*************************/
   /* Button event handling */
   /*************************/
   void goBackMainMenu(){
       Close();
   }
	/// <summary>
	/// Callback that gets called when the user selects the back button.
	/// </summary>
	private void OnBackButtonClicked(GameObject gameObject) {
        Jets.Log("Click back to main menu");
		Close();
	}
	internal void Open(){
		if(!isOpen){
            isOpen=true;
            Activate();
		}
	}
	internal void Close(){
        isOpen=false;
        Deactivate();
	}

    void LateDeactivate(){
        isOpen=false;
		Deactivate();
    }
}
