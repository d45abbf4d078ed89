using pellaNo.Objects;

namespace pellaNo.Manager
{
	/// <summary>
	/// Carries out the commands of a command buffer for the game. HandleCommand returns true once
	/// the command is done; false keeps the buffer on that command, which is handed over again on
	/// the next frame.
	/// </summary>
	public abstract class gtCommandBufferController
	{
		public abstract bool HandleCommand(gtCommand cmd);
	}
}
