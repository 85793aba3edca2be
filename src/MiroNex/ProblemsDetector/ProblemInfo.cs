/*
 * Holds the base state for a tracked item: its error flag and the local time its status last
 * changed. DateTime.MaxValue marks a time that was never set. UpdateErrorStatus always stamps the
 * current time, while Init stamps it only once.
 */
using System;

namespace MiroNex.ProblemsDetector
{
   class ProblemInfo
   {
      public DateTime LastUpdatedStatusLocalTime { get; protected set; }
      public bool IsErrorStatus { get; protected set; }
      protected bool IsInit { get; private set; }

      public ProblemInfo()
      {
        LastUpdatedStatusLocalTime = DateTime.MaxValue;
        IsErrorStatus = false;
      }

      public void UpdateErrorStatus(bool isError)
      {
         IsInit = true;
         IsErrorStatus = isError;
         LastUpdatedStatusLocalTime = DateTime.Now;
      }

      public void Init()
      {
        // Init is a no-op after the first call or after any UpdateErrorStatus, so repeated calls
        // keep the original timestamp.
        if (IsInit)
           return;
      
        LastUpdatedStatusLocalTime = DateTime.Now;
        IsInit = true;
      }
   }
}
