/*
 * Serializable record of ten string fields; PlayModelList wraps an array of it for JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class PlayModel{
    public string barcode;
    public string ur_id;
    public string gm_id;
    public string slote_id;
    public string pred_game;
    public string point;
    public string date;
    public string time;
    public string draw_date;
    public string draw_time;
}
