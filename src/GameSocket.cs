/*
 * Keeps one Socket.IO connection for the game screens and routes server events to whichever game
 * manager is present. ConnectSocket, run from Start, registers every handler, calls Connect and
 * then emits joinRoom with the room from Variables.GAME_NAME. GameStart, Timer, GameEnd and
 * GameResult are parsed from their first argument with JsonUtility and handed to the manager whose
 * roomId matches, if its static instance is not null. NewLogin goes to the first manager instance
 * found instead. EmitData sends other code's events through the same socket.
 */
using UnityEngine;
using Dpoch.SocketIO;
using Newtonsoft.Json;

public class GameSocket : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances keep and connect their own socket but do
    /// not replace this handle.
    /// </summary>
    public static GameSocket gameSocket;
    public Variables variables;
    private void Awake()
    {
        if(gameSocket == null) {
            gameSocket = this;
        }
        variables = new Variables();
    }
    // Start is called before the first frame update
    void Start()
    {
        ConnectSocket();
    }

    /// <summary>
    /// Logs the error and, if a BullRaceManager instance exists, calls its btnCloseClicked; no
    /// other manager is notified.
    /// </summary>
    public void errorShow(SocketIOException err) {
        print(err.ToString());
        if(BullRaceManager.brm != null) {
            BullRaceManager.brm.btnCloseClicked();
        }
    }

    public void ConnectSocket() {
        
        // Every handler is attached here, before the Connect call at the end of the method, so
        // each is in place by the time the connection opens.
        socket.OnOpen += () =>
        {
        };

        socket.OnConnectFailed += () =>
        {
            Debug.Log("Socket failed to connect!");
        };

        socket.OnClose += () =>
        {
            Debug.Log("Socket closed!");
        };

        socket.OnError += (err) =>
        {
           errorShow(err);
        };

        // testData, joinRoom, chatSend and updateTournament are only logged.
        socket.On("testData", (SocketIOEvent ev) => 
        {
            
            print(ev.Data);
        });

        socket.On("joinRoom",(SocketIOEvent ev) =>
        {
            
            print("New Join Come Here"+ev.Data[0]);
        });

        socket.On("GameStart",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            // The JSON object is the first element of the event data, turned back into text and
            // parsed. A payload without roomId leaves it null, matches no branch, and the event is
            // dropped.
            GameResponse gameResponse= JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            
            // Rooms match by exact, case-sensitive string. For example, roomId "HorseRace" reaches
            // HorseRaceManager.hrm.nowGameStart only when that manager exists; otherwise nothing
            // happens.
            if(gameResponse.roomId == "BullRace") {
                if(BullRaceManager.brm != null) {
                    BullRaceManager.brm.nowGameStart(gameResponse);
                }
            } else if(gameResponse.roomId == "SoratGame") {
                if(SoratManager.sm != null) {
                    SoratManager.sm.nowGameStart(gameResponse);
                }

            } else if(gameResponse.roomId == "FruitGame") {
                if(FruitGameManager.fgm != null) {
                    FruitGameManager.fgm.nowGameStart(gameResponse);
                }
            } else if(gameResponse.roomId == "HorseRace") {
                if(HorseRaceManager.hrm != null) {
                    HorseRaceManager.hrm.nowGameStart(gameResponse);
                }
            } else if(gameResponse.roomId == "RashiFal" && RashiFalManager.sfm != null) {
                RashiFalManager.sfm.nowGameStart(gameResponse);
            } else if(gameResponse.roomId == "ColorGame" && ColorPeductionManager.cpm != null) {
                ColorPeductionManager.cpm.nowGameStart(gameResponse);
            }
        });

        socket.On("Timer",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            GameResponse gameResponse= JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            if(gameResponse.roomId == "BullRace") {
                if(BullRaceManager.brm != null) {
                    // Timer passes only sec, slote_id, draw_date and draw_time to changeTimer,
                    // with the same room matching as GameStart.
                    BullRaceManager.brm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
                }
            } else if(gameResponse.roomId == "SoratGame") {
                if(SoratManager.sm != null) {
                    SoratManager.sm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
                }

            } else if(gameResponse.roomId == "FruitGame") {
                if(FruitGameManager.fgm != null) {
                    FruitGameManager.fgm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
                }
            } else if(gameResponse.roomId == "HorseRace") {
                if(HorseRaceManager.hrm != null) {
                    HorseRaceManager.hrm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
                }
            } else if(gameResponse.roomId == "RashiFal" && RashiFalManager.sfm != null) {
                RashiFalManager.sfm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
            } else if(gameResponse.roomId == "ColorGame" && ColorPeductionManager.cpm != null) {
                ColorPeductionManager.cpm.changeTimer(gameResponse.sec,gameResponse.slote_id,gameResponse.draw_date,gameResponse.draw_time);
            }
        });

        socket.On("GameEnd",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            GameResponse gameResponse= JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            if(gameResponse.roomId == "BullRace") {
                if(BullRaceManager.brm != null) {
                    // GameEnd hands the whole parsed response to gameEnd.
                    BullRaceManager.brm.gameEnd(gameResponse);
                }
            } else if(gameResponse.roomId == "SoratGame") {
                if(SoratManager.sm != null) {
                    SoratManager.sm.gameEnd(gameResponse);
                }

            } else if(gameResponse.roomId == "FruitGame") {
                if(FruitGameManager.fgm != null) {
                    FruitGameManager.fgm.gameEnd(gameResponse);
                }
            }
            else if(gameResponse.roomId == "HorseRace") {
                if(HorseRaceManager.hrm != null) {
                    HorseRaceManager.hrm.gameEnd(gameResponse);
                }
            } else if(gameResponse.roomId == "RashiFal" && RashiFalManager.sfm != null) {
                RashiFalManager.sfm.gameEnd(gameResponse);
            } else if(gameResponse.roomId == "ColorGame" && ColorPeductionManager.cpm != null) {
                ColorPeductionManager.cpm.gameEnd(gameResponse);
            }
        });

        socket.On("GameResult",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            // Results parse into GameResultResponse rather than GameResponse but are routed by
            // roomId the same way.
            GameResultResponse gameResultResponse= JsonUtility.FromJson<GameResultResponse>(ev.Data[0].ToString());
            if(gameResultResponse.roomId == "BullRace") {
                if(BullRaceManager.brm != null) {
                    BullRaceManager.brm.updateResult(gameResultResponse);
                }
            } else if(gameResultResponse.roomId == "SoratGame") {
                if(SoratManager.sm != null) {
                    SoratManager.sm.updateResult(gameResultResponse);
                }

            } else if(gameResultResponse.roomId == "FruitGame") {
                if(FruitGameManager.fgm != null) {
                    FruitGameManager.fgm.updateResult(gameResultResponse);
                }
            }else if(gameResultResponse.roomId == "HorseRace") {
                if(HorseRaceManager.hrm != null) {
                    HorseRaceManager.hrm.updateResult(gameResultResponse);
                }
            } else if(gameResultResponse.roomId == "RashiFal" && RashiFalManager.sfm != null) {
                RashiFalManager.sfm.updateResult(gameResultResponse);
            } else if(gameResultResponse.roomId == "ColorGame" && ColorPeductionManager.cpm != null) {
                ColorPeductionManager.cpm.updateResult(gameResultResponse);
            }
        });

        socket.On("NewLogin",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            // NewLogin ignores roomId: the message goes to logOut on the first manager, in this
            // order, with a live instance. If several are alive, only that first one is told.
            RoomData data = JsonUtility.FromJson<RoomData>(ev.Data[0].ToString());
            if(BullRaceManager.brm != null) {
                if(BullRaceManager.brm != null) {
                    BullRaceManager.brm.logOut(data.message);
                }
            } else if(SoratManager.sm != null) {
                if(SoratManager.sm != null) {
                    SoratManager.sm.logOut(data.message);
                }

            } else if(FruitGameManager.fgm != null) {
                if(FruitGameManager.fgm != null) {
                    FruitGameManager.fgm.logOut(data.message);
                }
            }else if(HorseRaceManager.hrm != null) {
                if(HorseRaceManager.hrm != null) {
                    HorseRaceManager.hrm.logOut(data.message);
                }
            } else if(RashiFalManager.sfm != null) {
                RashiFalManager.sfm.logOut(data.message);
            } else if(ColorPeductionManager.cpm != null) {
                ColorPeductionManager.cpm.logOut(data.message);
            }
        });

        socket.On("chatSend",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            
        });

        socket.On("updateTournament",(SocketIOEvent ev) =>
        {
            print(ev.Data[0].ToString());
            
        });

        // Connect comes only after every handler is registered.
        socket.Connect();

        // A fresh Variables is made here, and GAME_NAME is read from it as the room to join.
        variables = new Variables();
        RoomData roomData = new RoomData()
        {
            roomId = variables.GAME_NAME,
            message = "this is test message"
        };

        // RoomData is round-tripped through Newtonsoft JSON, so Emit receives a generic JSON
        // object (a JObject) rather than the C# class.
        object roomJson = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(roomData));
        socket.Emit("joinRoom",roomJson);
    }


    /// <summary>
    /// The address comes from the setting GAME_SOCKET_URL, else the one written here. The numbers
    /// after the address are given to the SocketIO constructor.
    /// </summary>
    public SocketIO socket = new SocketIO(System.Environment.GetEnvironmentVariable("GAME_SOCKET_URL") ?? "ws://203.0.113.10:3001/socket.io/?EIO=4&transport=websocket",30000,300000);

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// data goes to Emit unchanged, with none of the JSON round-trip used for joinRoom, and the
    /// event is then logged.
    /// </summary>
    public void EmitData(string events,object data) {
        socket.Emit(events,data);
        print("Event is:-"+events+" data is:-"+data);
    }
}

/// <summary>
/// Payload of joinRoom, which sends it, and of NewLogin, whose message is passed to logOut.
/// </summary>
[System.Serializable]
public class RoomData {
    public string roomId;
    public string message;
}
