using System;
using System.Threading.Tasks;

namespace TT.Win.SDK
{
    /// <summary>
    /// Synchronous Tasks (for Windows Phone as it doesn't support ExecuteSynchronously)
    /// </summary>
    public class SyncTask<T>
    {
        public T RunAsyncTaskAsSync(Task<T> taskToRun)
        {
            try
            {
                taskToRun.Wait();   
            }
            catch (AggregateException ex)
            {
                // Only the first flattened inner exception is ever thrown, since the throw leaves
                // the loop; rethrowing it this way resets its stack trace.
                foreach (var exception in ex.Flatten().InnerExceptions)
                {
                    throw exception;
                }
            }
            // Reached only when Wait completed without an AggregateException, so Result does not
            // block again.
            return taskToRun.Result;
           
        }
    }
    /// <summary>
    /// Synchronous Tasks (for Windows Phone as it doesn't support ExecuteSynchronously)
    /// </summary>
    public class SyncTask
    {
        public void RunAsyncTaskAsSync(Task taskToRun)
        {
            try
            {
                taskToRun.Wait();   
            }
            catch (AggregateException ex)
            {
                // Same rule as the generic version: the first inner exception is rethrown and any
                // others are dropped.
                foreach (var exception in ex.Flatten().InnerExceptions)
                {
                    throw exception;
                }
            }            
        }
    }
}
