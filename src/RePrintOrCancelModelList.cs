/*
 * Wrapper object holding a rePrintOrCancelModelList array for JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class RePrintOrCancelModelList{
   public RePrintOrCancelModel[] rePrintOrCancelModelList;
}
