using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The player's masks: hands them their effects, uses the selected one and switches between them.
/// </summary>
public class Player : MonoBehaviour
{
    public Color PlayerColor;

    [SerializeField] private List<PowerMask> _powerMasks = new List<PowerMask>();
    [SerializeField] private ParticleSystem _healEffect;
    [SerializeField] private ParticleSystem _godEffect;
    [SerializeField] private PlayerMaskBar _maskBar;

    private Entity _entity;
    private int _selectedMask;

    private void Awake()
    {
        _entity = GetComponent<Entity>();
        // The masks' effects are hidden in the inspector, so they are handed over here.
        foreach (var mask in _powerMasks)
        {
            mask.HealEffect = _healEffect;
            mask.GodEffect = _godEffect;
        }
    }

    private void Start()
    {
        _maskBar.InitMaskBar(this);
    }

    public void UseMaskPower(InputAction.CallbackContext ctx)
    {
        _powerMasks[_selectedMask].UseMaskPower(_entity);
    }

    public void SwitchMask(InputAction.CallbackContext ctx)
    {
        // Selects the previous mask, wrapping from the first to the last.
        _selectedMask = (_selectedMask + _powerMasks.Count - 1) % _powerMasks.Count;
    }
}
