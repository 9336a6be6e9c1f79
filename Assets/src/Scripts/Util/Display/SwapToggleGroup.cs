/*
 * Keeps a list of SwapToggle objects registered through RegisterToggle and lets one toggle switch
 * the others off. It also answers which toggles are on. Registering twice or unregistering an
 * absent toggle changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Util.Display
{
	[DisallowMultipleComponent]
	public class SwapToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool _allowSwitchOff;

		private readonly List<SwapToggle> _toggles = new List<SwapToggle>();

		public bool AllowSwitchOff
		{
			get
			{
				return _allowSwitchOff;
			}
			set
			{
				_allowSwitchOff = value;
			}
		}

		private void ValidateToggleIsInGroup(SwapToggle toggle)
		{
			if (!(toggle != null) || !_toggles.Contains(toggle))
			{
				object[] args = new object[2] { toggle, this };
				// Thrown for a null toggle or one never registered.
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", args));
			}
		}

		public void NotifyToggleOn(SwapToggle toggle)
		{
			ValidateToggleIsInGroup(toggle);
			// Every other toggle is set to false. Only those that were on raise onValueChanged,
			// since setting an equal value sends nothing.
			foreach (SwapToggle item in _toggles.Where((SwapToggle t) => t != toggle))
			{
				item.Value = false;
			}
		}

		public void UnregisterToggle(SwapToggle toggle)
		{
			if (_toggles.Contains(toggle))
			{
				_toggles.Remove(toggle);
			}
		}

		public void RegisterToggle(SwapToggle toggle)
		{
			if (!_toggles.Contains(toggle))
			{
				_toggles.Add(toggle);
			}
		}

		public bool AnyTogglesOn()
		{
			return _toggles.Find((SwapToggle x) => x.Value) != null;
		}

		public IEnumerable<SwapToggle> ActiveToggles()
		{
			return _toggles.Where((SwapToggle x) => x.Value);
		}

		/// <summary>
		/// Turns every registered toggle off, then restores the saved _allowSwitchOff value.
		/// </summary>
		public void SetAllTogglesOff()
		{
			bool allowSwitchOff = _allowSwitchOff;
			_allowSwitchOff = true;
			foreach (SwapToggle toggle in _toggles)
			{
				toggle.Value = false;
			}
			_allowSwitchOff = allowSwitchOff;
		}
	}
}
