/// <summary>
/// Every command reports completion at once, so none stays queued for another frame.
/// </summary>
public class GameCommandBufferController : pellaNo.Manager.gtCommandBufferController
{
	/// <summary>
	/// コマンドの実行完了を返します
	/// falseの場合は、コマンドを実行し続けます
	/// </summary>
	/// <returns><c>true</c>, if command was handled, <c>false</c> otherwise.</returns>
	/// <param name="cmd">Cmd.</param>
	public override bool HandleCommand(pellaNo.Objects.gtCommand cmd)
	{
		return true;
	}
}
