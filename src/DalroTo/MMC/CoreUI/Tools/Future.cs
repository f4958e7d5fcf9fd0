using System.Threading.Tasks;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// A value computed by a worker from a parameter, on a pool thread unless bSynchronous is set.
	/// Reading Value waits for it.
	/// </summary>
	public class Future<TResult, TParam> : IFuture
	{
		private readonly Task<TResult> task_;

		public Future(WorkerDelegate<TResult, TParam> worker, TParam param, bool bSynchronous)
		{
			task_ = bSynchronous ? Task.FromResult(worker(param)) : Task.Run(() => worker(param));
		}

		public bool IsReady => task_.IsCompleted;

		public TResult Value => task_.Result;
	}
}
