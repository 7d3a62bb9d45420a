/*
 * Swaps a card's displayed image for a sprite chosen by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyPracticeCard : MonoBehaviour
{
   [Header("CARD LIST")]
   [SerializeField] private List<Sprite> cardList;

   [Header("IMAGE")]
   [SerializeField] public Image cardImage;

   public void setCard(int pos)
   {
      // Throws if pos falls outside cardList's range.
      cardImage.sprite = cardList[pos];
   }
}
