/*
 * Pairs a path with the sync task type to apply to it; ToString returns the path.
 */
namespace PelteDex.Shared
{
	public class SyncTodoItem
	{
		public SyncTodoType TaskType { get; set; }
		public string Path { get; set; }
		public SyncTodoItem(string path, SyncTodoType taskType) {
			this.Path = path;
			this.TaskType = taskType;
		}

		public override string ToString()
		{
			return Path;
		}
	}
}
