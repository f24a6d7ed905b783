/*
 * Opens social and privacy pages in the browser. Once per app run, it tries to replace their
 * built-in addresses with ones downloaded as JSON from jsonUrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Info : MonoBehaviour
{
    public string jsonUrl = "";
    private static string facebook = "https://www.facebook.com/examplestudio.page";
    private static string youtube = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
    private static string instagram = "https://www.instagram.com/examplestudiogames";
    private static string privacyPolicy = "https://sites.google.com/view/examplestudio-privacypolicy/home";

    /// <summary>
    /// Static, so a successful download lasts across scene loads and later Start calls skip the
    /// request.
    /// </summary>
    private static bool isCached;

    void Start()
    {
        // With no connection the built-in addresses stay in use, and the next Info to start tries
        // again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            return;
        }

        if (!isCached)
        {
            StartCoroutine(LoadLinks());
        }
        
    }

    public void Facebook()
    {
        Application.OpenURL(facebook);
    }

    public void Youtube()
    {
        Application.OpenURL(youtube);
    }

    public void Instagram()
    {
        Application.OpenURL(instagram);
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL(privacyPolicy);
    }

    IEnumerator LoadLinks()
    {
        Debug.Log("load links");
        using UnityWebRequest www = UnityWebRequest.Get(jsonUrl);
        yield return www.SendWebRequest();

        // After a failed request isCached stays false, so the next Start retries.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            // JsonUtility fills Links by field name. All four addresses are replaced together, and
            // only when parsing returns an object.
            var links = JsonUtility.FromJson<Links>(www.downloadHandler.text);

            if (links != null)
            {
                facebook = links.facebook;
                youtube = links.youtube;
                instagram = links.instagram;
                privacyPolicy = links.privacyPolicy;
                isCached = true;
            }   
        }
    }
}
