/*
 * Logging contract covering leveled messages tagged with the calling member, and exceptions logged
 * with a message and format arguments.
 */
using System;

namespace DalroTo.MMC.AutoConnect.Data.Tools
{
   public interface ILog
   {
      void Log(LogLevel level, string memberName, string message,
               params object[] argument);
      void Error(Exception x, string memberName, string message, params object[] args);
   }
}
