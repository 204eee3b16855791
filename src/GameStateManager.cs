/*
 * Shows and hides UI panels to match a public game state. Update calls CheckStates every frame,
 * which acts only when CurrentState differs from the last state handled. It then shows the in-play
 * panel only for InPlay and the lobby panel only for Lobby.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameStateManager : MonoBehaviour
{
    [SerializeField] private GameObject _lobbyPanel;
    [SerializeField] private GameObject _inPlayPanel;
    [SerializeField] private TMP_Text _playerInfo;
    private GameManager _gm;
    public static GameStateManager instance;
    public GameState CurrentState;
    private GameState _previousState { get; set; }
    public enum GameState
    {
        None,
        Lobby,
        SpawnPlayers,
        InPlay,
        Paused,
        Death,
        DeathScreen,
        Win,

    }
    private void Awake()
    {
        // Only the first instance to wake is stored; later ones leave the static field unchanged.
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // CurrentState also defaults to None, so the panels keep their scene settings until the
        // state first changes.
        _previousState = GameState.None;
        _gm = GetComponent<GameManager>();
    }
    void Update()
    {
        CheckStates();
    }
    public void CheckStates()
    {
        if (_previousState == CurrentState)
        {
            return;
        }
        _previousState = CurrentState;
        _inPlayPanel.SetActive(CurrentState == GameState.InPlay);
        _lobbyPanel.SetActive(CurrentState == GameState.Lobby);

    }
}
