/*
 * Wrapper object holding an array field named totdayResultModels for JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class TodayResModel{
   public TotdayResultModel[] totdayResultModels;

}
