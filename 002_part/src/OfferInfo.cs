/// <summary>
/// Current offer snapshot, inactive until an offer update fills it.
/// </summary>
public class OfferInfo
{
    public bool active = false;
    public BridgeOfferType type = BridgeOfferType.DISABLE;
    public float expiredTime = 0.0f;
    public int id = 0;
    public string data = null;
}
