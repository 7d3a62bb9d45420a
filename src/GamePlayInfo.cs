/*
 * Lobby parses the checkGamePlayInfo reply into this record and copies each field into one game
 * button's flag, where exactly "no" means the game is closed.
 */
using UnityEngine;

[System.Serializable]
public class GamePlayInfo
{
    public string bullRace;
    public string soratGame;
    public string fruitGame;
    public string horseRace;
    public string funTargetTimer;
    public string funTarget;
    public string spinToWin;
    public string rashiFalGame;
}
