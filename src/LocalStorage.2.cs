using UnityEngine;

/// <summary>
/// Thin wrapper over PlayerPrefs; every setter calls Save so a value survives a crash or forced
/// quit right after the change.
/// </summary>
public class LocalStorage
{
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
    /// Only the exact string "yes" counts as on, so a missing key or any other value reads as off.
    /// </summary>
    public bool getSound()
    {
        if(PlayerPrefs.GetString("sound") == "yes")
        {
            return true;
        }else
        {
            return false;
        }
    }
    public bool getPrint()
    {
        if(PlayerPrefs.GetString("print") == "yes")
        {
            return true;
        }else
        {
            return false;
        }
    }
    /// <summary>
    /// A missing or empty "prints" value falls back to "1".
    /// </summary>
    public string getPrints()
    {
        if(PlayerPrefs.HasKey("prints") && PlayerPrefs.GetString("prints") != "")
        {
            return PlayerPrefs.GetString("prints");
        }else
        {
            return "1";
        }
    }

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
    /// <summary>
    /// Writes the same JSON to both "users" and "user_to", so the claim user always starts equal to
    /// the logged-in user.
    /// </summary>
    public void saveUsers(PlayerModel userModel)
    {
        string jsonData = JsonUtility.ToJson(userModel);
        PlayerPrefs.SetString("users", jsonData);
        PlayerPrefs.SetString("user_to", jsonData);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With no saved user this returns an empty model whose fields are null, so callers posting
    /// ur_id send null.
    /// </summary>
    public PlayerModel getUsers()
    {
        if (PlayerPrefs.HasKey("users"))
        {
            string jsonData = PlayerPrefs.GetString("users");
            return JsonUtility.FromJson<PlayerModel>(jsonData);
        }
        else
        {
            return new PlayerModel();
        }
    }
    /// <summary>
    /// Overwrites only "user_to"; "users" keeps the logged-in player.
    /// </summary>
    public void saveClaimUsers(PlayerModel userModel)
    {
        string jsonData = JsonUtility.ToJson(userModel);
        PlayerPrefs.SetString("user_to", jsonData);
        PlayerPrefs.Save();
    }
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
    /// <summary>
    /// Clears both user keys but leaves sound, print, lastGame, masterpass and mac settings in
    /// place.
    /// </summary>
    public void logOut()
    {
        PlayerPrefs.DeleteKey("users");
        PlayerPrefs.DeleteKey("user_to");
        PlayerPrefs.Save();
    }
}
public class PlayerModel
{
    public string ur_id, token, prnt_crdt, crdt, name, phone;
}
