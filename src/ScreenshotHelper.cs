/*
 * Captures a screenshot into the persistent data folder, waits until the file is fully written,
 * and posts it with the current user's id to a backend upload endpoint. On success it opens a
 * feedback web page built from the server reply and details of the device. MakeScreenshotAndUpload
 * is a coroutine and must be run with StartCoroutine. It reports the outcome through the optional
 * callback before the page is opened. Both methods look up the UserDataManager in the scene and
 * expect it and its current user to exist.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

public class ScreenshotHelper {

    const string screenshotName = "Screenshot.png";

    public static IEnumerator MakeScreenshotAndUpload(ValidationDelegate callback)
    {
        var totalScreenshotUrl = Application.persistentDataPath + "/" + screenshotName;
        Jets.Log("Checking : " + totalScreenshotUrl);

        // Any old file is deleted first, so the wait below ends only once the new capture exists.
        if (PersistenceHelper.CheckPersistentDataPath(screenshotName))
        {
            Jets.Log("Previous screenshot found deleting");
            var binaryImageOld = File.ReadAllBytes(totalScreenshotUrl);
            Jets.Log("Binary image old: " + binaryImageOld.Length);
            File.Delete(totalScreenshotUrl);
        }

        Jets.Log("Capturing screenshot");
        Application.CaptureScreenshot(screenshotName);


        while (!PersistenceHelper.CheckPersistentDataPath(screenshotName))
        {
            yield return new WaitForEndOfFrame();
        }

        Jets.Log("Screenshot saved!!!");
        var binaryImage = File.ReadAllBytes(totalScreenshotUrl);
        var isGrowing = true;

        // The file can exist before it is fully written, so it is re-read every frame until its
        // size stops growing. For example, reads of 1200, 3400 and 3400 bytes end the loop with
        // the 3400-byte copy.
        while (isGrowing)
        {
            yield return new WaitForEndOfFrame(); ;
            var newbinary = File.ReadAllBytes(totalScreenshotUrl);
            Jets.Log("newbinary size "+ newbinary.Length);
            if (newbinary.Length > binaryImage.Length)
            {
                isGrowing = true;
                binaryImage = newbinary;
            }
            else
                isGrowing = false;
        }
        Jets.Log("Binary image: " + binaryImage.Length); 
		UserDataManager userdata = Object.FindObjectOfType<UserDataManager> ();

        WWWForm postForm = new WWWForm();
        postForm.AddBinaryData("screenshot", binaryImage, screenshotName, "image/png");
		postForm.AddField ("userHash", userdata.currentUser.localUserId);

        // Create a download object
        Jets.Log("Contacting: http://jetsbackend.example/php/screenshotUpload.php");
        WWW upload = new WWW("http://jetsbackend.example/php/screenshotUpload.php", postForm);

        // Wait until the download is done
        yield return upload;
        Jets.Log("Data transfer completed: " + upload.isDone);
        if (upload.error == null)
        {
            Jets.Log(upload.text);
            // Success is reported before the reply is parsed, so the callback sees success even if
            // the reply cannot be turned into a page address.
            FireCallback(callback, true, string.Empty);
            ParseNewIdAndOpenUrl(upload.text);
        }
        else
        {
            Jets.Log("ERROR during upload: " + upload.error);
            FireCallback(callback, false, "Error during upload");
        }
    }

    private static void FireCallback(ValidationDelegate callback, bool succesfull, string reason)
    {
        if (callback != null)
            callback(succesfull, reason);
    }

    /// <summary>
    /// Expects the reply to be a JSON object with a new_name field. Each query value is URL-escaped
    /// before it is appended to the page address.
    /// </summary>
    private static void ParseNewIdAndOpenUrl(string jsonstring)
    {
        UserDataManager userdata = Object.FindObjectOfType<UserDataManager>();
        JObject imageResult = JsonConvert.DeserializeObject<JObject>(jsonstring);
        Jets.Log(imageResult["new_name"]);
        Jets.Log(SystemInfo.deviceModel);
        Jets.Log(SystemInfo.operatingSystem);

        var deviceModel = WWW.EscapeURL(SystemInfo.deviceModel);
        var OS = WWW.EscapeURL(SystemInfo.operatingSystem);
        var screenshot = WWW.EscapeURL(imageResult["new_name"].ToString()); 
        var userhash = WWW.EscapeURL(userdata.currentUser.localUserId);

        var openUrl = "http://jetsbackend.example/feedback/?model=" + deviceModel + "&os=" + OS + "&screenshot=" + screenshot + "&user_hash=" + userhash;
        Jets.Log("Url to open: " + openUrl);
        Application.OpenURL(openUrl);
    }
}
