/*
 * Turns SpinObj to a result slot: spinGameWheel starts a coroutine that eases the z angle from its
 * current value through noCircleRotate backward turns to slot predNum over timeRotate seconds,
 * shaped by curve, then calls the manager's getResultss and setTotalWins. setAngle instead jumps
 * straight to an entry of angles. Awake keeps the first instance in sc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpinCircle : MonoBehaviour
{

    public int noOfResults = 10;

    public float[] angles;

    public static SpinCircle sc;

    public float timeRotate;

    public float noCircleRotate;

    const float CIRCLE = 360;
    float angleOfOneResult;

    public AnimationCurve curve;

    public GameObject SpinObj;

    float currentTime;

    public Button btnSpin;

    public AudioSource audioSource;


    private void Awake()
    {
        if(sc == null)
        {
            sc = this;
        }


        audioSource = GetComponent<AudioSource>();
    }
    // Start is called before the first frame update
    void Start()
    {
        // With 10 results each slot spans 36 degrees.
        angleOfOneResult = CIRCLE / noOfResults;

        btnSpin.onClick.AddListener(btnSpinClicked);
    }

    private void btnSpinClicked()
    {
       
    }

    public void setAngle(int predNum)
    {
        // predNum must be a valid index into angles.
        SpinObj.transform.eulerAngles = new Vector3(0f, 0f, angles[predNum]);
    }
   public void spinGameWheel(int predNum, string totalWin)
    {
        StartCoroutine(spinWheel(predNum, totalWin));
    }

    IEnumerator spinWheel(int predNum, string totalWin)
    {
        float starAngle = SpinObj.transform.eulerAngles.z;
     
        print("Angle Of Result:- " + angleOfOneResult.ToString());
        print("Start Angle:- " + starAngle.ToString());

        currentTime = 0;

        print("Res No. :- " + predNum.ToString());

        // Example: 3 turns, slot 4, start 20 give -1080 + 144 - 20 = -956, ending at -936, which
        // is 144 degrees modulo 360 when the curve ends at 1.
        float angleWant = -(noCircleRotate * CIRCLE) + (angleOfOneResult * predNum) - starAngle;

        print("Want Angle:- " + angleWant.ToString());


        audioSource.Play();

        while(currentTime < timeRotate)
        {
            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;

           float angle = angleWant * curve.Evaluate(currentTime / timeRotate);

            SpinObj.transform.eulerAngles = new Vector3(0f, 0f, (angle + starAngle));

        }

        GreenChakriManager.gcm.getResultss();
        GreenChakriManager.gcm.setTotalWins(totalWin);

    }


  

}
