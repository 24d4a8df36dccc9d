/*
 * Holds the entry screen until asset preloaders finish and remote gameplay settings arrive or time
 * out, then switches to LoginState. Awake starts a coroutine that polls the preloaders and scales
 * a load bar. Start fetches the managers, starts the settings download and starts LoadMainMenu,
 * which polls both wait flags every frame. Each flag is cleared by its own path. isTimedOut makes
 * a late settings response get logged and then ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class EntryState : VisualState
{
    private bool waitForAssetsPreload = true;
    private bool waitForSettingsDownload = true;
    private bool isTimedOut = false;

    private BackendManager backendManager;
    private UserDataManager userDataManager;

    // Initialize State
    void Awake()
    {
        JetsAssetPreloader[] preloaders = GameObject.FindObjectsOfType<JetsAssetPreloader>();
        // With no preloaders in the scene, the asset wait is skipped entirely.
        if (preloaders == null || preloaders.Length == 0)
        {
            waitForAssetsPreload = false;
        }
        else
        {
            StartCoroutine(WaitForAssetPreloaders(preloaders));
        }
    }

    // Load
    void Start()
    {
        backendManager = stateManager.ManagerSystem.Get<BackendManager>();
        userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();

        if (ApplicationGlobals.UseRemoteGlobalGameplaySettings)
        {
            LoadGlobalGameplaySettings();
        }
        else
        {
            waitForSettingsDownload = false;
        }

        StartCoroutine(LoadMainMenu());
    }

    private IEnumerator WaitForAssetPreloaders(JetsAssetPreloader[] preloaders)
    {
        GameObject uiBar = GameObject.Find("r_LoadBar");
        if (uiBar != null)
        {
            // The bar stays hidden unless a later poll finds a loader still incomplete.
            uiBar.SetActive(false);
        }

        while (true)
        {
            bool finished = true;
            float progress = 0;

            foreach (JetsAssetPreloader loader in preloaders)
            {
                // Progress is added before the completion check, and the loop stops at the first
                // incomplete loader. With two loaders at 1 (complete) and 0.4, the sum is 1.4 / 2
                // = 0.7.
                progress += loader.progress;

                if (!loader.isComplete)
                {
                    finished = false;
                    break;
                }
            }

            progress = Mathf.Clamp01(progress / preloaders.Length);

            if (!finished)
            {
                if (uiBar != null)
                {
                    uiBar.SetActive(true);
                    // Only the x-scale carries progress, which is clamped to the range 0 to 1.
                    uiBar.transform.localScale = new Vector3(progress, 1, 1);
                }
                yield return null;
            }
            else
            {
                waitForAssetsPreload = false;
                break;
            }
        }
    }

    private IEnumerator LoadMainMenu()
    {
        if (userDataManager == null)
        {
            // Without a UserDataManager this coroutine ends, and the scene change never happens.
            yield break;
        }

        while (waitForSettingsDownload || waitForAssetsPreload)
        {
            yield return null;
        }

        GotoNextScene();
    }

    private void GotoNextScene()
    {
        stateManager.SetState<LoginState>();
    }

    private void LoadGlobalGameplaySettings()
    {
        // A copy saved on disk is applied first, so settings exist even if the download fails or
        // times out.
        string backupXml = GlobalGameplaySettings.LoadFromDisk();
        if (!string.IsNullOrEmpty(backupXml))
        {
            GlobalGameplaySettings.SetXML(backupXml);
        }

        if (backendManager != null)
        {
            backendManager.GetGlobalGameplaySettings("1.0.0", OnSettingsDownloadComplete);
            // WaitForTimeOut is called by name after 5 seconds. If the response has not arrived by
            // then, the download wait is cleared.
            Invoke("WaitForTimeOut", 5);
        }
        else
        {
            waitForSettingsDownload = false;
            Jets.LogError("Cannot load global gameplay settings because there is no backend manager");
        }
    }

    private void OnSettingsDownloadComplete(BackendManager.ResponseType responseType, object responseData)
    {
        if (isTimedOut)
        {
            Jets.LogError("LoadGlobalGameplaySettings TIMEOUT! " + responseType);
            return;
        }

        // The flag is cleared before any parsing, so failed or malformed responses still let the
        // menu load, using the settings from disk.
        waitForSettingsDownload = false;

        if (responseData == null)
        {
            Jets.LogError("GetGlobalGameplaySettings error: Response data null!");
        }
        else if(responseType == BackendManager.ResponseType.Data && responseData is Newtonsoft.Json.Linq.JObject)
        {
            Newtonsoft.Json.Linq.JObject m = (Newtonsoft.Json.Linq.JObject)responseData;

            string xml = null;
            try
            {
                // The "data" field holds Base64 text, which is decoded as UTF-8 into the settings
                // XML.
                var base64String = m["data"].ToString();
                var base64EncodedBytes = System.Convert.FromBase64String(base64String);
                xml = Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception e) { Jets.LogError("GetGlobalGameplaySettings BASE-64: " + e.Message + "\n" + e.StackTrace); return; }

            string version = m["data_version"].ToString();

            if (string.IsNullOrEmpty(xml))
            {
                Jets.LogError("GetGlobalGameplaySettings parse error: XML null or empty: " + xml);
            }
            else
            {
                try
                {
                    GlobalGameplaySettings.SetXML(xml);
                    // The XML is saved to disk only after SetXML succeeds, which becomes the
                    // backup read on the next start.
                    GlobalGameplaySettings.StoreToDisk(xml);
                    Jets.LogWarning("GlobalGameplaySettings Loaded with version: " + version + ", app version: 1.0.0");
                }
                catch (Exception e)
                {
                    Jets.LogError("GetGlobalGameplaySettings ERROR CATCH: " + e.Message + "\n" + e.StackTrace);
                }
            }
        }
        else
        {
            Jets.LogError("GetGlobalGameplaySettings response error: " + responseType + ", type: " + responseData.GetType().Name);
        }
    }

    private void WaitForTimeOut()
    {
        // Once the response has cleared the flag, this does nothing.
        if (waitForSettingsDownload)
        {
            waitForSettingsDownload = false;
            isTimedOut = true;
        }
    }
}
