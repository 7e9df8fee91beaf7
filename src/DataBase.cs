/*
 * Holds price and account settings, mostly filled in through the Unity Inspector because the
 * component and its nested cost classes are serializable.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataBase : MonoBehaviour
{
    [System.Serializable]
    public class CarCost
    {
        public int cost;
        public List<PartCost> colorCost;
    }
    [System.Serializable]
    public class PartCost
    {
        public int cost;
        public Color color;
        public Color colorDop;
    }
    public string accountID;

    public List<int> itemCostList;

    public List<CarCost> carsCostList;

    /// <summary>
    /// The 50 applies only until an Inspector value is serialized; a scene or prefab value
    /// overrides it.
    /// </summary>
    public int coinForAds = 50;

    /// <summary>
    /// Built in code: Accounts has no [System.Serializable], so Unity neither shows nor saves this
    /// array, and the initializer supplies it. Each entry pairs a short code with five strings.
    /// </summary>
    public Accounts[] accounts = new Accounts[]
    {
        new Accounts("BB", new string[] { "com.jalsazo.*", "JalsaZo", "#jalsazo", "white", "https://policies.example/document/1" }),
        new Accounts("BBA", new string[] { "com.norrirel.*", "NorriRel+Apps", "#norrirelapps", "white", "https://policies.example/document/2" }),
        new Accounts("YMA", new string[] { "com.zaldadex.*", "Zaldadex+Apps", "#yamiapps", "white", "https://policies.example/document/3" }),
        new Accounts("BA", new string[] { "com.seltemex.*", "SelteMex", "#seltemex", "black", "https://policies.example/document/4" }),
        new Accounts("BRB", new string[] { "com.barabapps.*", "QuanotoApps", "#barabapps", "black", "https://policies.example/document/5" }),
        new Accounts("BNT", new string[] { "com.meltania.*", "MeltaniaGames", "#meltaniagames", "black", "https://policies.example/document/6" })
    };

    public class Accounts
    {
        public string code;
        public string[] value;
        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }
}
