/*
 * Serializable record of four string fields for JsonUtility; nothing here parses or converts them.
 */
using UnityEngine;

[System.Serializable]
public class DrawModel{
    public string draw_time;
    public string start_time;
    public string remain_sec;
    public string slote_id;
    
    
}
