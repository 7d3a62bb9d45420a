/// <summary>
/// Common reply shape read with JsonUtility. The callers here check only code against "success".
/// </summary>
[System.Serializable]
public class Response
{
    public string code;
    public string message;
    public string extaData;
    public string extraInfo;
}
