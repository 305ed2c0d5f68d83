/// <summary>
/// Image key strings in which each constant's value is exactly its own name. Renaming a constant
/// without also changing its string leaves lookups on the old text.
/// </summary>
public static class MImageKey
{
    public const string img_regret_expression = "img_regret_expression";
    public const string img_arrow_a = "img_arrow_a";
    public const string img_arrow_b = "img_arrow_b";
    public const string icon_next = "icon_next";
    public const string icon_replay = "icon_replay";
    public const string img_box_bottom = "img_box_bottom";
    public const string img_nike_dikuang = "img_nike_dikuang";

    /// <summary>
    /// The last two keys drop "shop" and so break the img_shop_diamond pattern.
    /// </summary>
    public const string img_shop_diamond1 = "img_shop_diamond1";
    public const string img_shop_diamond2 = "img_shop_diamond2";
    public const string img_shop_diamond3 = "img_shop_diamond3";
    public const string img_shop_diamond4 = "img_shop_diamond4";
    public const string img_diamond_5 = "img_diamond_5";
    public const string img_diamond_best = "img_diamond_best";


}
