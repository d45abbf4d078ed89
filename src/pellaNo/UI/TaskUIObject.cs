using pellaNo.GameSystems;

namespace pellaNo.UI
{
	/// <summary>
	/// UI shown for a scene task. The task sets itself as the reference once its UI is built, and
	/// shows or hides the UI with its active state.
	/// </summary>
	public class TaskUIObject : gtUIObject
	{
		protected Task task;

		/// <summary>
		/// Makes a copy of the given prefab under the given name.
		/// </summary>
		public static T CreateObject<T>(TaskUIObject prefab, string name) where T : TaskUIObject
		{
			TaskUIObject newObject = Instantiate(prefab);
			newObject.name = name;
			return newObject as T;
		}

		public virtual void SetTaskReference(Task task)
		{
			this.task = task;
		}

		public virtual void ShowTask()
		{
			gameObject.SetActive(true);
		}

		public virtual void HideTask()
		{
			gameObject.SetActive(false);
		}
	}
}
