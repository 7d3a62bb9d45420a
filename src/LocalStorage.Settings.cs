/*
 * Part of LocalStorage that keeps user settings and cached records in Unity PlayerPrefs, with one
 * string key per value. The save methods write either a plain string or a model serialized with
 * JsonUtility, then call PlayerPrefs.Save so the value is written to disk at once. The get methods
 * check HasKey first and fall back to a default when the key was never written.
 */
using UnityEngine;

public partial class LocalStorage
{
    /// <summary>
    /// Settings passes "yes" or "no" here, and the string is stored exactly as given.
    /// </summary>
    public void saveSound(string option)
    {
        PlayerPrefs.SetString("sound", option);
        PlayerPrefs.Save();
    }
    public void saveGame(string option)
    {
        PlayerPrefs.SetString("lastGame", option);
        PlayerPrefs.Save();
    }
    public void savePrint(string option)
    {
        PlayerPrefs.SetString("print", option);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Key "prints" is separate from the "print" key used by savePrint, so the two never overwrite
    /// each other.
    /// </summary>
    public void savePrints(string option)
    {
        PlayerPrefs.SetString("prints", option);
        PlayerPrefs.Save();
    }
    public void saveMasterPass(string option)
    {
        PlayerPrefs.SetString("masterpass", option);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns "0" when no game has been saved yet.
    /// </summary>
    public string getLastGame()
    {
        if(PlayerPrefs.HasKey("lastGame"))
        {
            return PlayerPrefs.GetString("lastGame");
        }else
        {
            return "0";
        }
    }

    public string getMasterPass()
    {
        if(PlayerPrefs.HasKey("masterpass"))
        {
            return PlayerPrefs.GetString("masterpass");
        }else
        {
            return "0";
        }
    }
    /// <summary>
    /// Reads "access_token" and returns an empty string when the key is absent.
    /// </summary>
    public string getAccessToken()
    {
        if(PlayerPrefs.HasKey("access_token"))
        {
            return PlayerPrefs.GetString("access_token");
        }else
        {
            return "";
        }
    }
    public void saveClaimUsers(PlayerModel userModel)
    {
        // JsonUtility keeps only the fields it can serialize, so those are all that is stored
        // under "user_to".
        string jsonData = JsonUtility.ToJson(userModel);
        PlayerPrefs.SetString("user_to", jsonData);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// With no saved entry, a default-constructed PlayerModel is returned rather than null.
    /// </summary>
    public PlayerModel getClaimUsers()
    {
        if (PlayerPrefs.HasKey("user_to"))
        {
            string jsonData = PlayerPrefs.GetString("user_to");
            return JsonUtility.FromJson<PlayerModel>(jsonData);
        }
        else
        {
            return new PlayerModel();
        }
    }
    public void saveMacAddress(MacModel macModel)
    {
        string jsonData = JsonUtility.ToJson(macModel);
        PlayerPrefs.SetString("mac", jsonData);
        PlayerPrefs.Save();
    }
    public MacModel getMacAddress()
    {
        if (PlayerPrefs.HasKey("mac"))
        {
            string jsonData = PlayerPrefs.GetString("mac");
            return JsonUtility.FromJson<MacModel>(jsonData);
        }
        else
        {
            return new MacModel();
        }
    }
}
