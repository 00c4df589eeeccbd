/*
 * Static lookup tables mapping product keys to store product IDs, with helpers that translate
 * between them. Each helper scans its table row by row with case-sensitive string equality,
 * returns the paired column of the first matching row, and returns its input unchanged when
 * nothing matches.
 */
using UnityEngine;

public class GoogleProductData {

  /// <summary>
  /// Each row holds three columns: key, store product ID, and the "managed" or "unmanaged" type.
  /// GetValueFromKey reads column 0 to column 1, and GetTypeFromKey reads column 1 to column 2.
  /// </summary>
  public static string[ , ] GoogleIAPIds = new string[ , ] { {"BTCash_3_en", "btcash_3", "unmanaged"}, {"BTCash_2_en", "btcash_2", "unmanaged"}, {"BTGold_2_en", "btgold_2_en", "unmanaged"}, {"BTGold_5_en", "btgold_5_en", "unmanaged"}, {"BTCash_6_en", "btcash_6_en", "unmanaged"}, {"BTGold_4_en", "btgold_4_en", "unmanaged"}, {"PH_BTCash_2_en", "ph_btcash_2_en", "unmanaged"}, {"PH_BTCash_3_en", "ph_btcash_3_en", "unmanaged"}, {"PH_Cash_1", "ph_cash_1", "unmanaged"}, {"PH_Cash_2", "ph_cash_2", "unmanaged"}, {"PH_Cash_3", "ph_cash_3", "unmanaged"}, {"PH_Cash_4", "ph_cash_4", "unmanaged"}, {"PH_Cash_5", "ph_cash_5", "unmanaged"}, {"PH_Cash_6", "ph_cash_6", "unmanaged"}, {"PH_BTGold_2_en", "ph_btgold_2_en", "unmanaged"}, {"PH_BTGold_5_en", "ph_btgold_5_en", "unmanaged"}, {"PH_BTCash_6_en", "ph_btcash_6_en", "unmanaged"}, {"PH_Gold_1", "ph_gold_1", "unmanaged"}, {"PH_Gold_2", "ph_gold_2", "unmanaged"}, {"PH_Gold_3", "ph_gold_3", "unmanaged"}, {"PH_Gold_4", "ph_gold_4", "unmanaged"}, {"PH_Gold_5", "ph_gold_5", "unmanaged"}, {"PH_BTGold_4_en", "ph_btgold_4_en", "unmanaged"}, {"PH_BTCash_1_en", "ph_btcash_1_en", "unmanaged"}, {"PH_BTGold_1_en", "ph_btgold_1_en", "unmanaged"}, {"PH_BTCash_5_en", "ph_btcash_5_en", "unmanaged"}, {"PH_BTGold_3_en", "ph_btgold_3_en", "unmanaged"}, {"PH_BTCash_4_en", "ph_btcash_4_en", "unmanaged"}, {"BTCash_1_en", "btcash_1_en", "unmanaged"}, {"BTGold_6_en", "btgold_6_en", "unmanaged"}, {"BTGold_1_en", "btgold_1_en", "unmanaged"}, {"BTCash_5_en", "btcash_5_en", "unmanaged"}, {"PH_VIPUpsell_2_en", "ph_vipupsell_2_en", "unmanaged"}, {"BTGold_3_en", "btgold_3_en", "unmanaged"}, {"BTCash_4_en", "btcash_4_en", "unmanaged"}, {"PH_Welcome_1_en", "ph_welcome_1_en", "unmanaged"}, {"BTRemoveEnergy_1_en", "bt_remove_energy_1_en", "managed"}  } ;

  /// <summary>
  /// Two columns per row, key and store product ID, which GetFuseBoxxKey reads in reverse.
  /// </summary>
  public static string[ , ] FuseBoxxIAPIds = new string[ , ] { {"BTCash_3_en", "btcash_3"}, {"BTCash_2_en", "btcash_2"}, {"BTGold_2_en", "btgold_2_en"}, {"BTGold_5_en", "btgold_5_en"}, {"BTCash_6_en", "btcash_6_en"}, {"BTGold_4_en", "btgold_4_en"}, {"PH_BTCash_2_en", "ph_btcash_2_en"}, {"PH_BTCash_3_en", "ph_btcash_3_en"}, {"PH_Cash_1", "ph_cash_1"}, {"PH_Cash_2", "ph_cash_2"}, {"PH_Cash_3", "ph_cash_3"}, {"PH_Cash_4", "ph_cash_4"}, {"PH_Cash_5", "ph_cash_5"}, {"PH_Cash_6", "ph_cash_6"}, {"PH_BTGold_2_en", "ph_btgold_2_en"}, {"PH_BTGold_5_en", "ph_btgold_5_en"}, {"PH_BTCash_6_en", "ph_btcash_6_en"}, {"PH_Gold_1", "ph_gold_1"}, {"PH_Gold_2", "ph_gold_2"}, {"PH_Gold_3", "ph_gold_3"}, {"PH_Gold_4", "ph_gold_4"}, {"PH_Gold_5", "ph_gold_5"}, {"PH_BTGold_4_en", "ph_btgold_4_en"}, {"PH_BTCash_1_en", "ph_btcash_1_en"}, {"PH_BTGold_1_en", "ph_btgold_1_en"}, {"PH_BTCash_5_en", "ph_btcash_5_en"}, {"PH_BTGold_3_en", "ph_btgold_3_en"}, {"PH_BTCash_4_en", "ph_btcash_4_en"}, {"BTCash_1_en", "btcash_1_en"}, {"BTGold_6_en", "btgold_6_en"}, {"BTGold_1_en", "btgold_1_en"}, {"BTCash_5_en", "btcash_5_en"}, {"PH_VIPUpsell_2_en", "ph_vipupsell_2_en"}, {"BTGold_3_en", "btgold_3_en"}, {"BTCash_4_en", "btcash_4_en"}, {"PH_Welcome_1_en", "ph_welcome_1_en"}, {"BTRemoveEnergy_1_en", "bt_remove_energy_1_en"}  } ;

  public static string GetValueFromKey(string key)
  {
    // Length counts every element of the 2D array, so dividing by the three columns gives the row
    // count: 111 elements give 37 rows.
    for (int i = 0; (i < (GoogleIAPIds.Length / 3)); i = (i + 1))
    {
      if (GoogleIAPIds[i, 0].ToString().Equals(key))
      {
        return GoogleIAPIds[i,1].ToString();
      }
    }
    // An unmatched key passes through, so "Other" returns "Other".
    return key;
  }

  public static string GetTypeFromKey(string key)
  {
    for (int i = 0; (i < (GoogleIAPIds.Length / 3)); i = (i + 1))
    {
      // Matches on the store ID column, not the key column: "bt_remove_energy_1_en" yields
      // "managed", while "BTRemoveEnergy_1_en" matches nothing and comes back as itself.
      if (GoogleIAPIds[i, 1].ToString().Equals(key))
      {
        return GoogleIAPIds[i, 2].ToString();
      }
    }
    // On a miss the input itself is returned, so a caller comparing the result against "managed"
    // or "unmanaged" sees neither.
    return key;
  }
    public static string GetFuseBoxxKey(string key)
    {
        // This is a reverse lookup that divides by two columns and matches column 1, so "btcash_3"
        // returns "BTCash_3_en".
        for (int i = 0; (i < (FuseBoxxIAPIds.Length / 2)); i = (i + 1))
        {
            if (FuseBoxxIAPIds[i, 1].ToString().Equals(key))
            {
                return FuseBoxxIAPIds[i, 0].ToString();
            }
        }
        return key;
    }
}
