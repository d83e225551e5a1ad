/*
 * Maps an item id string to an item type using a fixed table of known ids. GetItemType drops
 * anything from the first colon onward, then walks the table in order. It returns the type of the
 * first entry whose id list holds an exact, case-sensitive match, and Other if none does.
 */
using System.Linq;

public class HF_ItemTypes
{
    public class HF_ItemType
    {
        public HF_Combined.ItemTypes Type;
        public string[] IDs;

        public HF_ItemType(HF_Combined.ItemTypes type, string[] ids)
        {
            Type = type;
            IDs = ids;
        }
    }

    public static readonly HF_ItemType[] ItemTypes = new HF_ItemType[]
    {
        new HF_ItemType(HF_Combined.ItemTypes.Catalogue, new string[] { "booklet" }),
        new HF_ItemType(HF_Combined.ItemTypes.Drink, new string[] { "glass", "cup", "coffee", "juice", "tea", "drink", "bottle", "bottle_aloe", "chinaredtea", "chinagreentea", "yellow", "green", "cocoa", "greendrink", "yellowdrink" }),
        new HF_ItemType(HF_Combined.ItemTypes.Parfume, new string[] { "PremiumRed", "PremiumBlue" }),
        new HF_ItemType(HF_Combined.ItemTypes.Headphones, new string[] { "headphones", "headphone" }),
        new HF_ItemType(HF_Combined.ItemTypes.SleepMask, new string[] { "sleepmask", "mask" }),
        new HF_ItemType(HF_Combined.ItemTypes.Souvenir, new string[] { "PremiumSouvenir" }),
        new HF_ItemType(HF_Combined.ItemTypes.Toy, new string[] { "toy", "tigger" }),
        new HF_ItemType(HF_Combined.ItemTypes.Tablet, new string[] { "tablet", "gamepad", "gamepads" }),
        new HF_ItemType(HF_Combined.ItemTypes.Watch, new string[] { "PremiumWatches" }),
    };

    public static HF_Combined.ItemTypes GetItemType(string id)
    {
        // For example "cup:2" becomes "cup" and maps to Drink, while "Cup" maps to Other.
        if (id.Contains(':'))
        {
            id = id.Split(':')[0];
        }

        HF_ItemType itemType;

        for (int i = 0; i < ItemTypes.Length; i++)
        {
            itemType = ItemTypes[i];

            if (itemType.IDs.Contains(id))
            {
                return itemType.Type;
            }
        }

        return HF_Combined.ItemTypes.Other;
    }
}
