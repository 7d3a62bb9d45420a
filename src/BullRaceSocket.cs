using UnityEngine;
using WebSocketSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Attaching this component has no effect, because both of its Unity callbacks are empty.
/// </summary>
public class BullRaceSocket : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
