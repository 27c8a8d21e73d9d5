/*
 * Holds a set of measurement parameters together with the start and end times kept by
 * ElementWithStartEndTime. Merging another element unions its parameters into this set. Equality
 * compares the sets as unordered collections and then applies the base comparison, and cloning
 * goes through the copy constructor, which clones each parameter.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.MathProcessor.Utils
{
	public class ParametersWithStartEndTimes : ElementWithStartEndTime
	{
		public HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> Parameters { get; set; }

		/// <summary>
		/// The new set holds the results of Clone() rather than the source's parameter instances.
		/// </summary>
		public ParametersWithStartEndTimes(ParametersWithStartEndTimes parametersWithStartEndTimes) : base(parametersWithStartEndTimes.StartTime, parametersWithStartEndTimes.EndTime)
		{
			Parameters = new HashSet<StandardMeasurementParameter>();

			foreach(StandardMeasurementParameter parameter in parametersWithStartEndTimes.Parameters)
			{
				Parameters.Add(parameter.Clone() as StandardMeasurementParameter);
			}
		}

		/// <summary>
		/// Stores the given instance itself, without cloning.
		/// </summary>
		public ParametersWithStartEndTimes(StandardMeasurementParameter parameter, long startTime, long endTime) : base(startTime, endTime)
		{
			Parameters = new HashSet<StandardMeasurementParameter>();
			Parameters.Add(parameter);
		}

		public ParametersWithStartEndTimes(long startTime, long endTime) : base(startTime, endTime)
		{
			Parameters = new HashSet<StandardMeasurementParameter>();
		}

		public ParametersWithStartEndTimes()
		{
			Parameters = new HashSet<StandardMeasurementParameter>();
		}

		/// <summary>
		/// newData must be a ParametersWithStartEndTimes; otherwise the cast yields null and
		/// reading its Parameters throws NullReferenceException. Only parameters are merged here,
		/// and this object's times are not touched.
		/// </summary>
		public override void AddData(ElementWithStartEndTime newData)
		{
			ParametersWithStartEndTimes parametersWithStartEndTimes = newData as ParametersWithStartEndTimes;
			this.AddParameters(parametersWithStartEndTimes.Parameters);
		}

		/// <summary>
		/// Behaves the same as AddData, including the cast requirement.
		/// </summary>
		public override void AddOnlyDataList(ElementWithStartEndTime newData)
		{
			ParametersWithStartEndTimes parametersWithStartEndTimes = newData as ParametersWithStartEndTimes;
			this.AddParameters(parametersWithStartEndTimes.Parameters);
		}

		/// <summary>
		/// Adds references, not clones, and a parameter already present by the set's equality is
		/// ignored.
		/// </summary>
		public void AddParameters(HashSet<StandardMeasurementParameter> parameters)
		{
			foreach(StandardMeasurementParameter parameter in parameters)
			{
				Parameters.Add(parameter);
			}
		}
		public void AddParameters(List<StandardMeasurementParameter> parameters)
		{
			foreach (StandardMeasurementParameter parameter in parameters)
			{
				Parameters.Add(parameter);
			}
		}

		/// <summary>
		/// The comparison is order-insensitive. {A, B} matches {B, A}, while {A, B} against {A, C}
		/// has equal counts but fails when B is not found.
		/// </summary>
		public override bool Equals(object obj)
		{
			ParametersWithStartEndTimes otherParameters = obj as ParametersWithStartEndTimes;
			
			if(otherParameters == null)
			{
				return false;
			}

			HashSet<StandardMeasurementParameter> otherParametersSet = otherParameters.Parameters;

			if(otherParametersSet.Count != Parameters.Count)
			{
				return false;
			}

			foreach(StandardMeasurementParameter parameter in Parameters)
			{
				if (!otherParametersSet.Contains(parameter))
				{
					return false;
				}
			}

			// Matching parameter sets still leave the final result to the base class comparison.
			return base.Equals(obj);
		}

		/// <summary>
		/// Only the base class state feeds the hash; the parameter set is left out of it.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override object Clone()
		{
			return new ParametersWithStartEndTimes(this);
		}
	}
}
