using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Dalmevia;

/// <summary>
/// Generic notice dialog with two images, a title and a body, all taken from an MUPanelArgs passed
/// to Open.
/// </summary>
public class MUploadPanel : MPanel
{
    private MUploadPanelView MV;
    private MUPanelArgs _args;

    public MUploadPanel() : base("upload_panel")
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MUploadPanelView>();
        MV.close_button.onClick.AddListener(OnClose);
    }

    
    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        // Open expects an MUPanelArgs as the first argument; a missing or different first argument
        // leaves _args null and the next line throws.
        _args = args[0] as MUPanelArgs;

        MV.left_image.sprite = _args.leftSprite;
        MV.right_image.sprite = _args.rightSprite;

        MV.title_text.text = _args.titleStr;
        MV.content_text.text = _args.contentStr;
    }

    private void OnClose()
    {
        // The callback runs before the panel closes, so it sees the dialog still open.
        if (_args.getAction != null) _args.getAction();
        V.UIModule().ClosePanel<MUploadPanel>();
    }
}

/// <summary>
/// Holds the content for MUploadPanel; getAction may be null and is then skipped on close.
/// </summary>
public class MUPanelArgs
{
    public Sprite leftSprite;
    public Sprite rightSprite;
    public string titleStr;
    public string contentStr;

    public Action getAction;

    public MUPanelArgs(Sprite leftSprite , Sprite rightSprite , string titleStr ,string contentStr , Action getAction)
    {
        this.leftSprite = leftSprite;
        this.rightSprite = rightSprite;
        this.titleStr = titleStr;
        this.contentStr = contentStr;
        this.getAction = getAction;
    }
    
}
