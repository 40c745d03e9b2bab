/*
 * Declares the in-app store catalog for Soomla. There are four lifetime items that each unlock a
 * game mode and one that removes ads, and each is bought once through the platform market under
 * its own product id and price. GetGoods lists all five, while currencies, currency packs and
 * categories are empty.
 */
using Soomla.Store;

public class BuildyBlocksSoomlaAssets : IStoreAssets {

    /// <summary>
    /// Arguments are display name, description, item id, and a market purchase with its product id
    /// and price.
    /// </summary>
    public static VirtualGood MODE2 = new LifetimeVG(
        "Tower Mode", "Unlocks Tower Mode", "mode2", new PurchaseWithMarket("buildyblocks.mode2", 0.99)
    );

    public static VirtualGood MODE3 = new LifetimeVG(
        "Rail Mode", "Unlocks Rail Mode", "mode3", new PurchaseWithMarket("buildyblocks.mode3", 0.99)
    );

    public static VirtualGood MODE4 = new LifetimeVG(
        "Ladder Mode", "Unlocks Ladder Mode", "mode4", new PurchaseWithMarket("buildyblocks.mode4", 0.99)
    );

    public static VirtualGood MODE0 = new LifetimeVG(
        "Tube Mode", "Unlocks Tube Mode", "mode0", new PurchaseWithMarket("buildyblocks.mode0", 0.99)
    );

    public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
        "No Ads", "No More Ads!", "no_ads", new PurchaseWithMarket("buildyblocks.noads", 1.99)
    );

    /** IStoreAssets **/
    public int GetVersion() {
        return 2;
    }

    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{};
    }

    public VirtualGood[] GetGoods() {
        return new VirtualGood[] {MODE2, MODE3, MODE4, MODE0, NO_ADS_LTVG};
    }

    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[] { };
    }

    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[] { };
    }
}
