/// <summary>
/// Turns gameplay numbers into colon-separated analytics event names, and holds shared name
/// constants for carts, currencies and item types.
/// </summary>
public class AnalyticTranslator
{
	// Cart description
	public const string CART_GAMEPLAY = "GameplayCart";
	public const string CART_CURRENCY = "CurrencyCart";
	public const string CART_CUSTOMIZATION = "CustomizationCart";
	public const string CART_UNKNOWN = "UnknownCart";

	//Currency description.
	public const string CURRENCY_COIN = "Coin";
	public const string CURRENCY_DIAMOND = "Diamond";

    //Item description
    public const string ITEM_TYPE_TRICK = "Trick";
    public const string ITEM_TYPE_UPGRADE = "Upgrade";
    public const string ITEM_TYPE_COSTUME = "Costume";
    public const string ITEM_TYPE_BIKE = "Costume";
    public const string ITEM_TYPE_CURRENCY = "Currency";
    public const string ITEM_TYPE_UNKNOWN = "Unknown";
    public const string ITEM_TYPE_BOOSTER = "Booster";
    public const string ITEM_UPGRADE_ENERGY = "Energy";
    public const string ITEM_UPGRADE_SCORE = "SCore";

    /// <summary>
    /// Buckets a score-item count into one of nine targets by testing thresholds from highest to
    /// lowest, and the first match wins. The upper buckets use strict greater-than and the lower
    /// ones greater-or-equal. So 3700 gives "Score:Target8", 3701 gives "Score:Target9", 700 gives
    /// "Score:Target4", and zero or negative counts give "Score:Target1".
    /// </summary>
    public static string TranslateScoreItem(int scoreItemCount)
	{
		string scoreDesc = "Score:Target";
		if (scoreItemCount > 3700)
		{
			scoreDesc += 9;
		}
		else if (scoreItemCount > 2900)
		{
			scoreDesc += 8;
		}
		else if (scoreItemCount > 2200)
		{
			scoreDesc += 7;
		}
		else if (scoreItemCount > 1600)
		{
			scoreDesc += 6;
		}
		else if (scoreItemCount > 1100)
		{
			scoreDesc += 5;
		}
		else if (scoreItemCount >= 700)
		{
			scoreDesc += 4;
		}
		else if (scoreItemCount >= 400)
		{
			scoreDesc += 3;
		}
		else if (scoreItemCount >= 200)
		{
			scoreDesc += 2;
		}
		else
		{
			scoreDesc += 1;
		}
		return scoreDesc;
	}

    public static string TranslateLevel(int level)
    {
        // Example: 3 becomes "Level:3".
        return "Level:" + level;
    }

    public static string TranslateStage(int stage)
    {
        return "Stage:" + stage;
    }
	
}
