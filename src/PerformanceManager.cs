/*
 * Persists across scene loads and chooses the LowMemory or Good quality level at Awake from the
 * summed graphics and system memory. When a state whose class name is in testStateNames becomes
 * active, a coroutine counts frames and picks nextState. That choice is applied only when a GUI
 * state's visibility changes. At that point the static currentState is updated, the resolution may
 * be lowered and a new test started, and StripFX runs on visible GUI states once quality is no
 * longer unchanged.
 */
using UnityEngine;
using System.Collections;

///<summary>
///This class measures the average fps whenever certain states become active and lowers quality when needed
///</summary>
public class PerformanceManager: MonoBehaviour, IStateAware, IGuiStateAware
{
	public enum PerformanceState { unchanged, stripFX, screenRes }
	
	public static PerformanceState currentState { get; private set; }
	public static bool hasLowMemory { get; private set; }
	public static int resolutionChangeCount { get; private set; }
	
	public int memoryMinimumRequired = 768; //MB
	
	private bool fpsTestRunning = false;
	public float fpsTestStartDelay = 2;
	public float fpsTestDuration = 2;
	public float fpsMinimum_StripFX = 40;
	public float fpsMinimum_ChangeRes = 30;
	private PerformanceState nextState;
	
	public string[] testStateNames = {"LoginState", "MainMenuState", "GameSetupGuiState"};
	
	/// <summary>
	/// Caps how many times LowerScreenRes may step down.
	/// </summary>
	public int maxResolutionChangeCount = 2;
	public bool applyVertical = true;
	/// <summary>
	/// Candidate sizes on the axis chosen by applyVertical: height when true, width otherwise.
	/// </summary>
	public int[] possibleResolutions = { 640, 800, 1024, 1280, 1920 };
	
	public static bool CheckLowDetailRequired()
	{
		// True only after at least two resolution drops.
		return currentState == PerformanceState.screenRes && resolutionChangeCount > 1;
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		PerformStartup_Android();
	}

	//IStateAware
	
	public void OnSceneStateChange(BaseState oldState, SceneState newState)
	{
		TestState(newState);
	}
	
	public void OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene)
	{
		TestState(newState);
	}

	public void OnVisualStateChange (BaseState oldState, VisualState newState, bool isNewScene)
	{
		TestState(newState);
	}

	public void OnChildStateChange (BaseState state, bool activated)
	{
		// Child states start a test only on activation.
		if(activated) TestState(state);
	}

	//End IStateAware

	void PerformStartup_Android()
	{
		// Abs makes a negative reported size add its magnitude instead of reducing the total.
		int mem = 
			Mathf.Abs(SystemInfo.graphicsMemorySize) + 
			Mathf.Abs(SystemInfo.systemMemorySize);
		
		if(mem < memoryMinimumRequired)
		{
			Jets.LogWarning("Low memory detected, switching to LowMemory quality setting! [" + mem + " mb]");
			hasLowMemory = true;
			QualitySettings.SetQualityLevel((int)DeviceQualityLevel.LowMemory, true);
		}
		else QualitySettings.SetQualityLevel((int)DeviceQualityLevel.Good, true);
	}

	void TestState(BaseState state)
	{
		if(state == null) return;
		
		// Only one test runs at a time, so states entered during a test are ignored.
		if(!fpsTestRunning && testStateNames != null)
		{
			foreach(string name in testStateNames)
			{
				if(state.GetType().Name == name)
				{
					Jets.LogWarning("START PerformFPSTest: " + name);
					StartCoroutine(PerformFPSTest());
					break;
				}
			}
		}
	}

	IEnumerator PerformFPSTest()
	{
		fpsTestRunning = true;
		if(fpsTestStartDelay > 0f) yield return new WaitForSeconds(fpsTestStartDelay);
		
		float timestamp = Time.realtimeSinceStartup;
		float totalFrames = 0;
		// At the default 2 s, 100 frames gives 50 fps and leaves nextState as it was. 70 frames
		// gives 35 fps, which is stripFX. 50 frames gives 25 fps, which meets both conditions, and
		// screenRes wins because it is assigned last.
		while(Time.realtimeSinceStartup <= timestamp + fpsTestDuration)
		{
			totalFrames++;
			yield return null;
		}

		float avFPS = totalFrames / fpsTestDuration;
		if(avFPS < fpsMinimum_StripFX) nextState = PerformanceState.stripFX;
		if(avFPS < fpsMinimum_ChangeRes) nextState = PerformanceState.screenRes;
		fpsTestRunning = false;
		
		Jets.Log("PerformFPSTest complete: " + avFPS + "fps [" + totalFrames + " total]. Next state: " + nextState.ToString());
	}

	void ApplyNextPerformanceState()
	{
		// Returning early skips unloading and resizing, but the caller still strips effects when
		// currentState is not unchanged.
		if(currentState == nextState) return;

		currentState = nextState;
		if(hasLowMemory)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		
		if(nextState == PerformanceState.screenRes)
		{
			LowerScreenRes();
			// Retesting lets a further drop be queued for the next GUI visibility change, up to
			// maxResolutionChangeCount.
			StartCoroutine(PerformFPSTest());
		}
	}

	void LowerScreenRes()
	{
		if(possibleResolutions == null || possibleResolutions.Length <= 1 || resolutionChangeCount >= maxResolutionChangeCount) return;

		// Sorts ascending in place, so the inspector order does not matter. Height 1080 with the
		// defaults first reaches 1280, so it becomes 1024 with width 1920/1080*1024 ≈ 1820. Sizes
		// above the largest entry, and at or below the smallest, are left unchanged.
		System.Array.Sort(possibleResolutions, (int a, int b) => { return a.CompareTo(b); });
		int refRes = applyVertical ? Screen.height : Screen.width;

		for(int i = 1, l = possibleResolutions.Length; i < l; i++)
		{
			if(refRes <= possibleResolutions[i] && refRes > possibleResolutions[i - 1])
			{
				int newRes = possibleResolutions[i - 1];
				int prevWidth = Screen.width;
				int prevHeight = Screen.height;
				
				// Keeps the current aspect ratio by scaling the other axis. The false argument
				// requests windowed mode.
				if(applyVertical) Screen.SetResolution((int)((float)Screen.width / (float)Screen.height * newRes), newRes, false);
				else Screen.SetResolution(newRes, (int)((float)Screen.height / (float)Screen.width * newRes), false);
				
				resolutionChangeCount++;
				Jets.LogWarning("CHANGED RESOLUTION FROM: [" + prevWidth + " x " + prevHeight + "] TO: [" + Screen.width + " x " + Screen.height + "] @ newRest: " + newRes);
				break;
			}
		}
	}

	//Method here to avoid overwriting core method call
	public void OnGuiStateVisibilityChange(GuiState state, bool visible)
	{
		// Runs first so that the check below sees the state the last test chose.
		ApplyNextPerformanceState();
		if(state != null && visible && currentState != PerformanceState.unchanged) StripFX(state);
	}

	/// <summary>
	/// Does nothing in the base class and is meant to be overridden.
	/// </summary>
	protected virtual void StripFX(BaseState guiState)
	{
		
	}
}
