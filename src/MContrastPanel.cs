/*
 * Shows two sets of progress figures side by side (level, stars, cups, skins and diamonds) and
 * lets the player pick one. Open takes two MContrastData: the first fills the second column and
 * answers the left button, and the second fills the third column and answers the right button. The
 * buttons only invoke the chosen callback and do not close the panel. Closed drops both data
 * references.
 */
using System;
using UnityEngine;
using Dalmevia;

public class MContrastPanel : MPanel
{

    MContrastPanelView MV;
	
	private MContrastData data1;
	private MContrastData data2;

    public MContrastPanel() : base("contrast_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MContrastPanelView>();

        MV.left_button.onClick.AddListener(OnUseCloudData);
        MV.right_button.onClick.AddListener(OnUseLocalData);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.left_button.onClick.RemoveAllListeners();
            MV.right_button.onClick.RemoveAllListeners();
        }
        base.DoDestroy();
    }

    public override void UpdateLanguage()
    {
        // Labels come from the language table by id: the first column holds row labels, and the
        // other two columns hold the values set in Open.
        MV.line11_text.text = VTools.GetLanguageText(116001);
        MV.line21_text.text = VTools.GetLanguageText(116002);
        MV.line31_text.text = VTools.GetLanguageText(116003);
        MV.line41_text.text = VTools.GetLanguageText(116004);
        MV.line51_text.text = VTools.GetLanguageText(116008);
        MV.cloud_text.text = VTools.GetLanguageText(116009);
        MV.local_text.text = VTools.GetLanguageText(116010);
        MV.content_text.text = VTools.GetLanguageText(116011);
        MV.left_text.text = VTools.GetLanguageText(116012);
        MV.right_text.text = VTools.GetLanguageText(116013);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
	
		// Both arguments are required and must be MContrastData; a missing or mistyped one fails
		// here, and a null field makes the reads below throw.
		data1 = args[0] as MContrastData;
		data2 = args[1] as MContrastData;
		
		MV.line12_text.text = data1.level.ToString();
		MV.line13_text.text = data2.level.ToString();
		
		MV.line22_text.text = data1.star.ToString();
		MV.line23_text.text = data2.star.ToString();
		
		MV.line32_text.text = data1.cup.ToString();
		MV.line33_text.text = data2.cup.ToString();
		
		MV.line42_text.text = data1.skin.ToString();
		MV.line43_text.text = data2.skin.ToString();
		
		MV.line52_text.text = data1.diamond.ToString();
		MV.line53_text.text = data2.diamond.ToString();
    }

	public override void Close(bool direct = false)
	{
		base.Close(direct);
	}

	public override void Closed()
	{
		base.Closed();
		
		// Cleared once the panel has closed, so the button handlers only act on data given by the
		// next Open.
		data1 = null;
		data2 = null;
	}

    void OnUseCloudData()
    {
		// With a null callback, the button does nothing.
		if (data1.onAct != null)
        {
			data1.onAct();
		}
    }

    void OnUseLocalData()
    {
		if (data2.onAct != null)
        {
			data2.onAct();
		}
    }
	
}

public class MContrastData
{
	public readonly int level;
	public readonly int star;
	public readonly int cup;
	public readonly int skin;
	public readonly int diamond;
	public readonly Action onAct;
	
	public MContrastData(int level, int star, int cup, int skin, int diamond, Action onAct)
	{
		this.level = level;
		this.star = star;
		this.cup = cup;
		this.skin = skin;
		this.diamond = diamond;
		this.onAct = onAct;
	}
}
