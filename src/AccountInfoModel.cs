/*
 * Serializable record of four string fields, usable with Unity's JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class AccountInfoModel
{
    public string total_play;
    public string total_win;
    public string commission;
    public string net;
}
