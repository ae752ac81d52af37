/*
 * Creates a SmartThreadPool and groups of work items on it. Callers call Init_STP first, then pass
 * that pool to Init_Group with per-item and idle callbacks, a concurrency limit, a start-suspended
 * flag and a priority.
 */
using System.Collections.Generic;

namespace YouData
{
  public class ThreadHelp
  {
    /// <summary>
    /// 线程助手类，初始化和管理线程池
    /// </summary>
    public static Amib.Threading.IWorkItemsGroup Init_Group(Amib.Threading.SmartThreadPool stp,
  Amib.Threading.PostExecuteWorkItemCallback OneFinish, Amib.Threading.WorkItemsGroupIdleHandler AllFinish,
      int concurrent,bool StartSuspended, Amib.Threading.WorkItemPriority priority)
    {
      Amib.Threading.IWorkItemsGroup wig = null;
      // With a null pool nothing is created and null is returned, so callers must check the result
      // before queuing work.
      if (stp != null)
      {
        Amib.Threading.WIGStartInfo wigStartInfo = new Amib.Threading.WIGStartInfo();
        wigStartInfo.StartSuspended = StartSuspended;
        wigStartInfo.WorkItemPriority = priority;
        if(OneFinish != null)
        {
          wigStartInfo.PostExecuteWorkItemCallback = OneFinish;
        }
        // The concurrent value caps how many of this group's items run at once within the shared
        // pool.
        wig = stp.CreateWorkItemsGroup(concurrent, wigStartInfo);

        if(AllFinish != null)
        {
          wig.OnIdle += new Amib.Threading.WorkItemsGroupIdleHandler(AllFinish);
        }
      }
      return wig;
    }

    /// <summary>
    /// 初始化线程池
    /// </summary>
    public static Amib.Threading.SmartThreadPool Init_STP()
    {
      Amib.Threading.STPStartInfo stpStartInfo = new Amib.Threading.STPStartInfo();
      stpStartInfo.AsReadOnly();
      // Setting both flags makes the post-execute callback run whether or not a work item was
      // canceled.
      stpStartInfo.CallToPostExecute = Amib.Threading.CallToPostExecute.WhenWorkItemCanceled | Amib.Threading.CallToPostExecute.WhenWorkItemNotCanceled;
      stpStartInfo.IdleTimeout = 10;
      stpStartInfo.FillStateWithArgs = true;
      stpStartInfo.MinWorkerThreads = 1;
      Amib.Threading.SmartThreadPool smartThreadPool = new Amib.Threading.SmartThreadPool(stpStartInfo);
      return smartThreadPool;
    }
  }
}
