using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds a card to the content row on each button press, then slides the row's anchored position
/// back to zero over slideDuration seconds.
/// </summary>
public class MyPractice : MonoBehaviour
{
   public float slideDuration = 0.5f; // Slide duration in seconds
   public float xOffset = -100; // Adjust this value to control the spacing between items
   public Transform content; // Assign the Horizontal Layout Group's transform in the Inspector
   private RectTransform contentRectTransform;

   public Button btnADD; //add the new card to list 

   public GameObject cardOBJ; //new card object


   // Start is called before the first frame update
   void Start()
   {
      contentRectTransform = content.GetComponent<RectTransform>();
      // Add a listener to the button click event
      btnADD.onClick.AddListener(btnADDClicked);
   }



   private void btnADDClicked()
   {
      GameObject newCard = Instantiate(cardOBJ, content);
      newCard.transform.localScale = new Vector3(1, 1, 1);
      AddChild(newCard);
   }


   // Update is called once per frame
   void Update()
   {
      
   }

   public void AddChild(GameObject child)
   {
      // Assumes content carries a HorizontalLayoutGroup and a RectTransform; both lookups run
      // every time a card is added.
      HorizontalLayoutGroup layoutGroup = content.GetComponent<HorizontalLayoutGroup>();

      // Disable the Horizontal Layout Group temporarily
      layoutGroup.enabled = false;

      // Set the initial position of the child GameObject
      child.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset * content.childCount, 0);

      // Add the child GameObject to the Horizontal Layout Group
      child.transform.SetParent(content);

      // Enable the Horizontal Layout Group
      layoutGroup.enabled = true;
            
      // Start arranging the items
      StartCoroutine(SlideListItems());
   }

   /// <summary>
   /// Each call starts its own coroutine, so rapid clicks run several slides on the same
   /// RectTransform at once.
   /// </summary>
   private System.Collections.IEnumerator SlideListItems()
   {
      float startTime = Time.time;
      float endTime = startTime + slideDuration;

      Vector2 initialContentPosition = contentRectTransform.anchoredPosition;

      while (Time.time < endTime)
      {
         // t runs from 0 toward 1; a slideDuration of zero gives a zero-length loop, so the snap
         // below still applies.
         float t = (Time.time - startTime) / slideDuration;
         contentRectTransform.anchoredPosition = Vector2.Lerp(initialContentPosition, Vector2.zero, t);
         yield return null;
      }

      // Snaps exactly to zero, since the loop exits before t reaches 1.
      contentRectTransform.anchoredPosition = Vector2.zero;
   }
}
