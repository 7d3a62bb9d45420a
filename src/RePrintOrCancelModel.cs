/*
 * Serializable record of five string fields, including a printData string.
 */
using UnityEngine;

[System.Serializable]
public class RePrintOrCancelModel{

    public string bar_code;
    public string draw_date;
    public string draw_time;
    public string point;
    public string printData;
}
