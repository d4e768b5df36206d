/*
 * Starts the game, stretches a GUI texture over the screen, forces English as the default
 * language, and on web player builds checks the loaded file name and page host. If either check
 * fails, the browser's top frame is sent to another page and this object is destroyed.
 */
using UnityEngine;

public class HB_FullInit : InitGame
{
    public GUITexture texture;

    override public void Start() 
    {
        base.Start();

        // A negative half-screen offset with full-screen size centres the texture on its anchor;
        // an 800x600 screen gives an inset at (-400,-300) sized 800x600.
        Rect pInsets = new Rect(-Screen.width * 0.5f,
        -Screen.height * 0.5f,
        Screen.width,
        Screen.height);
        texture.pixelInset = pInsets;
        
        VersionInfo.defaultLanguage = "en";
        VersionInfo.defaultLanguageForcedOnLoad = true;

        if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
                    Application.platform == RuntimePlatform.OSXWebPlayer) 
        {

            // Either failed check sets the flag, so the file name and the host must both match for
            // the game to keep running.
            bool siteCheck = false;

            if (Application.srcValue != "WebPlayer.unity3d") 
            {
                siteCheck = true;
            }

            if (!IsInSite(Application.absoluteURL, "flashgamelicense.com")) 
            {
                siteCheck = true;
            }

            if (siteCheck) 
            {
               Application.ExternalEval("top.location.href=\"http://www.flashgamelicense.com/\";");
               Destroy(this.gameObject);
            }
        }
    }

    public bool IsInSite (string src, string site) 
    {
        // With an empty site, the result only says whether src contains a local file prefix.
        if (site == string.Empty) 
        {
            int val1 = src.IndexOf("file:///");

            if (val1 == -1) 
            {
                return false;
            }
            else 
            {
                return true;
            }
        }

        string pos1 = (string)FlashUtils.mySplit(src,"/")[2];
        if (pos1 == null)
        {
            return false;
        }
        int pos2 = pos1.IndexOf(site);
        if (pos2 == -1) 
        {
            return false;
        }
        // Cuts the host from the first match of site, keeps the text before its first dot, and
        // returns true only if that text ends with site.
        pos1 = pos1.Substring(pos2);
        pos1 = (string)FlashUtils.mySplit(pos1,".")[0];
        if (pos1.IndexOf(site) == (pos1.Length - site.Length)) 
        {
            return true;
        }

        return false;
    }
}
