/*
 * Tints this object's Image panel with a player's color and keeps a reference to the active mask
 * icon; all setup happens in InitMaskBar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMaskBar : MonoBehaviour
{
    [SerializeField] private Image[] _maskIcons;
    [SerializeField] private Image _activeMaskIcon;

    private Player _owner;
    private Color _maskBarColor;
    private Image _panel;
    private EasingUtil _easing = new EasingUtil();
    
    void Start()
    {
    }
    public void InitMaskBar(Player player)
    {
        // The Image is looked up here, not in Start, so the panel stays untinted until InitMaskBar
        // is called.
        _panel = GetComponent<Image>();
        _owner = player;
        _maskBarColor = player.PlayerColor;
        _panel.color = _maskBarColor; 
    }
    public void SetActiveMask(Image maskIcon)
    {
        _activeMaskIcon = maskIcon;
    }
    // Update is called once per frame
    void Update()
    {
         
    }
}
