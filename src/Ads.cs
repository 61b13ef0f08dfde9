/*
 * Shows Unity Ads placements: a plain "video" ad, or a "rewardedVideo" ad whose finished result
 * adds coinReward to the saved "Coins" count and refreshes coinText. The canClick flag blocks
 * repeat requests while an ad is in progress. Each show clears it. It comes back after 15 seconds
 * through an Invoke of SetClick, or at once when a rewarded ad finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public class Ads : MonoBehaviour
{

    public int coinReward;
    public Text coinText;
    bool canClick = true;



    public void ShowAd()
    {
        if (canClick)
        {
            if (Advertisement.IsReady("video"))
            {
                Advertisement.Show("video");
                canClick = false;
                Invoke("SetClick", 15);
            }
            else
            {
                print("ad not ready");
            }
        } 
    }//ShowAd

    public void ShowVideoAd()
    {
        if (canClick)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
                canClick = false;
                Invoke("SetClick", 15);
            }
            else
            {
                print("ad not ready");
            }
        }

    }//ShowVideoAd

    private void HandleShowResult(ShowResult result)
    {
        // Skipped or failed results grant no coins, and canClick then waits for the 15-second
        // timer.
        if (result == ShowResult.Finished)
        {
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + coinReward);
            coinText.text = "" + PlayerPrefs.GetInt("Coins");
            Analytics.instance.UpdateValue("Watched Add");
            canClick = true; 
        }
    }

    void SetClick()
    {
        canClick = true;
    }



}//Class
