/*
 * Server address parts. Requests join baseUrl, then userClient, then an endpoint name such as
 * "drawCancel/".
 */
using UnityEngine;

public class Variables
{
     public string baseUrl = "http://starwin.example/Api/";
     public string userClient = "WebServiceModule/";
     public string APP_ID = "1";
     public string GAME_NAME = "STARWIN";
     public string GAME_NAMES = "Star Win";
}
