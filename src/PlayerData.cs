/*
 * Holds one player's name, input device, color and team, set once through the constructor and
 * exposed as public fields.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerData
{
    public string PlayerName;
    public InputDevice Device;
    public Color PlayerColor;
    public Entity.Team Team;

    public PlayerData(string playerName, InputDevice device, Color playerColor, Entity.Team team)
    {
        PlayerName = playerName;
        Device = device;
        PlayerColor = playerColor;
        Team = team;
    }
}
