/*
 * Serializable record of seven string fields, including a raw data string, for JsonUtility.
 */
using UnityEngine;





[System.Serializable]
public class GameResultResponse 
{
    public string roomId;
    public string slote_id;
    public string data;
    public string gm_id;
    public string result_no;
    public string result_color;
    public string ex;
    
}
