/// <summary>
/// An empty serializable class; an instance carries no data.
/// </summary>
[System.Serializable]
public class MacModel
{
}
