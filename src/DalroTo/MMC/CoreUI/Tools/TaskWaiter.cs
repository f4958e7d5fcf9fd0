using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// Waits for futures: calls onTaskFinished with each one when it is ready, and onAllFinished
	/// whenever none is left pending.
	/// </summary>
	public class TaskWaiter<T> where T : IFuture
	{
		private readonly Action<T, object> onTaskFinished_;
		private readonly System.Action onAllFinished_;
		private readonly object sync_ = new object();
		private int pending_;
		private bool bStopped_;

		public TaskWaiter(Action<T, object> onTaskFinished, System.Action onAllFinished)
		{
			onTaskFinished_ = onTaskFinished;
			onAllFinished_ = onAllFinished;
		}

		public bool IsAllDone
		{
			get { lock (sync_) return pending_ == 0; }
		}

		public void Add(T task, object param)
		{
			lock (sync_) pending_++;
			Task.Run(() =>
			{
				while (!task.IsReady)
					System.Threading.Thread.Sleep(10);
				try
				{
					onTaskFinished_?.Invoke(task, param);
				}
				finally
				{
					// Counted done once its handler has run, so onAllFinished follows every handler.
					lock (sync_) pending_--;
					if (IsAllDone && !bStopped_)
						onAllFinished_?.Invoke();
				}
			});
		}

		/// <summary>
		/// Nobody waits for the end any more: tasks still run and report, but onAllFinished is
		/// no longer called.
		/// </summary>
		public void StopWaiting()
		{
			lock (sync_) bStopped_ = true;
		}
	}
}
