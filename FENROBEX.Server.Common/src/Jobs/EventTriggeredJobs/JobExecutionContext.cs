using System;
using System.Collections.Generic;
using System.Globalization;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
  /// <summary>
  /// Per-run state handed to an event-triggered job: trigger, job details, triggering event, merged
  /// data and the run's outputs.
  /// </summary>
  public class JobExecutionContext
  {
    #region Propiedades

    /// <summary>
    /// The caller's dictionary is stored as passed, so all contexts given it share the same
    /// entries. Targets are weak references and may already be collected when read.
    /// </summary>
    public Dictionary<string, WeakReference> GlobalObjects
    {
      get
      {
        return _GlobalObjects;
      }
    }

    public int JobInstanceID
    {
      get
      {
        return _JobInstanceID;
      }
      set
      {
        _JobInstanceID = value;
      }
    }

    /// <summary>
    /// Trigger asociado al Job
    /// </summary>
    public EventTrigger Trigger
    {
      get
      {
        return _Trigger;
      }
    }

    /// <summary>
    /// True cuando el trabajo se está recuperando
    /// </summary>
    public bool Recovering
    {
      get
      {
        return _JobIsRecovering;
      }
    }

    /// <summary>
    /// Obtiene combinado el jobData del JobDetail y del Trigger
    /// </summary>
    public DataMap MergedJobDataMap
    {
      get
      {
        return _MergedJobDataMap;
      }
    }

    /// <summary>
    /// Obtiene el detalle del Job asociado
    /// </summary>
    public JobDetails JobDetails
    {
      get
      {
        return _JobDetails;
      }
    }

    /// <summary>
    /// The scheduled date and time the Trigger is scheduled to fire.
    /// </summary>
    public Nullable<DateTime> FireTimeUtc
    {
      get
      {
        return _FireTimeUtc;
      }
    }

    /// <summary>
    /// Datos del evento que disparó la ejecución
    /// </summary>
    public TriggeredEventInfo TriggeredEventInfo
    {
      get
      {
        return _TriggeredEventInfo;
      }
    }

    /// <summary>
    /// Valor del resultado del Job
    /// </summary>
    public object Result
    {
      get
      {
        return _Result;
      }
      set
      {
        _Result = value;
      }
    }

    /// <summary>
    /// 0.00 % del progreso de un job, ejemplo: 20.00
    /// </summary>
    public double Progress
    {
      get
      {
        return _Progress;
      }
      set
      {
        _Progress = value;
      }
    }

    /// <summary>
    /// Indica si es necesario interrumpir un Job
    /// </summary>
    public bool JobInterrupted
    {
      get
      {
        return _JobInterrupted;
      }
    }

    /// <summary>
    /// Only raises the flag that JobInterrupted reports. The running job has to check it and stop
    /// on its own.
    /// </summary>
    public void StopJob()
    {
      this._JobInterrupted = true;
    }

    /// <summary>
    /// Obtiene un valor que indica cuánto demora en ejecutarse
    /// el trabajo
    /// </summary>
    public TimeSpan JobRunTime
    {
      get
      {
        return _JobRunTime;
      }
      set
      {
        _JobRunTime = value;
      }
    }

    public EventTriggeredJobStatus JobStatus
    {
      get
      {
        return _JobStatus;
      }
      set
      {
        _JobStatus = value;
      }
    }

    /// <summary>
    /// Valor de Job para la cual está corriendo la ejecución actual.
    /// </summary>
    public virtual IEventTriggeredJob JobInstance
    {
      get
      {
        return _Job;
      }
    }

    #endregion
    
    #region Campos

    private JobDetails _JobDetails;
    private EventTrigger _Trigger;
    private bool _JobIsRecovering;
    private Nullable<DateTime> _FireTimeUtc;
    private TriggeredEventInfo _TriggeredEventInfo;
    private DataMap _MergedJobDataMap;
    private IEventTriggeredJob _Job;
    private TimeSpan _JobRunTime;
    private EventTriggeredJobStatus _JobStatus;
    private int _RefireCount;
    private int _JobInstanceID;
    private object _Result;
    private double _Progress;
    private bool _JobInterrupted;
    private Dictionary<string, WeakReference> _GlobalObjects;

    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="FiredBundle"></param>
    /// <param name="Job"></param>
    public JobExecutionContext(TriggerFiredBundle FiredBundle, IEventTriggeredJob Job, Dictionary<string, WeakReference> GlobalObjects)
    {
      _JobDetails = FiredBundle.JobDetails;
      _Trigger = FiredBundle.Trigger;
      _JobIsRecovering = FiredBundle.JobIsRecovering;
      _FireTimeUtc = FiredBundle.FireTimeUtc;
      // Starts from the fired bundle's status. Job code may then change it through the setter.
      _JobStatus = FiredBundle.JobStatus;
      _TriggeredEventInfo = FiredBundle.TriggeredEventInfo;
      _Job = Job;
      // Starts at zero for every context. IncrementRefireCount only counts and does not schedule
      // anything.
      _RefireCount = 0;
      // The merged map is a new instance, so Put changes this run's copy and not the JobDetails or
      // Trigger maps.
      _MergedJobDataMap = new DataMap();
      _MergedJobDataMap.PutAll(_JobDetails.JobData);
      // Trigger data is applied after job detail data. Where PutAll replaces existing keys, the
      // trigger's value is the one kept.
      _MergedJobDataMap.PutAll(_Trigger.JobData);
      _GlobalObjects = GlobalObjects;
    }

    /// <summary>
    /// Regresa en formato legible el estado actual del contexto
    /// </summary>
    /// <returns>Contexto en formato legible</returns>
    public override string ToString()
    {
      // Invariant culture keeps the text the same on every machine locale. Trigger, JobDetails and
      // TriggeredEventInfo must be non-null, and a null FireTimeUtc prints as empty quotes.
      return string.Format(CultureInfo.InvariantCulture,
                           "JobExecutionContext: trigger: '{0}' job: '{1}' fireTimeUtc: '{2:r}' triggeringEvent: {3}.{4} recovering: {5}",
                           this.Trigger.FullName,
                           this.JobDetails.FullName,
                           FireTimeUtc,
                           this.TriggeredEventInfo.SourceComponentName,
                           this.TriggeredEventInfo.EventID,
                           Recovering);
    }

    /// <summary>
    /// Incrementa el número de veces que se ha solicitado la ejecución de
    /// un trabajo
    /// </summary>
    public virtual void IncrementRefireCount()
    {
      _RefireCount++;
    }
    
    /// <summary>
    /// Obtiene el número de veces que se ha solicitado la ejecución de
    /// un trabajo
    /// </summary>
    public virtual int RefireCount
    {
      get
      {
        return _RefireCount;
      }
    }

    /// <summary>
    /// Metodo que te permite agregar items al mergedjobdatamap
    /// </summary>
    /// <param name="key"></param>
    /// <param name="objectValue"></param>
    public void Put(string key, object objectValue)
    {
      _MergedJobDataMap.Put(key, objectValue);
    }

    /// <summary>
    /// Metodo que te permite obtener items del mergedjobdatamap
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public virtual object Get(string key)
    {
      return _MergedJobDataMap.Get(key);
    }
  }
}
