/*
 * Contracts shared by the UI tools: leveled logging, a disposable file-backed protocol log, a
 * readiness check, and generic delegates.
 */
using System;
using System.Security.Principal;
using System.DirectoryServices;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;

namespace DalroTo.MMC.CoreUI.Tools
{
   public interface ILog
   {
      void Log(LogLevel level, string memberName, string message,
               params object[] argument);

      void Error(Exception x, string memberName, string message, params object[] args);
   }

   /// <summary>
   /// Adds IDisposable to ILog, so whoever creates one must dispose it when logging ends.
   /// </summary>
   public interface IProtocolLog : ILog, IDisposable
   {
      string FilePath { get; }
   }

   public interface IFuture
   {
      /// <summary>
      /// Lets a caller poll for completion without blocking.
      /// </summary>
      bool IsReady { get; }
   }

   /// <summary>
   /// Type parameters come output first and input second, the reverse of Func&lt;TIn, TOut&gt;.
   /// </summary>
   public delegate TOut WorkerDelegate<TOut, TIn>(TIn param);
}

namespace DalroTo.MMC.CoreUI.Tools.ContainerExtensions
{
   public delegate void OneParamFunc<T>(T param);
   public delegate TResult OneParamOneResultFunc<TParam, TResult>(TParam param);
}
