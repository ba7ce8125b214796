/*
 * Looks up and caches an overlay icon type for each lowercased file path, calling
 * DSCoreAPI.GetPayloadType only on a cache miss and casting the result, raised by one, to
 * IconType. GetSecuType serves the lookups. It returns UNKNOWN for files created less than two
 * seconds ago and for error codes, and code -32 sends the path to RetryQueue. RetryQueue's thread
 * wakes every two seconds, takes its pending paths, calls ReloadSecuType to refresh or drop each
 * cache entry, then calls ShellNotify on the path. Network paths are cached only when
 * DSRuntime.CacheNetworkIcon is set, and every cache access takes a lock on the dictionary.
 */
using MINOZA;

namespace LorviTo.OverlayIcon
{
  using System;
  using System.Collections.Generic;
  using System.Threading;

  class WjfsIconCache
  {
    /// <summary>
    /// Keys are lowercased paths, so lookups ignore case. Values are payload codes plus one. The
    /// 1000 is only the starting capacity.
    /// </summary>
    static Dictionary<string, int> mIconCache = new Dictionary<string, int>(1000);

    public static IconType GetSecuType(string filename)
    {
      string name = filename.ToLower();
      
      if (!IconAux.ShouldCheckOverlayIcon(name))
        return IconType.NONE;

      int cached;
      bool found;
      lock (mIconCache)
      {
        found = mIconCache.TryGetValue(name, out cached);
      }
      if (found)
      {
        return (IconType)cached;
      }
      else
      {
        if (PathInfo.IsSkipPath(name))
          return IconType.NONE;

        System.IO.FileInfo fi = new System.IO.FileInfo(name);
        TimeSpan ts = DateTime.Now - fi.CreationTime;
        // A file created 1.5 s ago gives 1500 ms here, so it gets UNKNOWN and is not cached. Only
        // network paths are queued, so a local file is checked again only on a later call.
        if (ts.TotalMilliseconds < 2000)
        {
          // 新增檔案，延遲檢查，以免 explorer 
          // Explorer 的特性，一 create 檔案後，Attributes 與 LastWrite time 會被更新二次。
          if (PathInfo.IsNetworkPath(name))
          {
            DebugMgr.Info("[GetSecuType]{0} network on create.. put it into retry queue...", filename);
            RetryQueue.GetInstance().Add(name);
          }
          return IconType.UNKNOWN;
        }

        int result = DSCoreAPI.GetPayloadType(name);
        // Code -32 queues the path for a later reload. Other codes below -1 are only logged.
        // Neither result is cached.
        if (result == -32)
        {
          DebugMgr.Warning("[GetSecuType]{0}, error={1}", name, -result);
          RetryQueue.GetInstance().Add(name);
          return IconType.UNKNOWN;
        }
        else if (result < -1)
        {
          DebugMgr.Warning("[GetSecuType]{0}, error={1}", name, -result);
          return IconType.UNKNOWN;
        }
        else
        {
          // The shift maps -1 to 0, 0 to 1 and so on. ReloadSecuType applies the same shift, so
          // cached values agree between both methods.
          result++;

          lock (mIconCache)
          {
            if (PathInfo.IsNetworkPath(name))
            {
              if (DSRuntime.CacheNetworkIcon)
                mIconCache[name] = result;
            }
            else
            {
              mIconCache[name] = result;
            }
          }
          return (IconType)result;
        }
      }
    }

    public static IconType ReloadSecuType(string filename)
    {
      string name = filename.ToLower();

      // The existence check uses the original casing, while the cache key is lowercased. A missing
      // file loses its cache entry.
      if (!DSCoreAPI.FileExists(filename))
      {
        lock (mIconCache)
        {
          mIconCache.Remove(name);
        }
        return IconType.UNKNOWN;
      }
      else
      {
        int result = DSCoreAPI.GetPayloadType(name);
        if (result == -32)
        {
          DebugMgr.Warning("[ReloadSecuType]{0}, error={1}", name, -result);
          RetryQueue.GetInstance().Add(name);
          return IconType.UNKNOWN;
        }
        else if (result < -1)
        {
          DebugMgr.Warning("[ReloadSecuType]{0}, error={1}", name, -result);
          return IconType.UNKNOWN;
        }
        else
        {
          result++;
          lock (mIconCache)
          {
            // An existing entry is updated even for a network path, whatever CacheNetworkIcon
            // says.
            if (mIconCache.ContainsKey(name))
            {
              mIconCache[name] = result;
            }
            else
            {              
              if (PathInfo.IsNetworkPath(name))
              {
                if (DSRuntime.CacheNetworkIcon)
                  mIconCache.Add(name, result);
              }
              else
              {
                mIconCache.Add(name, result);
              }
            }
          }
          return (IconType)result;
        }
      }
    }

    public static void Clear()
    {
      lock (mIconCache)
      {
        mIconCache.Clear();
      }
    }

    class RetryQueue
    {
      static RetryQueue mInstance;

      List<string> mList;
      Thread mThread;
      public static RetryQueue GetInstance()
      {
        if (mInstance == null)
        {
          mInstance = new RetryQueue();
        }
        return mInstance;
      }

      private RetryQueue()
      {
        mList = new List<string>();
        mThread = new Thread(new ThreadStart(RetryRun));
        mThread.Start();
      }

      /// <summary>
      /// Duplicates are dropped, so a path waiting for retry is reloaded once per pass.
      /// </summary>
      public void Add(string filename)
      {
        lock (mList)
        {
          if (!mList.Contains(filename))
            mList.Add(filename);
        }
      }

      void RetryRun()
      {
        while (true)
        {
          try
          {
            System.Threading.Thread.Sleep(2 * 1000);
            List<string> it;
            lock (mList)
            {
              // The continue leaves the lock and goes back to the two-second sleep.
              if (mList.Count == 0)
                continue;
              // Copying and clearing under the lock lets the reloads below run unlocked, so Add
              // can keep queuing paths meanwhile.
              it = new List<string>();
              foreach (string s in mList)
              {
                it.Add(s);
              }
              mList.Clear();
            }
            for (int i = 0; i < it.Count; i++)
            {
              DebugMgr.Info("[RetryRun] retry {0} ...", it[i]);
              ReloadSecuType(it[i]);
              // 用這個方式更新 Icon 比較即時。
              ContextMenu.IconUpdater.ShellNotify(it[i]);
              ContextMenu.IconUpdater.ShellNotify(it[i]);
              ContextMenu.IconUpdater.ShellNotify(it[i]);
            }
          }
          catch (Exception ex)
          {
            // Catching here keeps the retry thread looping after any failure.
            DebugMgr.Error(ex);
          }
        }
      }
    }
  }
}
