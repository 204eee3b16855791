// A stand-in for the Unity engine's Input System: an actions asset read from its JSON, action maps,
// actions with their callbacks, and the device's side (Press, Release) that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
    }

    public class InputActionAsset
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using var document = JsonDocument.Parse(json);
            foreach (var map in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                var actions = map.GetProperty("actions").EnumerateArray().Select(a => new InputAction(a.GetProperty("name").GetString()));
                asset.maps.Add(new InputActionMap(map.GetProperty("name").GetString(), actions));
            }
            return asset;
        }

        public InputActionMap FindActionMap(string name, bool throwIfNotFound = false) =>
            maps.Find(m => m.name == name) ?? (throwIfNotFound ? throw new ArgumentException($"no action map '{name}'") : null);
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions;

        internal InputActionMap(string name, IEnumerable<InputAction> actions)
        {
            this.name = name;
            _actions = actions.ToList();
            _actions.ForEach(a => a.map = this);
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public InputAction FindAction(string name, bool throwIfNotFound = false) =>
            _actions.Find(a => a.name == name) ?? (throwIfNotFound ? throw new ArgumentException($"no action '{name}'") : null);

        public void Enable() => enabled = true;

        // Disabling a map cancels its actions that are held.
        public void Disable()
        {
            _actions.ForEach(a => a.Release());
            enabled = false;
        }
    }

    public class InputAction
    {
        internal InputActionMap map;
        private bool _held;

        internal InputAction(string name)
        {
            this.name = name;
        }

        public event Action<CallbackContext> started, performed, canceled;

        public string name { get; }

        /// <summary>The device's side: a button press (value 1) or a stick moved to a value.</summary>
        public void Press(object value = null)
        {
            if (!map.enabled) return;
            var context = new CallbackContext(value ?? 1f);
            if (!_held)
            {
                _held = true;
                started?.Invoke(context);
            }
            performed?.Invoke(context);
        }

        /// <summary>The device's side: the button or stick let go.</summary>
        public void Release()
        {
            if (!map.enabled || !_held) return;
            _held = false;
            canceled?.Invoke(new CallbackContext(null));
        }

        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(object value)
            {
                _value = value;
            }

            public T ReadValue<T>() where T : struct => _value is T value ? value : default;
        }
    }

    public class PlayerInput : Behaviour
    {
        public InputActionAsset actions;
        public Action<PlayerInput> onControlsChanged;

        // The first map of the asset is the one the player starts with.
        public InputActionMap currentActionMap => actions?.maps.FirstOrDefault();
    }
}
