/*
 * Shows a comparison between two sets of save data, each an MOldToNewData with level, stars, skins
 * and coin. Open fills a second column of labels (lineX2) from the first argument and a third
 * column (lineX3) from the second. UpdateLanguage fills the first-column captions and the button
 * texts, and the close button closes the panel.
 */
using Dalmevia;
using UnityEngine.UI;
/// <summary>
/// 旧存档转新档
/// </summary>
public class MOldToNewPanel : MPanel
{
    private MoldtonewPanelView MV;

    /// <summary>
    /// Registers under the "oldtonew_panel" resource with 1500 passed to the base constructor.
    /// </summary>
    public MOldToNewPanel()
        : base("oldtonew_panel", 1500)
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MoldtonewPanelView>();
        MV.close_button.onClick.AddListener(OnClose);
    }

   
    public override void UpdateLanguage()
    {
       
        // Only rows 1, 2, 4 and 5 get captions; no row-3 labels are set anywhere in this class.
        MV.line11_text.text = VTools.GetLanguageText(116001);
        MV.line21_text.text = VTools.GetLanguageText(116002);
        MV.line41_text.text = VTools.GetLanguageText(116004);
        MV.line51_text.text = VTools.GetLanguageText(116008);
        
        MV.old_text.text = VTools.GetLanguageText(119001);
        MV.pre_text.text = VTools.GetLanguageText(119002);
        MV.content_text.text = VTools.GetLanguageText(119003);
        MV.close_text.text = VTools.GetLanguageText(119004);
    }

    

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct,  args);
        // The values are written only when exactly two arguments are passed. Each argument is cast
        // with `as`, so it must be an MOldToNewData for its fields to be read.
        if (args != null && args.Length == 2)
        {
            MOldToNewData o_nData = args[0] as MOldToNewData;
            MOldToNewData n_Data = args[1] as MOldToNewData;
            MV.line12_text.text = o_nData.Level.ToString();
            MV.line22_text.text = o_nData.Stars.ToString();
            MV.line42_text.text = o_nData.Skins.ToString();
            MV.line52_text.text = o_nData.Coin.ToString();
            MV.line13_text.text = n_Data.Level.ToString();
            MV.line23_text.text = n_Data.Stars.ToString();
            MV.line43_text.text = n_Data.Skins.ToString();
            MV.line53_text.text = n_Data.Coin.ToString();
        }
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MOldToNewPanel>( );
    }
}
/// <summary>
/// Holds four readonly integers fixed at construction: level, stars, skins and coin.
/// </summary>
public class MOldToNewData
{
    public MOldToNewData(int level,int stars,int skins, int coin)
    {
        Level = level;
        Stars = stars;
        Skins = skins;
        Coin = coin;
    }
    public readonly int Level;
    public readonly int Stars;
    public readonly int Skins;
    public readonly int Coin;
}
