/// <summary>
/// Keeps the cross-promotion offers; the last list known is the one GameDataManager stores in the app's data folder.
/// </summary>
public class CrosspromotionManager
{
    public delegate void OnCrosspromotionInfoDownloadedHandler(PromotionInfoList promotionInfoList);
    public event OnCrosspromotionInfoDownloadedHandler OnCrosspromotionInfoDownloaded;

    public const string PromotionInfoFileName = "crosspromotion.dat";

    private static CrosspromotionManager instance = null;

    public static CrosspromotionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CrosspromotionManager();
            }
            return instance;
        }
    }

    public PromotionInfoList GetCurrentPromotionInfo()
    {
        return GameDataManager.LoadPromotionInfoListFromFile(GameDataManager.GetPathForFile(PromotionInfoFileName));
    }
}
