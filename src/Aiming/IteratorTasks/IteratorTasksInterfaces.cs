/*
 * Declares a progress callback, a scheduler that queues Task objects, and task lifecycle states.
 */
namespace Aiming.IteratorTasks
{
	// 進捗の通知先
	public interface IProgress<T>
	{
		void Report(T value);
	}

	// タスクの実行スケジューラ
	public interface ITaskScheduler
	{
		void QueueTask(Task task);
	}

	// タスクの状態
	public enum TaskStatus
	{
		Created = 0,
		Running = 1,
		RanToCompletion = 2,
		Canceled = 3,
		Faulted = 4,
	}
}
