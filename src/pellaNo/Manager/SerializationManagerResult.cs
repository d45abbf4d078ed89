namespace pellaNo.Manager
{
	/// <summary>
	/// The outcome of a load or save of the serialization manager.
	/// </summary>
	public enum SerializationManagerResult
	{
		OPERATION_COMPLETE = 0,
		OPERATION_FAILED,
	}
}
