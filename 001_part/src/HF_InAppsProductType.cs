/// <summary>
/// The products sold in the store: the packs, and the packs on offer.
/// </summary>
public enum HF_InAppsProductType
{
    PackAmerica,
    PackEurope,
    PackAsia,
    PackAfrica,
    PackAustralia,
    PackAfricaOffer,
    PackAustraliaOffer
}
