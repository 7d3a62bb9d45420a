/*
 * An empty component that does nothing at startup or in any frame.
 */
using UnityEngine;

public class FunTargetManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
