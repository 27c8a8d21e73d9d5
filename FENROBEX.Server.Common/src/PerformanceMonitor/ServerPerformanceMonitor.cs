using System;
using System.Diagnostics;

namespace FENROBEX.Server.Common.PerformanceMonitor
{
  /// <summary>
  /// Process-wide singleton. It publishes the FTP cache hit ratio as a Windows performance counter
  /// and keeps running totals of hits and misses.
  /// </summary>
  public class ServerPerformanceMonitor
  {
    public enum Counter
    {
      CacheHitRatio,
      CacheHit,
      CacheMiss
    }

    #region Private Constant members

    private const string FENROBEX_SERVER_CATEGORY_NAME = "FENROBEX Server Category";
    private const string FTP_CACHE_HIT_RATIO_COUNTER_NAME = "FTP Cache Hit Ratio (%)";
    private long _GlobalFTPCacheHitRatio = 0;
    private long _GlobalFTPCacheHit = 0;
    private long _GlobalFTPCacheMiss = 0;
    private object _GlobalsLock = new object();

    #endregion
    
    private static readonly ServerPerformanceMonitor _Instance = new ServerPerformanceMonitor();
    //The performance counters for the class. Each counter correspond to a number
    //in which the system is interested.
    private static PerformanceCounter _FTPCacheHitRatio;

    #region Singleton

    private ServerPerformanceMonitor()
    {
      try
      {
        // The category is recreated only if it already existed and was deleted. If it never
        // existed, the first counter write raises InvalidOperationException and the handler in
        // SetCounterValue creates it.
        if (ClearPCategories())
        {
          CreatePCategories();
        }
        CreatePCounters();
      }
      catch (Exception)
      {
        // Failures are only traced, so building the singleton never throws and the server runs
        // without counters.
        Trace.TraceError("Unable to start the server's performance monitor.");
      }
    }

    public static ServerPerformanceMonitor Instance
    {
      get { return _Instance; }
    }

    #endregion

    #region Public functions
    /// <summary>
    /// Sets a value in a counter.
    /// </summary>
    /// <param name="counter">The counter at hand</param>
    /// <param name="value">The value to set</param>
    public void SetCounterValue(Counter counter, object value)
    {
      try
      {
        switch (counter)
        {
          case Counter.CacheHitRatio:
            {
              // The value must be a boxed double. Any other boxed type throws
              // InvalidCastException, which is not caught here.
              double calculatedValue = (double)value;
              long intValue = 0;
              if (!System.Double.IsNaN(calculatedValue))
              {
                // The fraction is scaled to a percentage and truncated, e.g. 0.8734 becomes 87.
                // NaN is written as 0.
                intValue = (long)(calculatedValue * 100);
              }
              _FTPCacheHitRatio.RawValue = intValue;
              break;
            }
        }
      }
      catch (NullReferenceException)
      {
        Trace.TraceError("Performance Counter {0} has not been initialized.", counter.ToString());
        // The counter object is rebuilt, but the value from this call is not written.
        CreateCounter(counter);
      }
      catch (InvalidOperationException)
      {
        // Raised when the category or counter is missing. Both are recreated, again without
        // writing this call's value.
        CreatePCategories();
        CreatePCounters();
      }
    }

    /// <summary>
    /// Sets a value in a counter.
    /// </summary>
    /// <param name="counter">The counter at hand</param>
    /// <param name="value">The value to set</param>
    public void SetCounterValue(Counter counter, long value)
    {
      try
      {
        switch (counter)
        {
          case Counter.CacheHitRatio:
            {
              // Written as given, with no scaling; callers pass a percentage already.
              _FTPCacheHitRatio.RawValue = value;
              break;
            }
        }
      }
      catch (NullReferenceException)
      {
        Trace.TraceError("Performance Counter {0} has not been initialized.", counter.ToString());
        CreateCounter(counter);
      }
      catch (InvalidOperationException)
      {
        CreatePCategories();
        CreatePCounters();
      }
    }

