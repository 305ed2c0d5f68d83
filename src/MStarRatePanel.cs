/*
 * Five-star rating prompt. DoStart collects the five star images into an array and binds the star
 * buttons. One to three stars lead only to the thank-you panel; four or five also mark the archive
 * as rated and open the store page. Each choice tweens the chosen stars, blocks input through the
 * canvas group and waits 0.8 s before closing. Closed hides every star and tears the panel down,
 * and Open turns input back on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Dalmevia;

public class MStarRatePanel : MPanel
{
    MSRatePanelView MV;
    /// <summary>
    /// Filled in order from star1 to star5 in DoStart; the rating handlers index it from 0, so
    /// index n-1 holds star n.
    /// </summary>
    Image[] stars = new Image[5];
    public MStarRatePanel() : base("starrate_panel" , MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MSRatePanelView>();

        stars[0] = MV.star1_image;
        stars[1] = MV.star2_image;
        stars[2] = MV.star3_image;
        stars[3] = MV.star4_image;
        stars[4] = MV.star5_image;

        MV.gstar1_button.onClick.AddListener(DontRateONE);
        MV.gstar2_button.onClick.AddListener(DontRateTWO);
        MV.gstar3_button.onClick.AddListener(DontRateTHREE);
        MV.gstar4_button.onClick.AddListener(OnRateFOUR);
        // The fifth button shares the four-star handler, so four and five stars behave the same.
        MV.gstar5_button.onClick.AddListener(OnRateFOUR);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.gstar1_button.onClick.RemoveListener(DontRateONE);
            MV.gstar2_button.onClick.RemoveListener(DontRateTWO);
            MV.gstar3_button.onClick.RemoveListener(DontRateTHREE);
            MV.gstar4_button.onClick.RemoveListener(OnRateFOUR);
            MV.gstar5_button.onClick.RemoveListener(OnRateFOUR);
        }
        base.DoDestroy();
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(101001);

        MV.content_text.text = VTools.GetLanguageText(101002);
        
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct , args);
        canvasGroup.interactable = true;
    }

    public override void Closed()
    {
        // Hiding all five stars resets the display for the next time the panel is shown.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(false);
        }
        base.Closed();
        DoDestroy();
    }

    private void OnClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel(GetType(), false, null);
    }

    private void ClosePanelAndOpenRateURL()
    {
        // Turned off so that further taps during the delay cannot start a second close; Open sets
        // it back to true.
        canvasGroup.interactable = false;
        V.AudioModule().Play(10003);
        // The trailing true makes the delay ignore Time.timeScale, so the close still happens
        // while the game is paused or slowed.
        DOVirtual.DelayedCall(0.8f, delegate
        {
            V.UIModule().ClosePanel(GetType(), false, panel =>
            {
                V.ArchiveModule<MArchiveModule>().IsRate = true;

                MagicSDKUtil.OpenAppStoreURL();
                //打开感谢界面
                V.UIModule().OpenPanel<MThankPanel>();
            });
        }, true);

    }

    private void ClosePanelAndDoNothing()
    {
        canvasGroup.interactable = false;
        V.AudioModule().Play(10003);
        DOVirtual.DelayedCall(0.8f, delegate
        {
            V.UIModule().ClosePanel(GetType(), false, panel =>
            {
                V.UIModule().OpenPanel<MThankPanel>();

            });
        }, true);

    }

    
    private void OnRateFOUR()
    {
        // Tweens stars 1 to 4 to full scale over 0.5 s, which finishes within the 0.8 s delay
        // before the panel closes.
        for (int i = 0; i < 4; i++)
        {
            stars[i].rectTransform.DOScale(Vector3.one, 0.5f);
        }
        ClosePanelAndOpenRateURL();
    }


    private void DontRateONE()
    {
        for (int i = 0; i < 1; i++)
        {
            stars[i].rectTransform.DOScale(Vector3.one, 0.5f);
        }
        ClosePanelAndDoNothing();
    }
    private void DontRateTWO()
    {
        for (int i = 0; i < 2; i++)
        {
            stars[i].rectTransform.DOScale(Vector3.one, 0.5f);
        }
        ClosePanelAndDoNothing();
    }
    private void DontRateTHREE()
    {
        for (int i = 0; i < 3; i++)
        {
            stars[i].rectTransform.DOScale(Vector3.one, 0.5f);
        }
        ClosePanelAndDoNothing();
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }
}
