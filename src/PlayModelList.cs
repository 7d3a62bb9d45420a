/*
 * Wrapper giving JsonUtility an object with a playModels array field.
 */
using UnityEngine;

[System.Serializable]
public class PlayModelList{
   public PlayModel[] playModels;
}
