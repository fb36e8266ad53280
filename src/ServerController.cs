/*
 * Owns the Socket.IO connection for multiplayer matches. Start opens the socket only when the
 * static isMultiMode flag is set, and keeps the hero enter button disabled until the server sends
 * OnConnect. BattleStart then routes match events to a ServerEventListner built on the village
 * model. Quitting sends Abort and disconnects.
 */
using UnityEngine;
using System;
using BestHTTP.SocketIO;


public class ServerController : thelab.mvc.Controller<MagiTech>
{
  /// <summary>
  /// Static, so it must be set before Start runs for the socket to open.
  /// </summary>
  public static bool isMultiMode = false;

  string localDevUrl = "http://localhost:3000/socket.io/";

  string officialUrl = "http://game-server.example:8000/socket.io/";

  public bool isOfficial = false;

  public SocketManager manager;

  public Socket mSocket;

  public JSONObject selfData;

  public JSONObject opponentData;

	// Use this for initialization

	void Start () {

    if (isMultiMode)
    { 
      // isOfficial selects the public server address; otherwise the local development address is
      // used.
      var url = (isOfficial != false) ? officialUrl : localDevUrl;
    
     	var socketManager = new SocketManager(new Uri(url));

    	mSocket = socketManager.Socket;

    	// Once detaches the handler after the first connect event, so the button is only
    	// re-enabled a single time.
    	mSocket.Once("OnConnect", OnConnected);

    	// The enter button stays disabled so no match can start before the server has answered.
    	app.view.ui.village.enter.Find<UnityEngine.UI.Button>("content.panels.heroDisplayPanel.enter").interactable = false;
    }
	}

	ServerEventListner serverListner;

	public void OnConnected(Socket socket, Packet packet, params object[] args)
	{
		var basicInfo = new JSONObject(args[0].ToString());
    Debug.Log("Server Baisc Info  \n" + basicInfo.ToString());

		app.view.ui.village.enter.Find<UnityEngine.UI.Button>("content.panels.heroDisplayPanel.enter").interactable = true;
	}

	public void BattleStart()
	{
		// The listener is built on the village model, so every match event below changes that
		// model.
		serverListner = new ServerEventListner(app.model.game.village);

		mSocket.On("OnSaleSpellUpdate", serverListner.OnSaleSpellCasting);

		mSocket.On("OnInventoryUpdate", serverListner.OnInventoryUpdate);

		mSocket.On("OnEndTurn", serverListner.OnEndTurn);

		mSocket.On("OnAbort", serverListner.OnGameAbort);

		mSocket.On("OnRoundReady", serverListner.OnRoundReady);
	}

  void OnApplicationQuit()
  {
    if (isMultiMode)
    {
      mSocket.Emit("Abort");
      mSocket.Disconnect();
    }
  }
}
