// Stand-in for Unity's AsyncOperation: the handle of a scene load in progress; a coroutine that yields it resumes once it is done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public AsyncOperation() { }

		public bool isDone { get { return _isDone; } }

		public float progress { get { return _isDone ? 1f : 0f; } }

		public int priority { get; set; }
	}
}
