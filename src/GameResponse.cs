/*
 * Serializable record of six string fields, including a raw data string, for JsonUtility.
 */
using UnityEngine;





[System.Serializable]
public class GameResponse 
{
    public string roomId;
    public string data;
    public string draw_date;
    public string draw_time;
    public string slote_id;
    public string sec;
}
