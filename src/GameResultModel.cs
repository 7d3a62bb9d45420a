/*
 * Holds result rows in an array field, because JsonUtility cannot parse a bare top-level JSON
 * array and needs a wrapper object like this.
 */
using UnityEngine;

[System.Serializable]
public class GameResultModel{
    /// <summary>
    /// The JSON key must be named gameResultData for JsonUtility to fill this array.
    /// </summary>
    public GameResultData[] gameResultData;
}

[System.Serializable]
public class GameResultData{
    public string grst_id;
    public string gm_id;
    public string slote_id;
    public string result_no;
    public string result_color;
    public string ex;
    public string date_g;
}