    /// <summary>
    /// Sets a value in the global statistics variable.
    /// </summary>
    /// <param name="counter">The counter at hand</param>
    /// <param name="value">The value to set</param>
    public void SetGlobalStatisticsVariable(Counter counter, object value)
    {
      try
      {
        switch (counter)
        {
          case Counter.CacheHit:
            // Accepts any value whose ToString parses as a long. Anything else throws
            // FormatException, which is not caught.
            long valueHit = long.Parse(value.ToString());
            lock (_GlobalsLock)
            {
              _GlobalFTPCacheHit += valueHit;
            }
            // Only the increment is locked; the totals are read for the ratio outside the lock.
            long ratioHit = CalculateCounterValue(Counter.CacheHitRatio);
            SetCounterValue(Counter.CacheHitRatio, ratioHit);
            break;
          case Counter.CacheMiss:
            long valueMiss = long.Parse(value.ToString());
            lock (_GlobalsLock)
            {
              _GlobalFTPCacheMiss += valueMiss;
            }
            long ratioMiss = CalculateCounterValue(Counter.CacheHitRatio);
            SetCounterValue(Counter.CacheHitRatio, ratioMiss);
            break;
        }
      }
      catch (NullReferenceException)
      {
        Trace.TraceError("Performance Counter {0} has not been initialized.", counter.ToString());
        CreateCounter(counter);
      }
    }

    #endregion

    #region Private functions

    private static void CreatePCounters()
    {
      CreateCounter(Counter.CacheHitRatio);
    }

    private static void CreateCounter(Counter counter)
    {
      switch (counter)
      {
        case Counter.CacheHitRatio:
          {
            _FTPCacheHitRatio = new PerformanceCounter();
            _FTPCacheHitRatio.CounterName = FTP_CACHE_HIT_RATIO_COUNTER_NAME;
            _FTPCacheHitRatio.CategoryName = FENROBEX_SERVER_CATEGORY_NAME;
            // Must be writable or setting RawValue fails.
            _FTPCacheHitRatio.ReadOnly = false;
            _FTPCacheHitRatio.MachineName = ".";
            break;
          }
      }
    }

    /// <summary>
    /// Creates the server's performance monitor categories.
    /// </summary>
    /// <returns>
    /// True if new categories had to be created, false otherwise (already exist).
    /// </returns>
    private static bool CreatePCategories()
    {
      if (!PerformanceCounterCategory.Exists(FENROBEX_SERVER_CATEGORY_NAME))
      {
        var counters = new CounterCreationDataCollection();
        var requestsHit = new CounterCreationData();
        // A plain 32-bit item count, so the percentage shows as the stored raw value.
        requestsHit.CounterType = PerformanceCounterType.NumberOfItems32;
        requestsHit.CounterName = FTP_CACHE_HIT_RATIO_COUNTER_NAME;
        requestsHit.CounterHelp = "Monitors the hit ratio of the FENROBEX FTP cache.";
        counters.Add(requestsHit);
        PerformanceCounterCategory.Create(FENROBEX_SERVER_CATEGORY_NAME,
                                          "Includes all counters relevant to the FENROBEX Server service.",
                                          PerformanceCounterCategoryType.SingleInstance, counters);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Deletes the server's performance monitor categories.
    /// </summary>
    /// <returns>
    /// True if the categories were deleted, false otherwise (didn't exist).
    /// </returns>
    private static bool ClearPCategories()
    {
      if (PerformanceCounterCategory.Exists(FENROBEX_SERVER_CATEGORY_NAME))
      {
        PerformanceCounterCategory.Delete(FENROBEX_SERVER_CATEGORY_NAME);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Calculates the value of a counter the global statistics.
    /// </summary>
    /// <param name="counter">The counter's type</param>
    /// <returns>The new value for the counter</returns>
    private long CalculateCounterValue(Counter counter)
    {
      double result = 0;
      switch (counter)
      {
        case Counter.CacheHitRatio:
          // Share of hits among all lookups, e.g. 30 hits and 10 misses gives 75.
          result = ((double)_GlobalFTPCacheHit / (double)(_GlobalFTPCacheHit + _GlobalFTPCacheMiss)) * 100;
          break;
      }
      return (long)result;
    }

    #endregion
  }
}
