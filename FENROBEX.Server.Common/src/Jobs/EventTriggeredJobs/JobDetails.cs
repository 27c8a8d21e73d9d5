using System;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
	/// <summary>
	/// Conveys the detail properties of a given <see cref="IEventTriggeredJob"/>
	/// instance.
	/// </summary>
	public class JobDetails
	{
		/// <summary>
		/// Default Job Group Name
		/// </summary>
		public const string DEFAULT_GROUP = "DEFAULT";

		private string _JobName;

		private string _JobGroup;

		private string _Description;

		private Type _JobType;

		private bool _IsDurable;

		private bool _IsVolatile;

		private bool _RequestsRecovery;

		private DataMap _JobData;

		private Key _Key;

		private JobParametersBase _JobParameters;

		/// <summary>
		/// Create a <see cref="JobDetails" /> with no name, the default group,
		/// and volatility, durability, and recover-ability not set.
		/// </summary>
		public JobDetails()
		{
			// The name and job type stay null here, and none of the checks made by the other
			// constructor run.
			this._JobGroup = DEFAULT_GROUP;
		}

		/// <summary>
		/// Create a <see cref="JobDetails" /> with the given name, group and job type.
		/// </summary>
		/// <param name="JobName">The job name.</param>
		/// <param name="JobGroup">The job group.</param>
		/// <param name="JobType">Class that implements the <see cref="IEventTriggeredJob"/> interface.</param>
		public JobDetails(string JobName, string JobGroup, Type JobType)
		{
			if (JobType == null)
			{
				throw new ArgumentException("Job class cannot be null.");
			}

			if (!typeof(IEventTriggeredJob).IsAssignableFrom(JobType))
			{
				throw new ArgumentException("Job class must implement the Job interface.");
			}

			// A null or empty name becomes a new GUID string, so each unnamed job gets a distinct
			// name. A whitespace-only name is kept here, although the setter rejects it.
			if (JobName == null || JobName.Length == 0)
			{
				JobName = Guid.NewGuid().ToString();
			}

			if (JobGroup == null || JobGroup.Length == 0)
			{
				JobGroup = DEFAULT_GROUP;
			}

			this._JobName = JobName;
			this._JobGroup = JobGroup;

			this._JobType = JobType;
		}


		/// <summary> 
		/// The name of the <see cref="IEventTriggeredJob"/>.
		/// </summary>
		public virtual string JobName
		{
			get
			{
				return this._JobName;
			}
			set
			{
				if (value == null || value.Trim().Length == 0)
				{
					throw new ArgumentException("Job name cannot be empty.");
				}

				this._JobName = value;
			}
		}

		/// <summary>
		/// The group name of the <see cref="IEventTriggeredJob"/> -- if not specified
		/// defaults to the group name of <see cref="DEFAULT_GROUP"/>.
		/// </summary>
		public virtual string JobGroup
		{
			get 
			{ 
				return this._JobGroup; 
			}
			set
			{
				// Null resets the group to DEFAULT_GROUP, but a blank or whitespace value throws.
				if (null != value && value.Trim().Length == 0)
				{
					throw new ArgumentException("Group name cannot be empty.");
				}

				if (value == null)
				{
					value = DEFAULT_GROUP;
				}

				this._JobGroup = value;
			}
		}

		/// <summary>
		/// Gets the full name of the <see cref="IEventTriggeredJob" />
		/// represented by this instance.
		/// </summary>
		/// <value>The full name.</value>
		public virtual string FullName
		{
			// For example "DEFAULT.Backup". With the parameterless constructor and no name set
			// this gives "DEFAULT.".
			get{ return JobGroup + "." + JobName;}
		}

		/// <summary>
		/// Gets the key of this job details instance.
		/// </summary>
		/// <value>The <see cref="Key" /> of the job details.</value>
		public virtual Key Key
		{
			get 
			{
				// The key is built once on first read, so changing JobName or JobGroup afterwards
				// does not change it.
				if (this._Key == null)
				{
					this._Key = new Key(this.JobName, this.JobGroup);
				}

				return this._Key;
			}
		}


		/// <summary> 
		/// Returns the 'description' given to the <see cref="IEventTriggeredJob"/> instance
		/// by its creator (if any).
		/// </summary>
		/// <returns> null if no description was set.
		/// </returns>
		public virtual string Description
		{
			get 
			{ 
				return this._Description; 
			}
			set
			{
				this._Description = value;
			}
		}

		/// <summary> 
		/// Gets or sets the type of <see cref="IEventTriggeredJob" /> that will be executed.
		/// </summary>
		public virtual Type JobType
		{
			get 
			{ 
				return this._JobType; 
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentException("Job class cannot be null.");
                }

                if (!typeof(IEventTriggeredJob).IsAssignableFrom(value))
                {
                    throw new ArgumentException("Job class must implement the Job interface.");
                }

                this._JobType = value;				
			}
		}

		/// <summary> 
		/// Get the <see cref="DataMap" /> that is
		/// associated with the <see cref="IEventTriggeredJob" />.
		/// Never null.
		/// </summary>
		public virtual DataMap JobData
		{
			get 
			{ 
				// Created on first read. Setting null is allowed, and the next read then returns a
				// fresh empty map.
				if (this._JobData == null)
				{
					this._JobData = new DataMap();
				}

				return this._JobData;
			}
			set
			{
                this._JobData = value;				
			}
		}

		/// <summary>
		/// Gets or sets the job parameters.
		/// </summary>
		/// <value>The job parameters.</value>
		public virtual JobParametersBase JobParameters
		{
			get { return this._JobParameters; }
			set { this._JobParameters = value; }
		}

		/// <summary> 
		/// Indicates whether or not
		/// the <see cref="IEventTriggeredJob" /> associated
		/// with this <see cref="JobDetails" /> object
		/// should be re-executed if a 'recovery' or 'fail-over' situation is
		/// encountered.
		/// </summary>
		public virtual bool RequestsRecovery
		{
			get 
			{ 
				return this._RequestsRecovery; 
			}
			set
			{
				this._RequestsRecovery = value;
			}
		}

		/// <summary> 
		/// Indicates whether or not
		/// the <see cref="IEventTriggeredJob" /> associated with this <see cref="JobDetails" />
		/// object should be persisted in RAM (rather than persisted to the job store).
		/// </summary>
		public virtual bool IsVolatile
		{
			get 
			{ 
				return this._IsVolatile; 
			}
			set
			{
				this._IsVolatile = value;
			}
		}

		/// <summary> 
		/// Indicates whether or not
		/// the <see cref="IEventTriggeredJob" /> associated
		/// with this <see cref="JobDetails" /> object
		/// should be persisted after it is no longer associated
		/// with any triggers.
		/// </summary>
		public virtual bool IsDurable
		{
			get 
			{ 
				return this._IsDurable; 
			}
			set
			{
				this._IsDurable = value;
			}
		}
	}
}
