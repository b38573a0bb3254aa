/*
 * Holds the shared game-state flag and the scene objects other handlers reach through the static
 * Instance, and asks UIHandler to set up the inventory on start.
 */
using UnityEngine;

public class GameMaster : MonoBehaviour
{
    public static GameMaster Instance = null;
    public UIHandler objUIHandler;
    public GameObject table;
    public GameObject diningArea;
    public bool isGamePlayStarted;

    private void Start()
    {
        Instance = this;
        objUIHandler.SetupInventory();
    }
}
