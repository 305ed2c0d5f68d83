/*
 * Shows a banner each time a banner timer expires and, when no mouse press arrives before an
 * inactivity timer expires, an interstitial unless the game panel is on top. Any press resets the
 * inactivity timer. Both timers use a limit of 30 and are rebuilt in Update if they are ever null.
 */
using UnityEngine;
using Dalmevia;


public class AdTimerController : MonoBehaviour
{
    WTimer timer;
    WTimer bannerTimer;
    int limitTime = 30;
    // Use this for initialization
    void Start()
    {
        limitTime = 30;
        timer = new WTimer(limitTime);

        bannerTimer = new WTimer(limitTime);
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilding here means Update still works if it runs before Start or after a timer was
        // cleared.
        if (timer == null)
        {
            limitTime = 30;
            timer = new WTimer(limitTime);
        }

        if (bannerTimer == null)
        {
            limitTime = 30;
            bannerTimer = new WTimer(limitTime);
        }

        if (bannerTimer.IsExpired(true))
        {
            MagicSingleton<SDKManager>.Instance.ShowBanner(1, "main");
        }

        // A press resets the inactivity timer in the same frame, so the expiry check below runs
        // only on frames without a fresh press.
        if (Input.GetMouseButtonDown(0))
        {
            timer.SetTimer(limitTime);
        }
        else
        {
            if (timer.IsExpired(true))
            {
                var gamepanel = V.UIModule().GetPanel<MGamePanel>();
                // The interstitial is skipped while the game panel is the top panel.
                if (!V.UIModule().IsPanelOnTop(gamepanel))
                {
                    MagicSingleton<SDKManager>.Instance.ShowInterstitial("noaction");
                }
            }
        }
    }
}
