// Stands in for the Unity engine (UnityEngine.Behaviour): a plain stand-in that lets the game's code run.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool m_Enabled = true;

		// Switching sends OnEnable/OnDisable while the game object is active, as Unity does.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_GameObject != null)
					Player.UpdateEnabledState(this);
			}
		}
	}
}
