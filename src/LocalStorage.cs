/*
 * Player data models and a PlayerPrefs-backed store for the logged-in player and local settings.
 * saveUsers writes every PlayerModel field under a key with the same name, storing the password as
 * a SHA-256 hex hash. getUsers reads the fields back from those keys. Login state is decided only
 * by whether ur_id is stored. The settings helpers treat a missing value or "no" as off.
 */
using UnityEngine;
/// <summary>
/// Every field is a string, matching the string keys that saveUsers and getUsers use.
/// </summary>
[System.Serializable]
public class PlayerModel
{
    public string ur_id;
    public string sadmin_id;
    public string agent_id;
    public string admin_id;
    public string stockage_id;
    public string distributer_id;
    public string name;
    public string role;
    public string userid;
    public string password;
    public string point;
    public string comm_balance;
    public string comm_per;
    public string device_name;
    public string regi_date;
    public string regi_time;
    public string regi_from;
    public string user_status;
    public string is_deleted;
    public string is_blocked;
}
[System.Serializable]
public class PrintModel
{
    public string item;
    public string point;
}
public partial class LocalStorage
{
    /// <summary>The password is saved only as this hash (hex SHA-256), never as it was typed.</summary>
    public static string PasswordHash(string password)
    {
        // A null password hashes like an empty string. BitConverter gives uppercase pairs joined
        // by dashes, so the dashes are removed and the text lowercased, giving 64 lowercase hex
        // characters.
        using (var sha = System.Security.Cryptography.SHA256.Create())
        {
            return System.BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "").ToLowerInvariant();
        }
    }
    /// <summary>
    /// Because the password is hashed here, the password returned by getUsers is the hash and not
    /// the typed text.
    /// </summary>
    public void saveUsers(PlayerModel playerdata)
    {
        PlayerPrefs.SetString("ur_id", playerdata.ur_id);
        PlayerPrefs.SetString("sadmin_id", playerdata.sadmin_id);
        PlayerPrefs.SetString("agent_id", playerdata.agent_id);
        PlayerPrefs.SetString("admin_id", playerdata.admin_id);
        PlayerPrefs.SetString("stockage_id", playerdata.stockage_id);
        PlayerPrefs.SetString("distributer_id", playerdata.distributer_id);
        PlayerPrefs.SetString("name", playerdata.name);
        PlayerPrefs.SetString("role", playerdata.role);
        PlayerPrefs.SetString("userid", playerdata.userid);
        PlayerPrefs.SetString("password", PasswordHash(playerdata.password));
        PlayerPrefs.SetString("point", playerdata.point);
        PlayerPrefs.SetString("comm_balance", playerdata.comm_balance);
        PlayerPrefs.SetString("comm_per", playerdata.comm_per);
        PlayerPrefs.SetString("device_name", playerdata.device_name);
        PlayerPrefs.SetString("regi_date", playerdata.regi_date);
        PlayerPrefs.SetString("regi_time", playerdata.regi_time);
        PlayerPrefs.SetString("regi_from", playerdata.regi_from);
        PlayerPrefs.SetString("user_status", playerdata.user_status);
        PlayerPrefs.SetString("is_deleted", playerdata.is_deleted);
        PlayerPrefs.SetString("is_blocked", playerdata.is_blocked);
    }
    /// <summary>
    /// Keys that were never saved come back as empty strings, so a logged-out read gives a model of
    /// empty fields.
    /// </summary>
    public PlayerModel getUsers()
    {
        return new PlayerModel()
        {
            ur_id = PlayerPrefs.GetString("ur_id"),
            sadmin_id = PlayerPrefs.GetString("sadmin_id"),
            agent_id = PlayerPrefs.GetString("agent_id"),
            admin_id = PlayerPrefs.GetString("admin_id"),
            stockage_id = PlayerPrefs.GetString("stockage_id"),
            distributer_id = PlayerPrefs.GetString("distributer_id"),
            name = PlayerPrefs.GetString("name"),
            role = PlayerPrefs.GetString("role"),
            userid = PlayerPrefs.GetString("userid"),
            password = PlayerPrefs.GetString("password"),
            point = PlayerPrefs.GetString("point"),
            comm_balance = PlayerPrefs.GetString("comm_balance"),
            comm_per = PlayerPrefs.GetString("comm_per"),
            device_name = PlayerPrefs.GetString("device_name"),
            regi_date = PlayerPrefs.GetString("regi_date"),
            regi_time = PlayerPrefs.GetString("regi_time"),
            regi_from = PlayerPrefs.GetString("regi_from"),
            user_status = PlayerPrefs.GetString("user_status"),
            is_deleted = PlayerPrefs.GetString("is_deleted"),
            is_blocked = PlayerPrefs.GetString("is_blocked")
        };
    }
    /// <summary>
    /// An empty ur_id, including after logOut, means not logged in.
    /// </summary>
    public bool isLogged()
    {
        string ur_id = PlayerPrefs.GetString("ur_id");
        if (ur_id == null || ur_id == "")
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Deletes every PlayerPrefs key, so the music, sound, print, profile picture, bonus date and
    /// collect values are cleared along with the player data.
    /// </summary>
    public void logOut()
    {
        PlayerPrefs.DeleteAll();
    }
    public void saveMusic(string music)
    {
        PlayerPrefs.SetString("music", music);
    }
    /// <summary>
    /// Any stored value other than an empty string or "no" counts as on.
    /// </summary>
    public bool getMusic()
    {
        string music = PlayerPrefs.GetString("music");
        if (music == null || music == "" || music == "no")
        {
            return false;
        }
        return true;
    }
    public void setProfilePic(int picPos)
    {
        PlayerPrefs.SetInt("profilepic", picPos);
    }
    /// <summary>
    /// Returns 0 when no picture has been saved.
    /// </summary>
    public int getProfilePic()
    {
        return PlayerPrefs.GetInt("profilepic");
    }
    public void saveEndDate(string dates)
    {
        PlayerPrefs.SetString("endDateBonus", dates);
    }
    public string getEndDate()
    {
        return PlayerPrefs.GetString("endDateBonus");
    }
    public void saveCollect(int collect)
    {
        PlayerPrefs.SetInt("collect", collect);
    }
    public int getCollectInfo()
    {
        return PlayerPrefs.GetInt("collect");
    }
    public bool getSound()
    {
        string sound = PlayerPrefs.GetString("sound");
        if (sound == null || sound == "" || sound == "no")
        {
            return false;
        }
        return true;
    }
    public bool getPrint()
    {
        string print = PlayerPrefs.GetString("print");
        if (print == null || print == "" || print == "no")
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns the raw stored value, unlike getPrint, which reduces it to on or off.
    /// </summary>
    public string getPrints()
    {
        string print = PlayerPrefs.GetString("print");
        return print;
    }
}
